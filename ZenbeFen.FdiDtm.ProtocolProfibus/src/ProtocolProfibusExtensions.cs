/*
 * Extension helpers for PROFIBUS DP/V1: one turns a protocol id into its bus category, and the
 * others append readable dumps of address and network data to a StringBuilder for logging. Each
 * dump writes "[null]" for a null argument. PROFIBUS-specific fields are read only when the object
 * is the PROFIBUS generic type.
 */
using System;
using System.Text;
using Fdt;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profibus;
using Fdt.Profibus;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
    public static class ProtocolProfibusExtensions
    {
        /// <summary>
        /// Only the DP/V1 protocol id is accepted; any other id throws.
        /// </summary>
        public static BusCategory ToProfibusBusCategory(this Guid protocolId)
        {
            if (protocolId == ProfibusDpv1Info.ProtocolId)
                return new BusCategory(ProfibusDpv1Info.ProtocolId, "Profibus DP/V1", default(BusCategory.CategoryType));
            else
                throw new ArgumentOutOfRangeException($"Protocol '{protocolId}' not supported");
        }

        /// <summary>
        /// Writes the protocol id and address count, then one line per address with its id and
        /// address, adding the bus address when it carries PROFIBUS data.
        /// </summary>
        public static void AddLogInfo(this AddressInfo addressInfo, StringBuilder builder)
        {
            if (addressInfo == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            var deviceAddresses = addressInfo.DeviceAddresses;

            builder.AppendFormat("ProtocolId={0}", addressInfo.ProtocolId);
            builder.Append(Environment.NewLine);
            builder.AppendFormat("DeviceAddresses.Count = {0}", deviceAddresses.Count);
            builder.Append(Environment.NewLine);
            for(int i = 0; i < deviceAddresses.Count; i++)
            {
                var da = deviceAddresses[i];

                builder.AppendFormat("item [{0}]:", i);
                builder.AppendFormat(" Id = {0},", da.Id);
                builder.AppendFormat(" Address = {0},", da.Address);
                // The as cast yields null for any other address type, so those lines omit the bus
                // address.
                var profibusDa = (da as DeviceAddress<ProfibusDeviceAddress>)?.ProtocolSpecificDeviceAddress;
                if (profibusDa != null)
                {
                    builder.AppendFormat("ProfibusDeviceAddress, BusAddress = {0}", profibusDa.BusAddress);
                }
                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes the protocol id, label and item count, then the id and alarm mode of each
        /// PROFIBUS item on its own line.
        /// </summary>
        public static void AddLogInfo(this NetworkDataInfo networkDataInfo, StringBuilder builder)
        {
            if (networkDataInfo == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            var networkDataItems = networkDataInfo.NetworkDataItems;

            builder.AppendFormat("ProtocolId={0},", networkDataInfo.ProtocolId);
            builder.AppendFormat("Label={0},", networkDataInfo.Label);
            builder.AppendFormat("NetworkDataItems.Count = {0}", networkDataItems.Count);
            builder.Append(Environment.NewLine);
            for (int i = 0; i < networkDataItems.Count; i++)
            {
                builder.AppendFormat("item [{0}]:", i);
                // Items of another type get only their "item [i]:" prefix and no line break.
                var item = networkDataItems[i] as NetworkData<ProfibusNetworkData>;
                if (item != null)
                {
                    builder.AppendFormat("Id = {0},", item.Id);
                    var pnetworkData = item.ProtocolSpecificNetworkData;
                    builder.AppendFormat("AlarmMode = {0},", pnetworkData.AlarmMode);
                    builder.Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Writes the id only for PROFIBUS network data and nothing for other types.
        /// </summary>
        public static void AddLogInfo(this NetworkData networkData, StringBuilder builder)
        {
            if (networkData == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            var item = networkData as NetworkData<ProfibusNetworkData>;
            if (item != null)
            {
                var pnetworkData = item.ProtocolSpecificNetworkData;
                builder.AppendFormat("Id={0}", networkData.Id);
            }
        }
    }
}
