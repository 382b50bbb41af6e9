/*
 * Supplies the PROFINET IO address and network data that the DTM exchanges through its network
 * contract, on top of a generic Profi base class that owns the shared container and the Internal
 * helpers. The constructor seeds the container with a default address built from
 * DefaultDeviceAddress, and leaves network data unset. On the first read, network data is built by
 * cloning a static template and stamping it with the vendor and device identity of the active
 * device type. Every getter and setter hands a PROFINET-specific logging delegate to the base
 * helper. SetAddressInfo also hands over a converter that rebuilds the first incoming address.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfinet
{
    using System;
    using System.Collections.Generic;

    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.ProtocolSupport;

    using Fdt;
    using Fdt.Datatypes.Profinet;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.Network.Profinet;
    using Fdt.Profinet;

    /// <summary>
    /// Holds protocol specific network contract data used by this DTM.
    /// </summary>
    internal sealed class DtmNetworkDataProfinet : DtmNetworkDataProfi
    {
        /// <summary>
        /// The device address that is used for initialization.
        /// </summary>
        public static readonly PnDeviceAddress DefaultDeviceAddress = new PnDeviceAddress
                                                                          {
                                                                              NameOfStation = "station0",
                                                                              IPAddress = System.Net.IPAddress.Parse("0.0.0.0"),
                                                                              IPDefaultGateway = System.Net.IPAddress.Parse("0.0.0.0"),
                                                                              IPSubnetMask = System.Net.IPAddress.Parse("255.255.255.255"),
                                                                              MacAddress = new byte[6]
                                                                          };

        /// <summary>
        /// The sample network address information used for initialization (based on spec.).
        /// </summary>
        private static readonly PnDeviceNetworkData PnDeviceNetworkDataTemplate = new PnDeviceNetworkData
                                                                                      {
                                                                                          PnModules = new NetworkDataGroup
                                                                                                          {
                                                                                                              NetworkDataItems = new FdtList<NetworkDataItem>
                                                                                                                                     {
                                                                                                                                         new NetworkData<PnDapNetworkData>(
                                                                                                                                             0,
                                                                                                                                             new PnDapNetworkData
                                                                                                                                                 {
                                                                                                                                                     PnDeviceAddress = DefaultDeviceAddress,
                                                                                                                                                     PN_Version = "0",
                                                                                                                                                     AddressAssignment
                                                                                                                                                         =
                                                                                                                                                         new
                                                                                                                                                         FdtList
                                                                                                                                                         <StringCollectionType
                                                                                                                                                         >
                                                                                                                                                             {
                                                                                                                                                                 new
                                                                                                                                                                 StringCollectionType
                                                                                                                                                                 {

                                                                                                                                                                     // The template is read only through Clone() in the
                                                                                                                                                                     // two builders below, which then overwrite the
                                                                                                                                                                     // vendor and device identity fields and nothing else
                                                                                                                                                                     // on it.
                                                                                                                                                                     Value
                                                                                                                                                                         =
                                                                                                                                                                         string
                                                                                                                                                                         .Empty
                                                                                                                                                                 }
                                                                                                                                                             },
                                                                                                                                                     PnSubmodules
                                                                                                                                                         =
                                                                                                                                                         new
                                                                                                                                                         NetworkDataGroup
                                                                                                                                                         {
                                                                                                                                                             NetworkDataItems
                                                                                                                                                                 =
                                                                                                                                                                 new
                                                                                                                                                                 FdtList
                                                                                                                                                                 <NetworkDataItem
                                                                                                                                                                 >
                                                                                                                                                                     {
                                                                                                                                                                         new NetworkData<PnIoSubmoduleNetworkData>(0, new PnIoSubmoduleNetworkData(0, 0, "submodule name"))
                                                                                                                                                                     }
                                                                                                                                                         },
                                                                                                                                                     Name =
                                                                                                                                                         "name",
                                                                                                                                                     ModuleIdentNumber
                                                                                                                                                         = 1,
                                                                                                                                                     ModuleProperties
                                                                                                                                                         = 0
                                                                                                                                                 })
                                                                                                                                     }
                                                                          },
                                                                                          DeviceDescriptionReference
                                                                              =
                                                                              new Document(
                                                                              new Uri(
                                                                                  string
                                                                                  .Empty,
                                                                                  UriKind
                                                                                  .RelativeOrAbsolute),
                                                                              " ",
                                                                              Document
                                                                              .DocumentClassification
                                                                              .UserManual,
                                                                              " ")
                                                                      };

        /// <summary>
        /// The DTM environment.
        /// </summary>
        private readonly IDtmEnvironment _Env;

        /// <summary>
        /// The default address information used for initialization (based on spec.).
        /// </summary>
        /// <param name="protocolId">
        /// ProtocolId of the protocol.
        /// </param>
        /// <returns>
        /// The address information with default values.
        /// </returns>
        private static AddressInfo GetDefaultAddressInfo(Guid protocolId)
        {
            // Builds exactly one DeviceAddress with Id 1 that wraps the static
            // DefaultDeviceAddress instance, and tags it with the caller's protocol ID. The
            // constructor is the only caller shown, and it passes ProfinetInfo.ProtocolId.
            return new AddressInfo
                       {
                           ProtocolId = protocolId, 
                           DeviceAddresses =
                               new FdtList<DeviceAddress>
                                   {
                                       new DeviceAddress<PnDeviceAddress>
                                           (1, 
                                             DefaultDeviceAddress)
                                   }, 
                       };
        }

        #region implement abstract members of base class
        /// <summary>
        /// Gets the default protocolId that is used when DtmNetworkData is initialized. Gets constant: {DFC98364-DAB8-493B-BB92-23B3F92FEBCD}
        /// </summary>
        protected override Guid DefaultProtocolId
        {
            // The base class reads this when it initializes its network data, so the value has to
            // agree with the protocol ID passed to the base constructor.
            get
            {
                // ProfinetInfo.ProtocolId is parsed once from ProtocolIdString, so this returns
                // the same Guid as that constant text.
                return ProfinetInfo.ProtocolId;
            }
        }

        /// <summary>
        /// Gets a list of protocol IDs, that can be used to communicate with this DTM.
        /// Only PROFINET IO is supported.
        /// </summary>
        protected override List<Guid> PreferredProtocolIds
        {
            // Exactly one entry, so PROFINET IO is the only protocol offered to callers that pick
            // from this list.
            get
            {
                // A new list is built on each read, so a caller that changes the returned list
                // cannot change what later reads return.
                return new List<Guid> { ProfinetInfo.ProtocolId };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmNetworkDataProfinet"/> class.
        /// </summary>
        /// <param name="env">
        /// The env.
        /// </param>
        /// <param name="dtmSystemTag">
        /// The dtm System Tag.
        /// </param>
        /// <param name="supportedBusCategories">
        /// BusCategories supported by the DTM
        /// </param>
        public DtmNetworkDataProfinet(IDtmEnvironment env, Guid dtmSystemTag, IEnumerable<BusCategory> supportedBusCategories)
            : base(env.Logger, dtmSystemTag, supportedBusCategories, ProfinetInfo.ProtocolId)
        {
            // env.Logger is evaluated for the base constructor before this body runs, so a null
            // env throws a NullReferenceException here first. NetworkDataInfo starts as null, and
            // the items are built lazily in GetNetworkDataInfo, because they need the active
            // device type from the environment.
            _NetworkDataContainer = new NetworkDataContainer
                                        {
                                            AddressInfo = GetDefaultAddressInfo(ProfinetInfo.ProtocolId),
                                            NetworkDataInfo = null
                                        };

            // Stored after the container is set up, which is safe because _Env is only read inside
            // the delegates and the helper that run on later calls, never during construction.
            _Env = env;
        }

        #region containerwrapper methods

        /// <summary>
        /// Gets the address information.
        /// </summary>
        /// <param name="protocolId">
        /// The protocol Id.
        /// </param>
        /// <returns>
        /// the address info
        /// </returns>
        public override AddressInfo GetAddressInfo(Guid protocolId)
        {
            // The delegate appends the PROFINET dump from ProtocolProfinetExtensions: the protocol
            // ID, the address count, and per item its Id, Address, IP values and MAC when the item
            // is a DeviceAddress<PnDeviceAddress>.
            return GetAddressInfoInternal(protocolId, (info, builder) => info.AddLogInfo(builder));
        }

        /// <summary>
        /// Gets the network data information.
        /// </summary>
        /// <param name="protocolId">
        /// The protocol Id.
        /// </param>
        /// <returns>
        /// the network data info
        /// </returns>
        public override NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            // Three things go to the base helper: a factory for the item list, a logging delegate,
            // and a final false flag that is passed through unchanged.
            return GetNetworkDataInfoInternal(
                protocolId,
                () =>
                    {
                        // _NetworkData is built once and then reused, so later calls return the
                        // same object, including any change made to it in between.
                        if (_NetworkData == null)
                        {
                            // If Clone returned something other than a PnDeviceNetworkData, the
                            // as-cast would give null, and the first assignment to temp would
                            // throw a NullReferenceException.
                            PnDeviceNetworkData temp = PnDeviceNetworkDataTemplate.Clone() as PnDeviceNetworkData;

                            // Reading ActiveDeviceTypeInfo and ActiveDeviceType here means the
                            // active device type must be known by the first GetNetworkDataInfo
                            // call, not at construction.
                            var identityInfo = _Env.ActiveDeviceTypeInfo.Identity;
                            // The following FDI values must always be taken from the active DeviceType
                            temp.VendorID = Convert.ToUInt16(_Env.ActiveDeviceType.Manufacturer);
                            // The vendor name comes from the identity info, while the numeric
                            // vendor ID above comes from ActiveDeviceType.Manufacturer, so the two
                            // come from different sources.
                            temp.VendorName = identityInfo.Vendor;

                            // Convert.ToUInt16 throws when the value lies outside 0 to 65535, for
                            // example 70000. That exception escapes from this call, and
                            // _NetworkData stays null, so the next call tries the whole build
                            // again.
                            temp.DeviceID = Convert.ToUInt16(_Env.ActiveDeviceType.DeviceType);
                            // DeviceName, like VendorName, is copied as is without checks, so a
                            // null identity name reaches the network data as null.
                            temp.DeviceName = identityInfo.Name;

                            // The single item gets Id 1, the same number used for the device
                            // addresses built in GetDefaultAddressInfo and SetAddressInfo.
                            _NetworkData = new NetworkData<PnDeviceNetworkData> { Id = 1, ProtocolSpecificNetworkData = temp };
                        }

                        // A new one-element list is made on each call, but it always holds the
                        // cached _NetworkData instance.
                        return new FdtList<NetworkDataItem> { _NetworkData };
                    },
                (info, builder) => info.AddLogInfo(builder),
                false);
        }

        /// <summary>
        /// Set the device address in the data container.
        /// </summary>
        /// <param name="addressInfo">
        /// The address info.
        /// </param>
        /// <throws cref="FdtItemNotFoundException">
        /// if protocolId is not contained.
        /// </throws>
        /// <throws cref="FdtInvalidStateException">
        /// if DTM instance has not been initialized.
        /// </throws>
        /// <throws cref="FdtCancelException">
        /// if operation was cancelled.
        /// </throws>
        /// <throws cref="FdtArgumentException">
        /// if addressInfo is not valid.
        /// </throws>
        public override void SetAddressInfo(AddressInfo addressInfo)
        {
            // The logging delegate writes the captured addressInfo argument, and the converter
            // receives info from the base helper. The converter's result is the DeviceAddress
            // built below.
            SetAddressInfoInternal(
                addressInfo,
                (info, builder) => addressInfo.AddLogInfo(builder),
                (AddressInfo info) =>
                {
                    // the DeviceAddress list depends on the protocol,
                    // as does the ProtocolSpecific DeviceAddress class
                    int id = 1;

                    // create a clone
                    PnDeviceAddress deviceAddress = (info.DeviceAddresses[0] as DeviceAddress<PnDeviceAddress>).ProtocolSpecificDeviceAddress;
                    // Only DeviceAddresses[0] is used, and any further entries are ignored. An
                    // empty list makes the indexer throw, and an entry that is not a
                    // DeviceAddress<PnDeviceAddress> gives null from the as-cast, which throws on
                    // the property read. The MAC byte array is cloned, so later writes to the
                    // caller's array do not reach the stored address, while the IPAddress objects
                    // are passed by reference. A null MacAddress throws a NullReferenceException
                    // here.
                    PnDeviceAddress clone = new PnDeviceAddress
                                                {
                                                    NameOfStation = deviceAddress.NameOfStation,
                                                    IPAddress = deviceAddress.IPAddress,
                                                    IPSubnetMask = deviceAddress.IPSubnetMask,
                                                    IPDefaultGateway = deviceAddress.IPDefaultGateway,
                                                    MacAddress = deviceAddress.MacAddress.Clone() as byte[]
                                                };

                    // The stored address always gets Id 1, whatever Id the caller supplied. For
                    // example, an incoming entry with Id 7 is stored with Id 1.
                    return new DeviceAddress<PnDeviceAddress>(id, clone);
                }
                );
        }

        /// <summary>
        /// Set the network data.
        /// </summary>
        /// <param name="networkData">
        /// The network data.
        /// </param>
        /// <throws cref="FdtInvalidStateException">
        /// if DTM is in an invalid state.
        /// </throws>
        /// <throws cref="FdtArgumentException">
        /// if networkData or ProtocolSpecificNetworkData is not valid.
        /// </throws>
        public override void SetNetworkData(NetworkData networkData)
        {
            // The logging delegate writes only the Id, and only when the data is a
            // NetworkData<PnModuleNetworkData>. Other types, including the
            // NetworkData<PnDeviceNetworkData> this class builds, add nothing to the log, and null
            // adds "[null]".
            SetNetworkDataInternal(networkData, (data, builder) => data.AddLogInfo(builder));
        }
        #endregion

        /// <summary>
        /// Create default network data items.
        /// </summary>
        /// <returns>
        /// The list of network data items.
        /// </returns>
        private FdtList<NetworkDataItem> CheckOrDefaultNetworkDataInfo()
        {
            {
                // Repeats the lazy build in GetNetworkDataInfo and shares the same _NetworkData
                // cache, so whichever runs first creates the instance that both then return.
                if (_NetworkData == null)
                {
                    // Same as the getter: a failed as-cast leaves temp null, and the next
                    // assignment throws.
                    PnDeviceNetworkData temp = PnDeviceNetworkDataTemplate.Clone() as PnDeviceNetworkData;

                    // Needs the environment's active device type to be available at the time of
                    // the call.
                    var identityInfo = _Env.ActiveDeviceTypeInfo.Identity;
                    // The following FDI values must always be taken from the active DeviceType
                    temp.VendorID = Convert.ToUInt16(_Env.ActiveDeviceType.Manufacturer);
                    // Vendor name from the identity info, which is a different source from the
                    // numeric VendorID.
                    temp.VendorName = identityInfo.Vendor;

                    // Throws when the device type value is outside the UInt16 range, and leaves
                    // _NetworkData unset for the next attempt.
                    temp.DeviceID = Convert.ToUInt16(_Env.ActiveDeviceType.DeviceType);
                    // Copied from the identity info without checks.
                    temp.DeviceName = identityInfo.Name;

                    // Id 1 matches the item built by the GetNetworkDataInfo factory.
                    _NetworkData = new NetworkData<PnDeviceNetworkData> { Id = 1, ProtocolSpecificNetworkData = temp };
                }

                // Returns a new single-item list that wraps the shared cached instance.
                return new FdtList<NetworkDataItem> { _NetworkData };
            }
        }
        #endregion
    }
}
