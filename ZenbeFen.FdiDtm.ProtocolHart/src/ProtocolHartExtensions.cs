/*
 * Converts between HART protocol GUIDs, the HartProtocol enum and bus categories, and appends
 * readable summaries of FDT network objects to a StringBuilder for debug logging. The GUID
 * conversions cover the same six protocols: ToHartProtocol falls back to Unknown for any other
 * GUID, while ToHartBusCategory and ToHartProtocolId throw ArgumentOutOfRangeException. For those
 * six protocols, ToHartProtocolId and ToHartProtocol are inverses of each other. The AddLogInfo
 * overloads are chosen by the compile-time type of the receiver, and the public ones delegate to
 * private overloads for the HART-specific address parts. Each overload writes a null marker
 * instead of throwing when its receiver is null.
 */
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;

using System;
using System.Linq;
using System.Text;

namespace ZenbeFen.FdiDtm.ProtocolHart
{
    public static class ProtocolHartExtensions
    {
        /// <summary>
        /// The GUIDs are compared in sequence; an unrecognized GUID returns Unknown rather than
        /// throwing, so callers must handle Unknown themselves.
        /// </summary>
        public static HartProtocol ToHartProtocol(this Guid protocolId)
        {
            if (protocolId == HartBasicInfo.ProtocolId)
            {
                return HartProtocol.Basic;
            }
            else
            if (protocolId == Fdt.Hart.HartFskInfo.ProtocolId)
            {
                return HartProtocol.FSK;
            }
            else
            if (protocolId == Fdt.Hart.HartWirelessInfo.ProtocolId)
            {
                return HartProtocol.Wireless;
            }
            else
            if (protocolId == Fdt.Hart.HartRs485Info.ProtocolId)
            {
                return HartProtocol.RS485;
            }
            else
            if (protocolId == Fdt.Hart.HartInfraredInfo.ProtocolId)
            {
                return HartProtocol.Infrared;
            }
            else
            if (protocolId == Fdt.Hart.HartIpInfo.ProtocolId)
            {
                return HartProtocol.IP;
            }

            return HartProtocol.Unknown;
        }

