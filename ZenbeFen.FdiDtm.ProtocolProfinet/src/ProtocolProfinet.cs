namespace ZenbeFen.FdiDtm.ProtocolProfinet
{
    using System;
    using System.Text;

    using Fdt;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Profinet;
    using Fdt.Profinet;

    /// <summary>
    /// Identification data of the protocol PROFINET IO.
    /// </summary>
    public abstract class ProfinetInfo
    {
        /// <summary>
        /// Define the <see cref="Guid"/> for the protocol PROFINET IO, as defined in the attribute
        /// <c>http://www.fdi-cooperation.com/fdt1_2/ProtocolSupport</c>
        /// </summary>
        public const string ProtocolIdString = "DFC98364-DAB8-493B-BB92-23B3F92FEBCD";

        /// <summary>
        /// Define the name for protocol PROFINET IO, as defined in the attribute
        /// <c>http://www.fdi-cooperation.com/fdt1_2/ProtocolSupport</c>
        /// </summary>
        public const string ProtocolName = "PROFINET IO";

        /// <summary>
        /// Definition of protocol PROFINET IO as <see cref="Guid"/>
        /// </summary>
        public static Guid ProtocolId = Guid.Parse(ProtocolIdString);

        /// <summary>
        /// Prevents a default instance of the <see cref="ProfinetInfo"/> class from being created.
        /// </summary>
        protected ProfinetInfo()
        {
        }
    }

    /// <summary>
    /// Extension methods for the protocol PROFINET IO.
    /// </summary>
    public static class ProtocolProfinetExtensions
    {
        /// <summary>
        /// Convert a protocol ID to a BusCategory object.
        /// </summary>
        /// <param name="protocolId">The protocol ID to convert.</param>
        /// <returns>The corresponding BusCategory.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when the protocol is not supported.</exception>
        public static BusCategory ToProfinetBusCategory(this Guid protocolId)
        {
            // The check is against Constants.ProtocolId, but the BusCategory returned is built
            // from ProfinetInfo.ProtocolId.
            if (protocolId == Constants.ProtocolId)
            {
                return new BusCategory(
                    ProfinetInfo.ProtocolId,
                    ProfinetInfo.ProtocolName,
                    BusCategory.CategoryType.FieldDevice);
            }

            // Any other protocol id causes an ArgumentOutOfRangeException; no fallback category is
            // returned.
            throw new ArgumentOutOfRangeException(string.Format("Protocol '{0}' not supported", protocolId));
        }

        /// <summary>
        /// Appends log information about the address info.
        /// </summary>
        /// <param name="addressInfo">
        /// The address info.
        /// </param>
        /// <param name="builder">
        /// The builder that receives the log text.
        /// </param>
        public static void AddLogInfo(this AddressInfo addressInfo, StringBuilder builder)
        {
            // A null info writes "[null]" and returns, so callers may pass null safely.
            if (addressInfo == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            // DeviceAddresses is read without a null check, so an info whose list is null throws
            // when Count is read.
            var addresses = addressInfo.DeviceAddresses;
            builder.AppendFormat("ProtocolId={0}", addressInfo.ProtocolId);
            builder.Append(Environment.NewLine);
            builder.AppendFormat("DeviceAddresses.Count = {0}", addresses.Count);
            builder.Append(Environment.NewLine);

            // Each address is written on its own line, prefixed by its zero-based position in the
            // list.
            for (var i = 0; i < addresses.Count; i++)
            {
                var address = addresses[i];
                builder.AppendFormat("item [{0}]:", i);
                builder.AppendFormat(" Id = {0},", address.Id);
                builder.AppendFormat(" Address = {0},", address.Address);
                // Addresses of other protocol types log only Id and Address; the PROFINET fields
                // are skipped for them.
                var pnaddr = (address as DeviceAddress<PnDeviceAddress>)?.ProtocolSpecificDeviceAddress;
                if (pnaddr != null)
                {
                    builder.AppendFormat(" IPAddress = {0}", pnaddr.IPAddress);
                    builder.AppendFormat(" IPDefaultGateway = {0}", pnaddr.IPDefaultGateway);
                    builder.AppendFormat(" IPSubnetMask = {0}", pnaddr.IPSubnetMask);
                    // The MacAddress byte array is formatted as an object, not as a sequence of
                    // hex digits.
                    builder.AppendFormat(" MacAddress = {0}", pnaddr.MacAddress);
                }

                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Appends log information about the network data info.
        /// </summary>
        /// <param name="networkDataInfo">
        /// The network data info.
        /// </param>
        /// <param name="builder">
        /// The builder that receives the log text.
        /// </param>
        public static void AddLogInfo(this NetworkDataInfo networkDataInfo, StringBuilder builder)
        {
            // A null info writes "[null]" and returns.
            if (networkDataInfo == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            // NetworkDataItems is read without a null check, so a null list throws when Count is
            // read.
            var items = networkDataInfo.NetworkDataItems;
            builder.AppendFormat("ProtocolId={0},", networkDataInfo.ProtocolId);
            builder.AppendFormat("Label={0},", networkDataInfo.Label);
            builder.AppendFormat("NetworkDataItems.Count = {0}", items.Count);
            builder.Append(Environment.NewLine);

            // Only items of type NetworkData<PnDeviceNetworkData> log an Id and end with a line
            // break; other items leave only their "item [i]:" prefix.
            for (var i = 0; i < items.Count; i++)
            {
                builder.AppendFormat("item [{0}]:", i);
                var protocolSpecific = items[i] as NetworkData<PnDeviceNetworkData>;
                if (protocolSpecific != null)
                {
                    builder.AppendFormat("Id = {0},", protocolSpecific.Id);
                    var networkData = protocolSpecific.ProtocolSpecificNetworkData;
                    builder.Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Appends log information about the network data.
        /// </summary>
        /// <param name="networkData">
        /// The network data.
        /// </param>
        /// <param name="builder">
        /// The builder that receives the log text.
        /// </param>
        public static void AddLogInfo(this NetworkData networkData, StringBuilder builder)
        {
            // A null argument writes "[null]" and returns.
            if (networkData == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            // Only NetworkData<PnModuleNetworkData> logs its Id; any other type writes nothing.
            var protocolSpecific = networkData as NetworkData<PnModuleNetworkData>;
            if (protocolSpecific != null)
            {
                var pnDevice = protocolSpecific.ProtocolSpecificNetworkData;
                builder.AppendFormat("Id={0}", networkData.Id);
            }
        }
    }
}
