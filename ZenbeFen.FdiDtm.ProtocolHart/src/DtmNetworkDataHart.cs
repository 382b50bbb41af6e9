/*
 * Keeps per-protocol HART network settings for a DTM: one address info and one network data info
 * per protocol, created with defaults the first time a protocol is touched. Every public getter
 * and setter goes through GetNetworkDataContainer, which turns the protocol GUID into a
 * HartProtocol key for _NetworkDataContainerMap and builds a container from
 * CreateDefaultNetworkDataInfo and CreateDefaultAddressInfo when the key is missing. Getters hand
 * out clones and setters store clones, so callers never share mutable objects with the stored
 * state. Setters check their input, replace the stored entry and then raise change events that
 * carry the protocol id and an IdReference built from the HartProtocol integer value.
 */
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;

using System;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolHart
{
    /// <summary>
    /// Implements the DTM network data strategy.
    /// </summary>  
    internal sealed class DtmNetworkDataHart : FdiDtm.ProtocolSupport.DtmNetworkData
    {
        #region fields

        /// <summary>
        /// Keyed by HartProtocol rather than by GUID, so each protocol id is converted before
        /// lookup; entries are only ever added, never removed, so only protocols that have been
        /// read or written appear here.
        /// </summary>
        private readonly Dictionary<HartProtocol, FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer> _NetworkDataContainerMap;

        /// <summary>
        /// Returned as-is by PreferredProtocolIds in the order FSK, Wireless, Basic; the same
        /// static list instance is handed to every caller, so changing it would affect all
        /// instances.
        /// </summary>
        private static readonly List<Guid> PreferredProtocols = new List<Guid>
        {
            HartFskInfo.ProtocolId,
            HartProtocol.Wireless.ToHartProtocolId(),
            HartBasicInfo.ProtocolId,
        };

        /// <summary>
        /// Public mutable statics read on each call of the GetDefault methods, so assigning them
        /// changes only addresses created afterwards, not those already stored in containers.
        /// </summary>
        public static string DefaultShortTag = "default";
        public static string DefaultLongTag = "default";

        #endregion fields        

        #region public staic members

        /// <summary>
        /// Builds a fresh wired address from the current default tags on each call;
        /// CreateDefaultAddressInfo uses it for both Basic and FSK.
        /// </summary>
        public static HartDeviceAddress GetDefaultHartDeviceAddress()
        {
            return new HartDeviceAddress(
                                         0,
                                         DefaultShortTag,
                                         DefaultLongTag);
        }

        /// <summary>
        /// Wireless counterpart; CreateDefaultAddressInfo uses it only for HartProtocol.Wireless.
        /// </summary>
        public static HartDeviceWirelessAddress GetDefaultHartWirelessDeviceAddress()
        {
            return new HartDeviceWirelessAddress(
                                                 DefaultShortTag,
                                                 DefaultLongTag);
        }

        #endregion public members

        #region c'tor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">Logs messages to the DTM's log.</param>
        public DtmNetworkDataHart(IDtmLogger logger, Guid dtmSystemTag, IEnumerable<BusCategory> supportedBusCategories)
            : base(logger, dtmSystemTag, supportedBusCategories)
        {
            // Starts empty; containers appear on first access per protocol.
            _NetworkDataContainerMap = new Dictionary<HartProtocol, FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer>();
        }

        #endregion c'tor

        #region overrides

        protected override Guid DefaultProtocolId
        {
            get
            {
                // Use HART Basic as default protocol for compatibility reasons with DTMs
                // that do not support multi protocol operation
                return Fdt.Hart.HartBasicInfo.ProtocolId;
            }
        }

        protected override List<Guid> PreferredProtocolIds
        {
            get
            {
                return DtmNetworkDataHart.PreferredProtocols;
            }
        }

        #region Implementations of IDtmNetworkData

        /// <summary>
        /// Gets the currently used protocol.
        /// </summary>
        /// <param name="protocolId">Protocol id</param>
        /// <returns>The address information.</returns>
        public override AddressInfo GetAddressInfo(Guid protocolId)
        {
            // log debug
            LogGetAddressInfoEnter(protocolId);

            // clone to avoid altering
            AddressInfo addressInfo = GetNetworkDataContainer(protocolId).AddressInfo.Clone();

            // log debug
            LogGetAddressInfoExit(addressInfo, (info, builder) => info.AddLogInfo(builder));

            // The first call for a protocol creates and stores its defaults, and the caller gets a
            // clone, so changes to the returned object never reach the stored address info.
            return addressInfo;
        }

        /// <summary>
        /// Gets the default network data that the DTM supports, incl. possible parameters value ranges.
        /// </summary>
        /// <param name="protocolId">Id of the protocol for which's settings NetworkDataInfo are requested.</param>
        /// <returns>The network data information.</returns>
        public override NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            // log debug
            LogNetworkDataInfoEnter(protocolId);

            // get stored network data info
            var container = GetNetworkDataContainer(protocolId);


            // This clone is only used for logging; the returned value is a second, separate clone,
            // so neither is the stored NetworkDataInfo.
            NetworkDataInfo networkDataInfoClone = container.NetworkDataInfo.Clone();

            // log debug
            LogNetworkDataInfoExit(networkDataInfoClone, (info, builder) => networkDataInfoClone.AddLogInfo(builder));


            // clone to avoid altering
            return container.NetworkDataInfo.Clone();
        }

        /// <summary>
        /// Sets the address information.
        /// </summary>
        /// <param name="addressInfo">The address information.</param>
        /// <seealso cref="AddressInfo"/>
        public override void SetAddressInfo(AddressInfo addressInfo)
        {
            // log debug
            LogSetAddressInfoEnter(addressInfo, (info, builder) => addressInfo.AddLogInfo(builder));

            // Checks run in this order: null argument, null DeviceAddresses, empty list, then the
            // type of the first entry; each failure throws FdtInvalidValueException before
            // anything is stored or any event is raised.
            if (addressInfo == null)
            {
                throw new FdtInvalidValueException("Expected addressInfo not null");
            }

            // clone to avoid altering 
            AddressInfo infoClone = addressInfo.Clone();

            if (infoClone.DeviceAddresses == null)
            {
                throw new FdtInvalidValueException("Expected addressInfo.DeviceAddresses not null");
            }

            if (infoClone.DeviceAddresses.Count == 0)
            {
                throw new FdtInvalidValueException("Expected addressInfo.DeviceAddresses count grater than 0");
            }

            // Only the first entry is type-checked. A DeviceAddress<HartDeviceWirelessAddress>
            // is accepted as well.
            if (!(infoClone.DeviceAddresses[0] is DeviceAddress<HartDeviceAddress>)
                && !(infoClone.DeviceAddresses[0] is DeviceAddress<HartDeviceWirelessAddress>))
            {
                throw new FdtInvalidValueException("Expected either DeviceAddress<HartDeviceAddress> or DeviceAddress<HartDeviceWirelessAddress>");
            }

            // The protocol comes from the address info itself, not from its DeviceAddress; when no
            // container exists yet, any GUID other than Basic, FSK or Wireless makes
            // GetNetworkDataContainer throw, so nothing is stored.
            Guid protocolId = infoClone.ProtocolId;
            HartProtocol hartProtocol = protocolId.ToHartProtocol();
            // The stored entry is replaced wholesale by the clone, and the earlier address info
            // for this protocol is dropped.
            GetNetworkDataContainer(protocolId).AddressInfo = infoClone;


            // Records each protocol at most once in _SetAddressInfoCalls.
            if (!_SetAddressInfoCalls.Contains(addressInfo.ProtocolId))
            {
                _SetAddressInfoCalls.Add(protocolId);
            }

            // raise address info has been changed
            RaiseAddressInfoChanged(protocolId, new FdtList<IdReference>(new IdReference(((int)hartProtocol).ToString())));


            // raise address info list has been changed
            List<AddressInfo> addressInfos = new List<AddressInfo>();
            // Collects the stored AddressInfo of every protocol present in the map, which includes
            // the one just set; these are the stored instances, not clones.
            foreach (KeyValuePair<HartProtocol, FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer> kvp in _NetworkDataContainerMap)
            {
                addressInfos.Add(kvp.Value.AddressInfo);
            }

            RaiseAddressInfoListChanged(addressInfos);

            // log debug
            LogSetAddressInfoExit();
        }

        /// <summary>
        /// Sets the network data.
        /// </summary>
        /// <param name="networkData">The network data.</param>
        /// <seealso cref="NetworkDataItem"/>
        /// <seealso cref="NetworkData"/>
        /// <seealso cref="FdtList{NetworkDataItem}"/>
        public override void SetNetworkData(NetworkData networkData)
        {
            // log debug
            LogSetNetworkDataEnter(networkData, (data, builder) => networkData.AddLogInfo(builder));

            if (networkData == null)
            {
                throw new FdtInvalidValueException("Expected networkData not null");
            }

            // clone to avoid altering
            var networkDataClone = networkData.Clone() as NetworkData;

            // The clone must be a NetworkData<HartNetworkData>; any other NetworkData subtype is
            // rejected before the protocol is looked at.
            Fdt.Dtm.Network.NetworkData<HartNetworkData> hartNetworkData = networkDataClone as Fdt.Dtm.Network.NetworkData<HartNetworkData>;

            if (hartNetworkData == null)
            {
                throw new FdtInvalidValueException("Expected NetworkData<HartNetworkData>");
            }


            // The item Id selects the protocol: 1 is Basic, 2 is FSK, 3 is Wireless. Any other Id
            // leaves Unknown, and ToHartProtocolId then throws ArgumentOutOfRangeException before
            // anything changes. Example: Id 2 targets the FSK container.
            HartProtocol hartProtocol = HartProtocol.Unknown;
            switch (networkDataClone.Id)
            {
                case 1:
                    hartProtocol = HartProtocol.Basic;
                    break;

                case 2:
                    hartProtocol = HartProtocol.FSK;
                    break;

                case 3:
                    hartProtocol = HartProtocol.Wireless;
                    break;
            }

            var container = GetNetworkDataContainer(hartProtocol.ToHartProtocolId());

            // A new item is built so that only the Id and the protocol-specific payload are
            // carried over from the caller's clone.
            Fdt.Dtm.Network.NetworkData<HartNetworkData> networkDataHart = new Fdt.Dtm.Network.NetworkData<HartNetworkData>
            {
                // overwrite ID !! Only one item active at the time
                Id = networkDataClone.Id,
                ProtocolSpecificNetworkData = hartNetworkData.ProtocolSpecificNetworkData,
            };

            // Replaces the whole item list with this one item, so any earlier items for the
            // protocol, including the default, are discarded.
            container.NetworkDataInfo.NetworkDataItems = new FdtList<NetworkDataItem> { networkDataHart };


            // Only the network-data-info event is raised here; unlike SetAddressInfo, no
            // list-changed event follows.
            RaiseNetworkDataInfoChanged(hartProtocol.ToHartProtocolId(), new FdtList<IdReference>(new IdReference(((int)hartProtocol).ToString())));

            LogSetNetworkDataExit();
        }

        #endregion IDtmNetworkData

        #endregion overrides

        #region private helper methods  

        /// <summary>
        /// Returns the container for the protocol and on a miss creates and stores one filled with
        /// defaults. Creation throws FdtInvalidValueException for any protocol other than Basic,
        /// FSK or Wireless, including Unknown from an unrecognized GUID. Because the container is
        /// added only after both defaults are built, a failure leaves the map unchanged, so the map
        /// only ever holds those three keys.
        /// </summary>
        private FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer GetNetworkDataContainer(Guid protocolId)
        {
            HartProtocol hartProtocol = protocolId.ToHartProtocol();

            FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer container;

            if (_NetworkDataContainerMap.ContainsKey(hartProtocol))
            {
                container = _NetworkDataContainerMap[hartProtocol];
            }
            else
            {
                container = new FdiDtm.ProtocolSupport.DtmNetworkData.NetworkDataContainer
                {
                    NetworkDataInfo = CreateDefaultNetworkDataInfo(hartProtocol),
                    AddressInfo = CreateDefaultAddressInfo(hartProtocol),
                };

                _NetworkDataContainerMap.Add(hartProtocol, container);
            }

            return container;
        }

        /// <summary>
        /// Creates the default address info.
        /// </summary>
        /// <param name="hartProtocol">The protocol.</param>
        /// <returns></returns>
        internal static AddressInfo CreateDefaultAddressInfo(HartProtocol hartProtocol)
        {
            // Computed before the switch so that the error message can show the GUID; for Unknown,
            // ToHartProtocolId already throws ArgumentOutOfRangeException here, so the default
            // branch is reached only for RS485, Infrared and IP.
            Guid protocolId = hartProtocol.ToHartProtocolId();

            DeviceAddress deviceAddress;

            switch (hartProtocol)
            {
                case HartProtocol.Basic:
                case HartProtocol.FSK:
                    {
                        HartDeviceAddress hartDeviceAddress = DtmNetworkDataHart.GetDefaultHartDeviceAddress();
                        // The DeviceAddress Id is the HartProtocol integer value, the same value
                        // SetAddressInfo puts into its IdReference.
                        deviceAddress = new DeviceAddress<HartDeviceAddress>((int)hartProtocol, hartDeviceAddress);
                    }
                    break;

                case HartProtocol.Wireless:
                    {
                        HartDeviceWirelessAddress hartDeviceAddress = DtmNetworkDataHart.GetDefaultHartWirelessDeviceAddress();
                        deviceAddress = new DeviceAddress<HartDeviceWirelessAddress>((int)hartProtocol, hartDeviceAddress);
                    }
                    break;

                default:
                    throw new FdtInvalidValueException(string.Format("Protocol '{0}' not supported", protocolId));
            }

            // A default always holds exactly one device address.
            var addressInfo = new AddressInfo
            {
                ProtocolId = protocolId,
                DeviceAddresses = new FdtList<DeviceAddress> { deviceAddress },
            };

            return addressInfo;
        }

        private NetworkDataInfo CreateDefaultNetworkDataInfo(HartProtocol hartProtocol)
        {
            NetworkData networkData;
            switch (hartProtocol)
            {
                case HartProtocol.Basic:
                case HartProtocol.FSK:
                case HartProtocol.Wireless:
                    {
                        // All three protocols get the same defaults: the Id is the HartProtocol
                        // integer value, with 7 retries and unique polling address range
                        // selection.
                        var networkDataHart = new Fdt.Dtm.Network.NetworkData<HartNetworkData>
                        {
                            Id = (int)hartProtocol,
                            ProtocolSpecificNetworkData = new HartNetworkData
                            (
                                retries: 7,
                                HartNetworkData.PollingAddressRangeSelection.Unique
                            ),
                        };

                        networkData = networkDataHart;
                        break;
                    }

                default:
                    throw new FdtInvalidValueException(string.Format("Protocol '{0}' not supported", hartProtocol));
            }

            // Validation support is reported as off; _Label is read when the container is created,
            // so a later reassignment of it does not reach containers that already exist.
            var networkDataInfo = new NetworkDataInfo
            {
                ProtocolId = hartProtocol.ToHartProtocolId(),
                SupportsNetworkInfoValidation = false,
                NetworkDataItems = new FdtList<NetworkDataItem>() { networkData },
                Label = _Label
            };

            return networkDataInfo;
        }

        #endregion private helper methods  
    }
}