        /// <summary>
        /// Returns the URI-form bus category for each of the six protocols; unlike ToHartProtocol,
        /// any other GUID throws.
        /// </summary>
        public static BusCategory ToHartBusCategory(this Guid protocolId)
        {
            if (protocolId == HartBasicInfo.ProtocolId)
            {
                return HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            if (protocolId == Fdt.Hart.HartFskInfo.ProtocolId)
            {
                return HartFskInfo.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            if (protocolId == Fdt.Hart.HartWirelessInfo.ProtocolId)
            {
                return Fdt.Hart.HartWirelessInfo.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            if (protocolId == Fdt.Hart.HartRs485Info.ProtocolId)
            {
                return Fdt.Hart.HartRs485Info.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            if (protocolId == Fdt.Hart.HartInfraredInfo.ProtocolId)
            {
                return Fdt.Hart.HartInfraredInfo.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            if (protocolId == Fdt.Hart.HartIpInfo.ProtocolId)
            {
                return Fdt.Hart.HartIpInfo.CreateBusCategory(BusCategory.CategoryType.Uri);
            }

            throw new ArgumentOutOfRangeException(string.Format("Protocol '{0}' not supported", protocolId));
        }

        /// <summary>
        /// Inverse of ToHartProtocol; Unknown or any value outside the six named cases throws,
        /// which is how DtmNetworkDataHart rejects network data Ids it does not recognize.
        /// </summary>
        public static Guid ToHartProtocolId(this HartProtocol protocolId)
        {
            switch (protocolId)
            {
                case HartProtocol.Basic: return HartBasicInfo.ProtocolId;
                case HartProtocol.FSK: return HartFskInfo.ProtocolId;
                case HartProtocol.Wireless: return HartWirelessInfo.ProtocolId;
                case HartProtocol.RS485: return HartRs485Info.ProtocolId;
                case HartProtocol.Infrared: return HartInfraredInfo.ProtocolId;
                case HartProtocol.IP: return HartIpInfo.ProtocolId;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Protocol '{0}' not supported", protocolId));
            }
        }
        #region log information

        /// <summary>
        /// Logs the AddressInfo.
        /// </summary>
        /// <param name="addressInfo">The addressInfo.</param>
        /// <param name="builder">The builder.</param>
        public static void AddLogInfo(this AddressInfo addressInfo, StringBuilder builder)
        {
            // Output shape: a ProtocolId line, a count line, then one line per device address with
            // Id, Address and the HART parts; a null DeviceAddresses list stops after the
            // ProtocolId line.
            if (addressInfo == null)
            {
                builder.AppendFormat("AddressInfo: [null]");
                return;
            }

            builder.AppendFormat("ProtocolId={0}", addressInfo.ProtocolId);
            builder.Append(Environment.NewLine);

            var deviceAddresses = addressInfo.DeviceAddresses;

            if (deviceAddresses == null)
            {
                return;
            }

            builder.AppendFormat("DeviceAddresses.Count = {0}", deviceAddresses.Count);
            builder.Append(Environment.NewLine);


            for (int i = 0; i < deviceAddresses.Count; i++)
            {
                DeviceAddress deviceAddress = deviceAddresses[i];

                builder.AppendFormat("item [{0}]:", i);
                builder.AppendFormat(" Id = {0},", deviceAddress.Id);
                builder.AppendFormat(" Address = {0},", deviceAddress.Address);

                // The as-cast yields null for any item that is not a
                // DeviceAddress<HartDeviceAddress>, and the wired overload then writes its null
                // marker instead of throwing.
                HartDeviceAddress hartDeviceAddress = (deviceAddress as DeviceAddress<HartDeviceAddress>)?.ProtocolSpecificDeviceAddress;

                hartDeviceAddress.AddLogInfo(builder);
                (hartDeviceAddress as HartDeviceWirelessAddress).AddLogInfo(builder);

                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Private and reached only through the AddressInfo overload; writes the addressing mode
        /// and both tags on one line without a newline.
        /// </summary>
        private static void AddLogInfo(this HartDeviceAddress hartDeviceAddress, StringBuilder builder)
        {
            if (hartDeviceAddress == null)
            {
                builder.AppendFormat("HartDeviceAddress: [null]");
                return;
            }

            builder.AppendFormat("HartDeviceAddress: AddressingMode={0}, ShortTag='{1}', LongTag = {2},",
                hartDeviceAddress.AddressingMode,
                hartDeviceAddress.ShortTag,
                hartDeviceAddress.LongTag);
        }

        /// <summary>
        /// Writes only NetworkID; it is reached only through the cast in the AddressInfo overload.
        /// </summary>
        private static void AddLogInfo(this HartDeviceWirelessAddress hartDeviceWirelessAddress, StringBuilder builder)
        {
            if (hartDeviceWirelessAddress == null)
            {
                builder.AppendFormat("HartDeviceWirelessAddress: [null]");
                return;
            }

            builder.AppendFormat("HartDeviceWirelessAddress: NetworkID = {0},",
                hartDeviceWirelessAddress.NetworkID);
        }

        /// <summary>
        /// Logs the NetworkDataInfo.
        /// </summary>
        /// <param name="networkDataInfo">The networkDataInfo.</param>
        /// <param name="builder">The builder.</param>
        public static void AddLogInfo(this NetworkDataInfo networkDataInfo, StringBuilder builder)
        {
            // Items that are not NetworkData<HartNetworkData> produce only their index header;
            // HART items add Id, polling address range and HART revision.
            if (networkDataInfo == null)
            {
                builder.Append("NetworkDataInfo: [null]");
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

                NetworkData<HartNetworkData> networkData = networkDataItems[i] as NetworkData<HartNetworkData>;

                if (networkData != null)
                {
                    builder.AppendFormat("Id = {0},", networkData.Id);

                    HartNetworkData hartNetworkData = networkData.ProtocolSpecificNetworkData;
                    builder.AppendFormat("PollingAddressRange = {0},", hartNetworkData.PollingAddressRange);
                    builder.AppendFormat("HartRevision = {0},", hartNetworkData.HartRevision);
                    builder.Append(Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Writes Id and HART revision on one line for HART network data, and nothing at all for
        /// other subtypes.
        /// </summary>
        public static void AddLogInfo(this NetworkData networkData, StringBuilder builder)
        {
            if (networkData == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            NetworkData<HartNetworkData> hartNetworkData = networkData as NetworkData<HartNetworkData>;
            if (hartNetworkData != null)
            {
                HartNetworkData hartNetworkDataItem = hartNetworkData.ProtocolSpecificNetworkData;

                builder.AppendFormat("Id={0}, HartRevision={1}",
                    networkData.Id,
                    hartNetworkDataItem.HartRevision);
            }
        }

        /// <summary>
        /// Logs the HartConnectRequest.
        /// </summary>
        /// <param name="connectRequest">The connectRequest.</param>
        /// <param name="builder">The builder.</param>
        public static void AddLogInfo(this HartConnectRequest connectRequest, StringBuilder builder)
        {
            // Writes the request's two protocol ids, then appends the address through the
            // AddLogInfo overload that matches the Address property's type.
            if (connectRequest == null)
            {
                builder.AppendFormat("[null]");
                return;
            }

            builder.Append("HartConnectRequest:");
            builder.AppendFormat("ProtocolId={0},", connectRequest.ProtocolId);
            builder.AppendFormat("BusProtocolId={0},", connectRequest.BusProtocolId);

            connectRequest.Address.AddLogInfo(builder);
        }

        #endregion log information
    }
}
