/*
 * Keeps the PROFIBUS addressing and network data for one device, starting from a default address
 * entry. On the first network data request it builds PROFIBUS network data from the parsed GSD
 * document and caches it. On every request it refreshes the configuration octets and the current
 * input and output lengths from the process data manager. The setters hand their input to the
 * base-class internal helpers, passing delegates that add log text and, for addresses, convert the
 * entry.
 */
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using System;
using System.Linq;
using Fdt.Profibus;
using System.Text;
using System.Collections.Generic;
using Fdt.Dtm.Network.Profibus;
using FdtNetwork = Fdt.Dtm.Network;
using Gsd = ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
    /// <summary>
    /// DTM network data class for the PROFIBUS protocol.
    /// This class encapsulates the network configuration and identification data of the associated device using PROFIBUS protocol.
    /// It contains the address info that is used for the DTM device online connection.
    /// </summary>
    internal sealed class DtmNetworkDataProfibus : DtmNetworkDataProfi
    {
        /// <summary>
        /// May be null: then network data requests return an empty item list, and SetNetworkData
        /// leaves a missing description reference empty.
        /// </summary>
        private readonly Gsd.Parser.GsdDocument _GsdDocument;

        /// <summary>
        /// Held as the concrete type because SetBusMasterCfgData reads SlotActiveModules and the
        /// current input and output lengths from it.
        /// </summary>
        private readonly ProcessDataManager _ProcessDataManager;
        /// <summary>
        /// The manager is cast to ProcessDataManager, so any other IProcessDataManager
        /// implementation throws InvalidCastException here. A null manager passes the cast and only
        /// fails once network data is built.
        /// </summary>
        public DtmNetworkDataProfibus(IDtmLogger logger, Guid dtmSystemTag, IEnumerable<BusCategory> supportedBusCategories, Gsd.Parser.GsdDocument gsdDocument, IProcessDataManager processDataManager)
            : base(logger, dtmSystemTag, supportedBusCategories, ProfibusDpv1Info.ProtocolId)
        {
            _NetworkDataContainer = new DtmNetworkData.NetworkDataContainer
            {
                AddressInfo = GetDefaultAddressInfo(ProfibusDpv1Info.ProtocolId),
                NetworkDataInfo = null
            };
            _GsdDocument = gsdDocument;
            _ProcessDataManager = (ProcessDataManager)processDataManager;
        }

        protected override Guid DefaultProtocolId => ProfibusDpv1Info.ProtocolId;

        /// <summary>
        /// A new single-entry list is created on each access, so callers cannot change a shared
        /// instance.
        /// </summary>
        protected override List<Guid> PreferredProtocolIds => new List<Guid> { ProfibusDpv1Info.ProtocolId };

        /// <summary>
        /// Produces one device address entry built with the value 1 and a ProfibusDeviceAddress
        /// made from byte 0.
        /// </summary>
        private static FdtNetwork.AddressInfo GetDefaultAddressInfo(Guid protocolId)
        {
            return new FdtNetwork.AddressInfo
            {
                ProtocolId = protocolId,
                DeviceAddresses = new FdtList<FdtNetwork.DeviceAddress> {
                        new FdtNetwork.DeviceAddress<ProfibusDeviceAddress>(
                            1,
                            new ProfibusDeviceAddress((byte) 0))
                    }
            };
        }

        /// <summary>
        /// Returns the address info according to the specified protocol for the device.
        /// </summary>
        /// <param name="protocolId">The unique protocol identifier (GUID).</param>
        /// <returns>AddressInfo</returns>
        public override FdtNetwork.AddressInfo GetAddressInfo(Guid protocolId)
        {
            // The base helper picks the address info for the protocol; this delegate only appends
            // the result to the log text.
            return GetAddressInfoInternal(protocolId, delegate (FdtNetwork.AddressInfo info, StringBuilder builder)
            {
                info.AddLogInfo(builder);
            });
        }

        /// <summary>
        /// Returns the network data according to the specified protocol for the device.
        /// </summary>
        /// <param name="protocolId">The unique protocol identifier (GUID).</param>
        /// <returns>NetworkData</returns>
        public override FdtNetwork.NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            // The lambda supplies the item list, and the second delegate adds log text for the
            // result.
            return this.GetNetworkDataInfoInternal(protocolId, () =>
            {
                FdtList<FdtNetwork.NetworkDataItem> networkDataItems = new FdtList<FdtNetwork.NetworkDataItem>();

                if (_GsdDocument != null)
                {

                    // Rebuilds from the GSD only when the cached value is not a PROFIBUS-typed
                    // object, which includes null. Once cached, the same object is reused and not
                    // rebuilt.
                    if (!(_NetworkData is FdtNetwork.NetworkData<ProfibusNetworkData> profibusNetworkData))
                    {
                        profibusNetworkData = CreateNetworkDataFromGsd(_GsdDocument);

                        _NetworkData = profibusNetworkData;
                    }
                    // Runs on every call, cached or new, so changes to the active modules show up
                    // in the returned configuration and lengths.
                    SetBusMasterCfgData(profibusNetworkData.ProtocolSpecificNetworkData);

                    networkDataItems.Add(_NetworkData);
                }

                return networkDataItems;
            }, (info, builder) => { info.AddLogInfo(builder); }, true);
        }

        /// <summary>
        /// Sets the specified address info on the device.
        /// </summary>
        /// <param name="addressInfo">Address info</param>
        public override void SetAddressInfo(FdtNetwork.AddressInfo addressInfo)
        {
            // The log delegate appends the captured argument, not the info passed to it. The
            // converter reads only DeviceAddresses[0] and drops any further entries. That first
            // entry must be a DeviceAddress<ProfibusDeviceAddress>, or the as-cast yields null and
            // reading its bus address throws.
            this.SetAddressInfoInternal(addressInfo, (info, builder) => { addressInfo.AddLogInfo(builder); },
                info =>
                {
                    int defaultStationAddress = 1;
                    var convertedAddress = info.DeviceAddresses[0] as FdtNetwork.DeviceAddress<ProfibusDeviceAddress>;

                    ProfibusDeviceAddress profibusDeviceAddress = new ProfibusDeviceAddress
                    {
                        BusAddress = convertedAddress.ProtocolSpecificDeviceAddress.BusAddress
                    };
                    // Only the bus address is carried over; the first constructor argument is
                    // always reset to 1.
                    return new FdtNetwork.DeviceAddress<ProfibusDeviceAddress>(defaultStationAddress, profibusDeviceAddress);
                });
        }

        /// <summary>
        /// Sets the specified network data on the device.
        /// </summary>
        /// <param name="networkData">Network data</param>
        public override void SetNetworkData(FdtNetwork.NetworkData networkData)
        {
            // Precondition: the argument must be PROFIBUS network data, because the cast result is
            // dereferenced without a check.
            var networkDataProfibus = networkData as FdtNetwork.NetworkData<ProfibusNetworkData>;
            // This changes the caller's object, filling a missing description reference before it
            // is handed to the base helper.
            if (networkDataProfibus.ProtocolSpecificNetworkData.DeviceDescriptionReference == null && _GsdDocument != null)
            {
                networkDataProfibus.ProtocolSpecificNetworkData.DeviceDescriptionReference = GetGsdDocument();
            }

            SetNetworkDataInternal(networkData, delegate (FdtNetwork.NetworkData data, StringBuilder builder)
            {
                data.AddLogInfo(builder);
            });

            // Replaces the whole item list with the given single item, dropping items stored
            // before.
            _NetworkDataContainer.NetworkDataInfo.NetworkDataItems = new FdtList<FdtNetwork.NetworkDataItem> { networkData };
        }

        private Document GetGsdDocument()
        {
            // Wraps the GSD reference as an external document labelled "GSD file" with type "gsd";
            // both the builder and SetNetworkData use it.
            return new Document(_GsdDocument.DeviceDescriptionReference, "GSD file", Document.DocumentClassification.External, "gsd");
        }
        private FdtNetwork.NetworkData<ProfibusNetworkData> CreateNetworkDataFromGsd(Gsd.Parser.GsdDocument gsdDocument)
        {
            // True if any one of the seven support flags is set. For example, if only
            // PullPlugAlarmSupp is true, the result is true.
            bool Dpv1Enable = new bool[] { gsdDocument.C1ReadWriteSupp, gsdDocument.DiagnosticAlarmSupp, gsdDocument.ProcessAlarmSupp, gsdDocument.PullPlugAlarmSupp, gsdDocument.StatusAlarmSupp, gsdDocument.UpdateAlarmSupp, gsdDocument.ManufacturerSpecificAlarmSupp }.Any(x => x);
            int unRoundedMaxAlarmLen = gsdDocument.MaxDiagDataLen - 6;
            // Clamps to the range 0 to 64. For example, MaxDiagDataLen 32 gives 26, 5 gives -1 and
            // then 0, and 100 gives 94 and then 64.
            int maxAlarmLen = unRoundedMaxAlarmLen < 0 ? 0 : unRoundedMaxAlarmLen > 64 ? 64 : unRoundedMaxAlarmLen;
            // Takes the larger of the two lengths and adds 4. For example, 240 and 100 give 244.
            // The byte cast below keeps only the low eight bits, so a sum of 256 would become 0.
            int maxChannelDataLen = (Math.Max(gsdDocument.MaxDataLen, (ushort)gsdDocument.C1MaxDataLen) + 4);
            var extUsrPrmData = CalculateExtUsrPrmData(gsdDocument.ExtUserParamDataCollection);


            // CfgData is null and the current lengths are 0 here. GetNetworkDataInfo fills them
            // through SetBusMasterCfgData right after building. The watchdog, Tsdr and group
            // values are fixed constants, not read from the GSD.
            var networkData = new FdtNetwork.NetworkData<ProfibusNetworkData>
            {
                Id = 1,
                ProtocolSpecificNetworkData = new ProfibusNetworkData
                {
                    DeviceDescriptionReference = GetGsdDocument(),

                    SlaveFlagExtraAlarmSap = gsdDocument.ExtraAlarmSapSupp,
                    SlaveFlagDpv1DataTypes = gsdDocument.Dpv1DataTypes,
                    SlaveFlagDpv1Slave = gsdDocument.Dpv1Slave,
                    SlaveFlagPublisherSupport = gsdDocument.PublisherSupp,
                    SlaveFlagFailSafe = gsdDocument.FailSafe || gsdDocument.FailSafeRequired,
                    SlaveFlagNaToAbort = false,
                    SlaveFlagIgnoreAutoClear = false,

                    MaxDiagDataLen = gsdDocument.MaxDiagDataLen,

                    MaxAlarmLen = (byte)maxAlarmLen,
                    MaxChannelDataLen = (byte)maxChannelDataLen,

                    DiagUpdateDelay = gsdDocument.DiagUpdateDelay,
                    AlarmMode = gsdDocument.AlarmSequenceModeCount,
                    C1ResponseTimeout = gsdDocument.C1ResponseTimeout,

                    PrmDataWdOn = false,
                    PrmDataFreezeMode = gsdDocument.FreezeModeSupport,
                    PrmDataSyncMode = gsdDocument.SyncModeSupp,
                    PrmDataLockReq = false,
                    PrmDataUnlockReq = false,
                    PrmDataWdFact1 = 1,
                    PrmDataWdFact2 = 1,
                    PrmDataMinTsdr = 11,
                    PrmDataIdentNumber = gsdDocument.IdentNumber,
                    PrmDataGroupIdent = 0,
                    PrmDataWdBase1ms = gsdDocument.WDBase1msSupp,
                    PrmDataFailSafe = gsdDocument.FailSafe,
                    PrmDataFailSafeRequired = gsdDocument.FailSafeRequired,
                    PrmDataDpv1Enable = Dpv1Enable,
                    PrmDataCheckCfgMode = gsdDocument.CheckCfgMode,
                    PrmDataUpdateAlarmRequired = gsdDocument.UpdateAlarmRequired,
                    PrmDataUpdateAlarm = gsdDocument.UpdateAlarmSupp,
                    PrmDataStatusAlarmRequired = gsdDocument.StatusAlarmRequired,
                    PrmDataStatusAlarm = gsdDocument.StatusAlarmSupp,
                    PrmDataManufacturerSpecificAlarmRequired = gsdDocument.ManufacturerSpecificAlarmRequired,
                    PrmDataManufacturerSpecificAlarm = gsdDocument.ManufacturerSpecificAlarmSupp,
                    PrmDataDiagnosticAlarmRequired = gsdDocument.DiagnosticAlarmRequired,
                    PrmDataDiagnosticAlarm = gsdDocument.DiagnosticAlarmSupp,
                    PrmDataProcessAlarmRequired = gsdDocument.ProcessAlarmRequired,
                    PrmDataProcessAlarm = gsdDocument.ProcessAlarmSupp,
                    PrmDataPullPlugAlarmRequired = gsdDocument.PullPlugAlarmRequired,
                    PrmDataPullPlugAlarm = gsdDocument.PullPlugAlarmSupp,
                    PrmDataBlockStructure = gsdDocument.PrmBlockStructureSupp,
                    PrmDataBlockStructureRequired = gsdDocument.PrmBlockStructureRequired,
                    PrmDataIsochronMode = gsdDocument.IsochronModeSupp,
                    PrmDataIsochronModeRequired = gsdDocument.IsochronModeRequired,
                    PrmDataPrmCmd = gsdDocument.PrmCmdSupp,
                    PrmDataUsrPrmData = gsdDocument.UsrPrmData,
                    AddTabData = new byte[] { },

                    SlaveUserData = gsdDocument.SlaveUserData,
                    ExtPrmData = extUsrPrmData,
                    MaxModules = (ushort)gsdDocument.MaxModule,
                    MaxInputLen = (ushort)gsdDocument.MaxInputLen,
                    MaxOutputLen = (ushort)gsdDocument.MaxOutputLen,
                    MaxDataLen = gsdDocument.MaxDataLen,
                    CfgData = null,
                    CurrentInputLen = 0,
                    CurrentOutputLen = 0
                }
            };

            return networkData;
        }


        private void SetBusMasterCfgData(ProfibusNetworkData profibusNetworkData)
        {
            // Uses whatever modules are active in the manager at the moment of the call.
            var modules = _ProcessDataManager.SlotActiveModules;

            // Joins each module's configuration octets in the collection's enumeration order into
            // one flat array. With no active modules the result is an empty array.
            profibusNetworkData.CfgData = modules.SelectMany(s => s.Value.ConfigOctets).ToArray();
            profibusNetworkData.CurrentInputLen = _ProcessDataManager.CurrentInputLen;
            profibusNetworkData.CurrentOutputLen = _ProcessDataManager.CurrentOutputLen;
        }

        private byte[] CalculateExtUsrPrmData(List<Gsd.Parser.IExtUserParamData> prmDataInfos)
        {
            // Only constant fragments count. If two fragments share an offset, the later one
            // replaces the earlier.
            Dictionary<int, byte[]> fixedPrmFragments = new Dictionary<int, byte[]>();
            foreach (var element in prmDataInfos.OfType<Gsd.Parser.ExtUserParamDataConst>())
            {
                fixedPrmFragments[element.Offset] = element.Data;
            }

            int byteLenth = 0;
            if (fixedPrmFragments.Any())
            {
                // The length is the furthest end of any fragment. For example, offset 2 with 3
                // bytes and offset 0 with 1 byte give 5. With no fragments the result stays 0, so
                // an empty array is returned.
                byteLenth = fixedPrmFragments.Select(entry => entry.Key + entry.Value.Length).Max();
            }

            // Positions no fragment covers stay zero.
            byte[] returnArray = new byte[byteLenth];
            foreach (var entry in fixedPrmFragments)
            {
                int offset = entry.Key;
                for (int index = 0; index < entry.Value.Length; index++)
                {
                    var value = entry.Value[index];
                    // Where fragments overlap, the one enumerated last writes the shared bytes.
                    returnArray[offset + index] = value;
                }
            }

            return returnArray;
        }
    }
}
