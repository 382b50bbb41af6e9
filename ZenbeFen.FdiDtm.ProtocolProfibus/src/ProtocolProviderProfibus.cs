/*
 * Supplies the PROFIBUS-specific side of a device DTM: network and process data, transaction
 * conversion, connect requests, retry decisions, hardware scan and device identity checks. Most of
 * it rests on one GSD document. That document is located through the device database, preferred by
 * UI language, picked by its Ident_Number line, parsed once and cached, then handed to the process
 * data manager and the network data. Identity works in two directions. PopulateDeviceIdentInfos
 * writes the expected manufacturer, ident-number pattern and revision into a type configuration,
 * and GetDeviceTypeCheckResult compares a scan result against those entries, throwing with a
 * detail table when nothing matches. Process-data edits update the manager first and then raise
 * ProcessDataChanged with the affected ids.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Core.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd;
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;
using ZenbeFen.FdiDtm.ProtocolProfibus.PA;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profibus;
using Fdt.Dtm.Profibus;
using Fdt.Profibus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenbeFen.FdiDtm.ProtocolProfibus
{
    /// <summary>
    /// Each lazily built member (GSD document, network data, process data manager, transactions
    /// converter) is cached in a field for the life of the instance, so the active device type read
    /// on first use is the one kept afterwards.
    /// </summary>
    internal class ProtocolProviderProfibus : DtmServiceComponent, ICommunicationProtocolProvider
    {
        /// <summary>
        /// Upper bound on retry indexes: when a time-out occurs, an index of 9 still retries and an
        /// index of 10 finishes.
        /// </summary>
        private const int NumberOfRetries = 10;

        /// <summary>
        /// Null until NetworkData is first read. NewConnectRequest reads this field directly, so
        /// NetworkData must be read before a connect request is built.
        /// </summary>
        private DtmNetworkDataProfibus _DtmNetworkDataProfibus;

        /// <summary>
        /// Built on the first read of ProcessDataManager, with whatever _GsdDocument holds at that
        /// moment.
        /// </summary>
        private ProcessDataManager _ProcessDataManager;

        private TransactionsConverterProfibus _TransactionsConverter;

        /// <summary>
        /// Parsed GSD content for the active device type; once set, CreateGsdData keeps it and does
        /// not parse again.
        /// </summary>
        private GsdDocument _GsdDocument;

        public ProtocolProviderProfibus([Inject] IDtmEnvironment environment)
            : base(environment)
        {
            _DtmNetworkDataProfibus = null;
        }

        public DtmNetworkData NetworkData
        {
            get
            {
                // Order matters here: the GSD is parsed before ProcessDataManager is read in the
                // constructor call below, so a manager created at this point receives the parsed
                // document rather than null.
                if (_DtmNetworkDataProfibus == null)
                {
                    CreateGsdData((Guid)Env.ActiveDeviceType);
                    IDtmRuntimeInformation information = this.DtmComponent.RuntimeInformation;
                    // Bus categories come from the type configuration of the active device type,
                    // the same source GetDeviceTypeCheckResult and GetExpectedDeviceScanInfo use.
                    ITypeConfiguration deviceTypeIdent = information.GetDeviceType(information.ActiveDeviceType);

                    _DtmNetworkDataProfibus = new DtmNetworkDataProfibus(
                        Env.Logger, information.DtmSystemTag, deviceTypeIdent.BusCategories, _GsdDocument, ProcessDataManager);
                }

                return _DtmNetworkDataProfibus;
            }
        }

        public IProcessDataManager ProcessDataManager
        {
            get
            {
                if (_ProcessDataManager == null)
                {
                    _ProcessDataManager = new ProcessDataManager(_GsdDocument);
                }
                return _ProcessDataManager;
            }
        }

        public ITransactionsConverter TransactionsConverter
        {
            // Created on first read and then reused, so the provider holds one converter instance.
            get { return _TransactionsConverter ?? (_TransactionsConverter = new TransactionsConverterProfibus(Env.Logger)); }
        }

        public ConnectRequest NewConnectRequest(Guid dtmSystemTag)
        {
            // Only the first DPV1 device address is used; any further addresses in the network
            // data are ignored.
            DeviceAddress<ProfibusDeviceAddress> address =
                _DtmNetworkDataProfibus.GetAddressInfo(ProfibusDpv1Info.ProtocolId).DeviceAddresses.FirstOrDefault()
                as DeviceAddress<ProfibusDeviceAddress>;

            return new Dpv1ConnectRequest(dtmSystemTag, 0, address.ProtocolSpecificDeviceAddress);
        }

        public DisconnectRequest NewDisconnectRequest(Guid communicationReference)
        {
            return new Dpv1DisconnectRequest(communicationReference, true);
        }

        public void GetPortInfo(ManualDtmOperation<PortInfo> dtmOperation)
        {
            // Completes the operation at once with an empty port list, so no ports are reported
            // for this device.
            dtmOperation.SetResult(new PortInfo(new FdtList<Port>()));
        }

        public void SetOnlineState(bool isOnline)
        {
        }

        public BusCategory ToBusCategory(Guid protocolId)
        {
            return protocolId.ToProfibusBusCategory();
        }

        public void RetryRequired(
            FdtList<TransactionResponse> transactionResponse,
            int currentRetryIndex,
            Action onFinished,
            RetryDelegate onRetry)
        {
            // A null or empty list has nothing to judge, so neither callback runs and the caller
            // gets an ArgumentException instead.
            if (transactionResponse == null || transactionResponse.Count == 0)
            {
                throw new ArgumentException("Expected at least one response", nameof(transactionResponse));
            }

            // The list is judged as a whole, so one call fires onRetry or onFinished once. Only a
            // time-out retries, and only while currentRetryIndex is below NumberOfRetries. Null
            // responses or null error information count as finished.
            if (currentRetryIndex < NumberOfRetries && transactionResponse.Any(response => response?.ErrorInformation?.Error == CommunicationErrors.Timeout))
            {
                onRetry();
            }
            else
            {
                onFinished();
            }
        }

        public void CommunicationExceptionOccurred(Exception ex)
        {
        }

        /// <summary>
        /// Returns an empty string when the device type has no matching document; otherwise it
        /// returns the path of the main GSD chosen among them.
        /// </summary>
        private string GetGsdPath(Guid deviceTypeId)
        {
            string gsdPath = string.Empty;

            IDbEngine dbEngine = this.Env.IoC.GetInstance<IDbEngine>();
            DbDeviceType dbDeviceType = dbEngine.GetDeviceType(deviceTypeId);

            // prefered gsd file
            string gsdFileExtension = GetGsdFileExtension();

            // GetGsdDocuments falls back to plain .gsd documents when none has the language
            // extension, and it returns null if the device type has no document list.
            IEnumerable<DbDocument> docGsd = GetGsdDocuments(dbDeviceType, gsdFileExtension);

            if (docGsd != null && docGsd.Any())
            {
                // Each document path is resolved under DtmDataPath/Catalog/DeploymentLocation. For
                // example, location "Loc1" and document path "file.gse" give
                // DtmDataPath\Catalog\Loc1\file.gse.
                IEnumerable<string> gsdFilesPath =
                    docGsd.Select(gsdDoc => Path.Combine(this.Env.DtmDataPath, "Catalog", dbDeviceType.DeploymentLocation, gsdDoc.DocumentFilePath));

                gsdPath = DetectMainGsdFile(deviceTypeId, gsdFilesPath);
            }
            return gsdPath;
        }

        private IEnumerable<DbDocument> GetGsdDocuments(DbDeviceType dbDeviceType, string extension)
        {
            // Matching is a case-insensitive suffix test on the file path, so "GSE" and "gse" both
            // match; a null Documents list yields null rather than an empty sequence.
            IEnumerable<DbDocument> dbDocuments = dbDeviceType.Documents?
                .Where(d => d.DocumentFilePath.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase));

            if (dbDocuments == null || !dbDocuments.Any())
            {
                // Fallback used when no document carries the language-specific extension; if that
                // extension already was "gsd", this repeats the same search.
                dbDocuments = dbDeviceType.Documents?
                    .Where(d => d.DocumentFilePath.EndsWith("gsd", StringComparison.InvariantCultureIgnoreCase));
            }

            return dbDocuments;
        }

        /// <summary>
        /// Picks the first readable file whose Ident_Number line carries the device type number
        /// from the EddGuid, and uses the first path when none matches. Callers pass a non-empty
        /// sequence, since First would throw on an empty one.
        /// </summary>
        private string DetectMainGsdFile(Guid deviceTypeId, IEnumerable<string> gsdFilePaths)
        {
            string mainGsd = string.Empty;

            int deviceType = new EddGuid(deviceTypeId).DeviceType;
            string pattern = "^\\s*Ident_Number\\s*=\\s*0x0*";
            // The number is written in both upper- and lowercase hex. Device type 0xA1 (161) gives
            // "^\s*Ident_Number\s*=\s*0x0*(A1|a1)($|\s)", which matches "Ident_Number = 0x00A1"
            // but not "0xA10", because a space or the line end must follow the number.
            pattern += $"({deviceType:X}|{deviceType:x})";
            pattern += @"($|\s)";
            // Built once outside the loop and reused for every line of every file.
            Regex matchRegex = new Regex(pattern);

            foreach (string gsdFile in gsdFilePaths)
            {
                try
                {
                    // Each file is read whole. A file that cannot be read is swallowed by the
                    // empty catch, and the search moves on to the next path.
                    if (File.ReadAllLines(gsdFile).Any(line => matchRegex.IsMatch(line)))
                    {
                        mainGsd = gsdFile;
                        break;
                    }
                }
                catch
                {
                }
            }

            if (string.IsNullOrEmpty(mainGsd))
            {
                mainGsd = gsdFilePaths.First();
            }

            return mainGsd;
        }

        /// <summary>
        /// The GSD is located and parsed only on the first call that finds _GsdDocument null; later
        /// calls keep the cached document even when a different deviceTypeId is passed.
        /// </summary>
        private void CreateGsdData(Guid deviceTypeId)
        {
            if (_GsdDocument != null)
            {
                return; // FS565529: Gsd File is already parsed, skip reading it again.
            }

            string gsdPath = GetGsdPath(deviceTypeId);

            _GsdDocument = Parser.Parse(gsdPath);
        }

        /// <summary>
        /// Exact, case-sensitive name of the protocol-specific property that
        /// GetDeviceTypeCheckResult reads as a device revision.
        /// </summary>
        private const string DeviceRevisionAttributeName = "Device Revision";

        /// <summary>
        /// Single shared category: CreateBusCategories returns it, and PopulateDeviceIdentInfos
        /// files every ident info under it, whether the device uses DP or PA.
        /// </summary>
        private static readonly BusCategory BusCategoryProfibusDpv1 = new BusCategory(
                ProfibusDpv1Info.ProtocolId,
                "Profibus DP/V1",
                BusCategory.CategoryType.FieldBus);

        /// <summary>
        /// Only the part of DtmLanguage before the first '-' counts, so "de-CH" and "de" both give
        /// "gsg"; any language not listed, such as "ja", falls back to "gsd".
        /// </summary>
        private string GetGsdFileExtension()
        {
            string language = Env.DtmLanguage.Split('-')[0].Trim();

            if (language.EqualIgnoreCase("en"))
            {
                return "gse";
            }
            else if (language.EqualIgnoreCase("de"))
            {
                return "gsg";
            }
            else if (language.EqualIgnoreCase("fr"))
            {
                return "gsf";
            }
            else if (language.EqualIgnoreCase("it"))
            {
                return "gsi";
            }
            else if (language.EqualIgnoreCase("es"))
            {
                return "gss";
            }
            else if (language.EqualIgnoreCase("pt"))
            {
                return "gsp";
            }

            return "gsd";
        }

        /// <summary>
        /// Inclusive range of profile ident numbers; a device type code inside it, for example
        /// 0x9740, is treated as ProfileSpecificDevice by GetDeviceSupportLevel.
        /// </summary>
        private const ushort ProfileSupportIdentNumberMin = 0x9700; // 38656

        private const ushort ProfileSupportIdentNumberMax = 0x977F; // 38783

        /// <summary>
        /// Together with ProfibusSamplePackageDeviceTypeId, this manufacturer/device pair selects
        /// DeviceSupportLevel.Device and thus fully generic identity values.
        /// </summary>
        private const ushort ProfibusSamplePackageManufacturerId = 0x0309;

        private const ushort ProfibusSamplePackageDeviceTypeId = 0x0001;

        /// <summary>
        /// For PA devices, the manufacturer id is read from the device and dtmOperation completes
        /// asynchronously. For any other profile, the expected values are returned at once without
        /// bus traffic.
        /// </summary>
        public void HardwareScan(ManualDtmOperation<DeviceScanInfo> dtmOperation, DtmOperationCancellationToken cancellationToken,
            Guid protocolId, IProgressConnector progressConnector)
        {
            if (GetCommunicationProfile() == CommunicationProfile.profibus_pa)
            {
                var paDevice = new PaDevice(Env, IoC.GetInstance<ICommunicationProvider>());

                // Both reads are queued in this order. Only the manufacturer id result feeds the
                // scan info; the directory object read gets no continuation here.
                DtmOperation readDirectoryObjectOperation = paDevice.EnqueueReadDirectoryObject();
                DtmOperation<ushort> readManufacturerIdOperation = paDevice.EnqueueReadManufacturerId();

                // On cancellation, each of the two queued reads has its name and Cancel passed to
                // IgnoreAndLogCancelException, the directory read first.
                cancellationToken.SetCancelNotificationAction((() =>
                {
                    IgnoreAndLogCancelException(readDirectoryObjectOperation.Name, readDirectoryObjectOperation.Cancel);
                    IgnoreAndLogCancelException(readManufacturerIdOperation.Name, readManufacturerIdOperation.Cancel);
                }));

                readManufacturerIdOperation.ContinueWith((operation, context) =>
                {
                    // Any failure while fetching the result or building the scan info is forwarded
                    // to dtmOperation, so the caller sees the exception instead of waiting for a
                    // result.
                    try
                    {
                        ushort receivedManufacturerId = operation.GetResult<ushort>();

                        // The scan info is the expected one with only the manufacturer id replaced
                        // by the value read, so a PA scan can differ from expectations only in
                        // that field.
                        DeviceScanInfo scanInfo = GetDeviceScanInfo(receivedManufacturerId);

                        dtmOperation.SetResult(scanInfo);
                    }
                    catch (Exception ex)
                    {
                        dtmOperation.SetException(ex);
                    }
                });
            }
            else
            {
                // Usually nothing to do since ident_number is 'nearly' enough to guarantee exchangeability
                dtmOperation.SetResult(new DeviceScanInfo<ProfibusDeviceScanInfo>(GetExpectedDeviceScanInfo()));
            }
        }

        /// <summary>
        /// Returns Match or throws; NoMatch is never returned. The scan matches when any ident info
        /// of any active bus category accepts its manufacturer id. Once matched, the result stays
        /// Match for the rest of that category's ident infos, and later categories are skipped.
        /// </summary>
        public DeviceTypeCheckResult GetDeviceTypeCheckResult(DeviceScanInfo deviceScanInfo)
        {
            DeviceTypeCheckResult overallResult = DeviceTypeCheckResult.NoMatch;

            IDtmRuntimeInformation information = this.DtmComponent.RuntimeInformation;
            ITypeConfiguration deviceType = information.GetDeviceType(information.ActiveDeviceType);

            List<string> deviceRevisions = new List<string>();

            foreach (BusCategory busCategory in NetworkData.GetActiveProtocols())
            {
                foreach (DeviceIdentInfo identInfo in deviceType.GetDeviceIdentInfos(busCategory))
                {
                    // Manufacturer ID has to be always checked
                    if (identInfo.ManufacturerId.Match(deviceScanInfo.ManufacturerId, out MatchErrorType? matchError))
                    {
                        overallResult = DeviceTypeCheckResult.Match;
                    }
                    else
                    {
                        // A mismatch is only logged, with the reason Match reported in matchError,
                        // and the loop goes on with the next ident info.
                        Logger.LogWarning(this, "Error in matching ManufacturerId. Expected no MatchErrorType but observed {0}.", matchError.ToString());
                    }

                    // PROFIBUS DP/V1 device are guaranteed to be exchangeable, if the following two attributes match:
                    // * Manufacturer ID
                    // * Ident Number
                    // Anyway we check the device revision too
                    DeviceIdentValue<string> deviceRevision =
                        (identInfo as DeviceIdentInfo<ProfibusDeviceIdentInfo>)
                            .ProtocolSpecificProperties.FirstOrDefault(value =>
                                value.ProtocolSpecificName.Equals(DeviceRevisionAttributeName));
                    // Revisions of every ident info visited, matched or not, are collected so the
                    // failure details can list them.
                    if (deviceRevision != null)
                    {
                        deviceRevisions.Add(deviceRevision.Value);
                    }
                }

                if (overallResult == DeviceTypeCheckResult.Match)
                {
                    break; // Stop iteration as valid result is found
                }
            }

            // Reached only when no ident info matched; the details carry the scanned manufacturer
            // id and the collected revisions.
            if (overallResult != DeviceTypeCheckResult.Match)
            {
                throw new DtmDeviceTypeNotSupportedException(
                    GetIdentCheckDetails(deviceScanInfo as DeviceScanInfo<ProfibusDeviceScanInfo>, deviceRevisions),
                    Alize
                );
            }

            return overallResult;
        }

        private DeviceScanInfo GetDeviceScanInfo(ushort manufacturerId)
        {
            ProfibusDeviceScanInfo deviceInfo = GetExpectedDeviceScanInfo();
            deviceInfo.ManufacturerId = manufacturerId;

            return new DeviceScanInfo<ProfibusDeviceScanInfo>(deviceInfo);
        }

        /// <summary>
        /// Builds the scan info the active device type implies. Manufacturer and device type come
        /// from the EddGuid of the type's identity, and the protocol id comes from the first active
        /// bus category. Address, physical layer, revisions and the protocol-specific part are left
        /// null.
        /// </summary>
        private ProfibusDeviceScanInfo GetExpectedDeviceScanInfo()
        {
            IDtmRuntimeInformation information = this.DtmComponent.RuntimeInformation;
            ITypeConfiguration deviceType = information.GetDeviceType(information.ActiveDeviceType);

            BusCategory busCategory = this.NetworkData.GetActiveProtocols().FirstOrDefault();

            EddGuid eddGuid = new EddGuid(deviceType.Identity.Id);

            ProfibusDeviceAddress deviceAddress = null;
            Guid protocolId = busCategory.ProtocolId;
            PhysicalLayer physicalLayer = null;
            ushort manufacturerId = (ushort)eddGuid.Manufacturer;
            ushort deviceTypeId = (ushort)eddGuid.DeviceType;
            string deviceRevision = null;
            string softwareRevision = null;
            string hardwareRevision = null;
            string manufacturerSpecificExtension = null;
            ProfibusBaseScanInfo protocolSpecificScanInfo = null;

            var deviceInfo = new ProfibusDeviceScanInfo(
                deviceAddress, protocolId, physicalLayer,
                manufacturerId, deviceTypeId, deviceRevision, softwareRevision, hardwareRevision,
                manufacturerSpecificExtension, protocolSpecificScanInfo);

            return deviceInfo;
        }

        /// <summary>
        /// Produces three rows. The manufacturer id row pairs the active device type's value with
        /// the scanned one. The device type id row shows the localized "N/A" as observed. The
        /// hardware revision row is built from the collected device revisions.
        /// </summary>
        private IEnumerable<IdentCheckDetail> GetIdentCheckDetails(DeviceScanInfo<ProfibusDeviceScanInfo> scanResult, List<string> deviceRevisions)
        {
            string seperator = "{0} or {1}".Loc(Alize);
            string notApplicable = "N/A".Loc(Alize);

            // IdentCheckDetail 1 for manufacturer id
            string attributeName1 = "Manufacturer ID".Loc(Alize);
            // X4 pads to four uppercase hex digits, so manufacturer id 777 is shown as 0x0309.
            string observedValue1String = $"0x{scanResult.ProtocolSpecificScanInfo.ManufacturerId:X4}";
            ushort expectedValue1 = (ushort)Env.ActiveDeviceType.Manufacturer;
            string expectedValue1String = $"0x{expectedValue1:X4}";

            // IdentCheckDetail 2 for device type id
            string attributeName2 = "Device Type ID".Loc(Alize);
            string observedValue2String = notApplicable;
            ushort expectedValue2 = (ushort)Env.ActiveDeviceType.DeviceType;
            string expectedValue2String = $"0x{expectedValue2:X4}";

            // IdentCheckDetail 3 for hardware revision
            string attributeName3 = "Hardware Revision".Loc(Alize);
            string observedValue3String = string.Empty;
            string expectedValue3String = notApplicable; // no value can be observed

            // Revisions are joined pairwise through the localized separator. With the format "{0}
            // or {1}", the list 1, 2, 3 becomes "1 or 2" and then "1 or 2 or 3". A null first
            // entry starts as an empty string.
            if (deviceRevisions != null && deviceRevisions.Any())
            {
                bool first = true;
                foreach (string deviceRevision in deviceRevisions)
                {
                    if (first)
                    {
                        observedValue3String = deviceRevision ?? "";
                        first = false;
                    }
                    else
                    {
                        observedValue3String = string.Format(seperator, observedValue3String, deviceRevision);
                    }
                }
            }
            else
            {
                observedValue3String = notApplicable; // no value can be expected
            }

            var identCheckDetail1 = new IdentCheckDetail(attributeName1, expectedValue1String, observedValue1String, false);
            var identCheckDetail2 = new IdentCheckDetail(attributeName2, expectedValue2String, observedValue2String);
            // Unlike the two rows above, this one gets the joined revisions as its second
            // argument, the position the others use for the expected value, and "N/A" as its
            // third.
            var identCheckDetail3 = new IdentCheckDetail(attributeName3, observedValue3String, expectedValue3String);

            var identCheckDetails = new List<IdentCheckDetail>() { identCheckDetail1, identCheckDetail2, identCheckDetail3 };

            return identCheckDetails;
        }

        /// <summary>
        /// Falls back to profibus_dp when no device type is active or the device type lists no
        /// communication interface; otherwise only the first interface's name decides.
        /// </summary>
        private CommunicationProfile GetCommunicationProfile()
        {
            var communicationProfile = CommunicationProfile.profibus_dp;

            if (Env.ActiveDeviceType != EddGuid.Empty)
            {
                var communicationInterface =
                    IoC.GetInstance<IDbEngine>().GetDeviceType((Guid)Env.ActiveDeviceType).CommunicationInterfaces.FirstOrDefault();

                if (communicationInterface != null)
                {
                    communicationProfile = communicationInterface.Name.ToCommunicationProfile();
                }
            }

            return communicationProfile;
        }

        public event ProcessDataChangedEventHandler ProcessDataChanged;

        /// <summary>
        /// The protocol id is not used; the manager's single ProcessDataInfo is returned for any
        /// protocol.
        /// </summary>
        public ProcessDataInfo GetProcessDataInfo(Guid protocolId)
        {
            return ProcessDataManager.ProcessDataInfo;
        }

        /// <summary>
        /// The manager is updated first, and then subscribers are told about the one id that
        /// changed.
        /// </summary>
        public void SetIoSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            ProcessDataManager.SetIOSignalInfo(protocolId, id, frameApplicationTag, isLocked);

            InvokeProcessDataChanged(new FdtList<IdReference>(new IdReference(id)));
        }

        /// <summary>
        /// Each slot becomes one parameter whose id is the slot number as text; this is the id
        /// SetBusMasterParameters parses back.
        /// </summary>
        public List<UiParameterData> GetBusMasterParameters()
        {
            return ((ProcessDataManager)ProcessDataManager).SlotData.Select(sd => 
            {
                List<UiParameterData> allowedModules = sd.AllowedModules.Select(sdm => new UiParameterData(sdm.ID.ToString(), sdm.Name)).ToList();

                // The selected module id is kept only if it appears among the allowed modules;
                // otherwise the parameter gets an empty selection.
                var selectedModuleId = allowedModules.FirstOrDefault(m => m.Id == sd.SelectedModule.ID.ToString())?.Id ?? string.Empty;

                return new UiParameterData(sd.Slot.Number.ToString(), sd.Slot.Name, selectedModuleId, allowedModules, sd.IsLocked);
            }).ToList();
        }

        /// <summary>
        /// Applies the edited parameters, then raises ProcessDataChanged for the process data items
        /// of exactly the slots those parameters name.
        /// </summary>
        public void SetBusMasterParameters(List<UiParameterData> uiParameters)
        {
            // update properties
            var processDataManager = (ProcessDataManager)ProcessDataManager;
            processDataManager.UpdateProcessData(uiParameters);

            // calculate idReferences
            var ids = uiParameters.Select(p => int.Parse(p.Id)); // the slot ids were used as uiParameter ids so we extract it here again
            // The ids are parsed here, when ToList runs the query. A parameter id that is not a
            // whole number makes int.Parse throw a FormatException, and ids matching no slot
            // number select nothing.
            List<SlotData> affectedSlotDatas = processDataManager.SlotData.Where(sd => ids.Contains(sd.Slot.Number)).ToList();

            // Called only after UpdateProcessData has been applied to the same manager.
            IEnumerable<ProcessDataItem> processDataItems = processDataManager.CreateDeviceProcessDataItems(affectedSlotDatas);

            FdtList<IdReference> idReferences = new FdtList<IdReference>();
            idReferences.AddRange(processDataItems.Select(item => new IdReference(item.Id)));

            // send process data changed events
            InvokeProcessDataChanged(idReferences);
        }

        /// <summary>
        /// Does nothing when no handler is attached. The event carries the DTM system tag and the
        /// DPV1 protocol id, whichever profile the device uses.
        /// </summary>
        public void InvokeProcessDataChanged(FdtList<IdReference> idReferences)
        {
            ProcessDataChanged?.Invoke(Env.DtmSystemTag, ProfibusDpv1Info.ProtocolId, idReferences);
        }

        /// <summary>
        /// Only validates the input: every interface must be DP or PA, or an
        /// ArgumentOutOfRangeException is thrown. The result holds the one DPV1 category either
        /// way, and an empty input also yields it.
        /// </summary>
        public ProtocolSupport.BusCategoryList CreateBusCategories(IEnumerable<DbCommunicationInterface> communicationInterfaces)
        {
            foreach (DbCommunicationInterface commInterface in communicationInterfaces)
            {
                CommunicationProfile communicationProfile = commInterface.Name.ToCommunicationProfile();

                switch (communicationProfile)
                {
                    case CommunicationProfile.profibus_dp:
                    case CommunicationProfile.profibus_pa:
                        // this is what we support
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"CommunicationProfile '{commInterface.Name}' not supported.");
                }
            }

            var busCategoryList = new BusCategoryList()
            {
                Protocol = CommunicationProtocol.Profibus
            };
            busCategoryList.Add(BusCategoryProfibusDpv1);
            return busCategoryList;
        }

        /// <summary>
        /// Reduces each revision string to its major number through System.Version, so "3.01" gives
        /// 3. A string without a dot, such as "3", or non-numeric text makes the Version
        /// constructor throw.
        /// </summary>
        public IEnumerable<int> GetDeviceRevisions(IDbDeviceType dbDeviceType)
        {
            return dbDeviceType.DeviceRevisions.Select(r => (new Version(r.DeviceRevision)).Major);
        }

        public string GetDeviceIdentNumber(IDbDeviceType dbDeviceType)
        {
            return null; // done within PopulateDeviceIdentInfos
        }

        /// <summary>
        /// Adds one DPV1 ident info per major revision, so revisions 2.0 and 2.1 add two entries
        /// for revision 2.
        /// </summary>
        public void PopulateDeviceIdentInfos(DeviceTypeConfiguration typeConfiguration, IDbDeviceType dbDeviceType)
        {
            IEnumerable<int> deviceRevisions = GetDeviceRevisions(dbDeviceType);


            foreach (int deviceRevision in deviceRevisions)
            {
                Guid protocolId = ProfibusDpv1Info.ProtocolId;
                BusCategory busCategory = BusCategoryProfibusDpv1;

                ProtocolDeviceIdentInfo protocolDeviceIdentInfo;
                // The support level depends only on the device type, so every iteration gets the
                // same level.
                DeviceSupportLevel deviceSupportLevel = GetDeviceSupportLevel(dbDeviceType);
                switch (deviceSupportLevel)
                {
                    case DeviceSupportLevel.Device:
                        protocolDeviceIdentInfo = GetGenericDeviceIdentInfo(protocolId);
                        break;
                    case DeviceSupportLevel.ProfileSpecificDevice:
                    case DeviceSupportLevel.DeviceFamily:
                    case DeviceSupportLevel.Manufacturer:
                        // Only the first communication interface decides between DP and PA; First
                        // throws if the list is empty.
                        DbCommunicationInterface commInterface = dbDeviceType.CommunicationInterfaces.First();
                        CommunicationProfile communicationProfile = commInterface.Name.ToCommunicationProfile();
                        protocolDeviceIdentInfo =
                            NewDeviceIdentInfo(
                                protocolId,
                                dbDeviceType.ManufacturerCode,
                                dbDeviceType.DeviceTypeCode,
                                deviceRevision,
                                communicationProfile);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Device Support Level {deviceSupportLevel.ToString()} is not supported.");
                }

                // Manufacturer Code and Device Type Code have to be always checked
                // *Default:* For these two values a generic regular expression is expected
                typeConfiguration.AddDeviceIdentInfo(busCategory,
                    new DeviceIdentInfo<ProfibusDeviceIdentInfo>(
                        deviceSupportLevel,
                        (ProfibusDeviceIdentInfo)protocolDeviceIdentInfo
                    ));
            }
        }

        /// <summary>
        /// The sample package pair is tested first, then the profile range. Code 0x9700 or 0x977F
        /// gives ProfileSpecificDevice, but 0x9780 gives DeviceFamily.
        /// </summary>
        private static DeviceSupportLevel GetDeviceSupportLevel(IDbDeviceType dbDeviceType)
        {
            if ((dbDeviceType.ManufacturerCode == ProfibusSamplePackageManufacturerId) &&
                (dbDeviceType.DeviceTypeCode == ProfibusSamplePackageDeviceTypeId))
            {
                return DeviceSupportLevel.Device;
            }

            if ((dbDeviceType.DeviceTypeCode >= ProfileSupportIdentNumberMin) &&
                (dbDeviceType.DeviceTypeCode <= ProfileSupportIdentNumberMax))
            {
                return DeviceSupportLevel.ProfileSpecificDevice;
            }

            return DeviceSupportLevel.DeviceFamily;
        }

        /// <summary>
        /// DP gets a default ProfibusIdentInfoDp. PA pins the device revision, cast to ushort, in
        /// the seventh PA value and accepts any value in the others. In both cases, manufacturer
        /// and device type go through CreateProfibusDeviceIdentInfo.
        /// </summary>
        private ProtocolDeviceIdentInfo NewDeviceIdentInfo(
            Guid protocolId,
            int manufacturerId,
            int deviceTypeId,
            int deviceRevision,
            CommunicationProfile communicationProfile)
        {
            ProfibusDeviceIdentInfo profibusDeviceIdentInfo;

            switch (communicationProfile)
            {
                case CommunicationProfile.profibus_dp:
                    var deviceIdentInfoDp = new ProfibusIdentInfoDp();
                    profibusDeviceIdentInfo = CreateProfibusDeviceIdentInfo(protocolId, manufacturerId, deviceTypeId, deviceIdentInfoDp);
                    break;
                case CommunicationProfile.profibus_pa:
                    var deviceIdentInfoPa = new ProfibusIdentInfoPa(
                        DeviceIdentValueAny.String,
                        DeviceIdentValueAny.String,
                        DeviceIdentValueAny.String,
                        DeviceIdentValueAny.UShort,
                        DeviceIdentValueAny.UShort,
                        DeviceIdentValueAny.UShort,
                        new DeviceIdentValue<ushort>((ushort)deviceRevision),
                        DeviceIdentValueAny.UShort);
                    profibusDeviceIdentInfo = CreateProfibusDeviceIdentInfo(protocolId, manufacturerId, deviceTypeId, deviceIdentInfoPa);
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Expected {CommunicationProfile.profibus_pa} or {CommunicationProfile.profibus_dp}." +
                        $" Was {communicationProfile}.");
            }

            return profibusDeviceIdentInfo;
        }

        /// <summary>
        /// The manufacturer id must match exactly, while the device type id is matched as text
        /// through GetRegularExpression. Convert.ToUInt16 throws an OverflowException for a
        /// manufacturer id outside 0 to 65535.
        /// </summary>
        private ProfibusDeviceIdentInfo CreateProfibusDeviceIdentInfo(Guid? protocolId, int manufacturerId, int deviceTypeId,
            ProfibusBaseIdentInfo profibusIdentInfo)
        {
            RegularExpression regularExpressionMn = GetRegularExpression(deviceTypeId);

            var manufacturerIdent = new DeviceIdentValue<ushort?>(Convert.ToUInt16(manufacturerId));
            var deviceIdentNumber = new DeviceIdentValue<ushort?>(new FdtList<RegularExpression>(regularExpressionMn));
            return new ProfibusDeviceIdentInfo(
                manufacturerIdent,
                deviceIdentNumber,
                DeviceIdentValueAny.String,
                DeviceIdentValueAny.String,
                DeviceIdentValueAny.String,
                profibusIdentInfo)
            {
                BusProtocol = new DeviceIdentValue<Guid?>(protocolId)
            };
        }

        /// <summary>
        /// Used for the sample package: manufacturer, device type code and the revision and
        /// extension strings accept any value, so only the bus protocol constrains the match.
        /// </summary>
        private ProtocolDeviceIdentInfo GetGenericDeviceIdentInfo(Guid protocolId)
        {
            return new ProfibusDeviceIdentInfo()
            {
                ManufacturerId = DeviceIdentValueAny.UInt16,
                DeviceTypeCode = DeviceIdentValueAny.UInt16,
                SoftwareRevision = DeviceIdentValueAny.String,
                HardwareRevision = DeviceIdentValueAny.String,
                ManufacturerSpecificExtension = DeviceIdentValueAny.String,
                BusProtocol = new DeviceIdentValue<Guid?>(protocolId)
            };
        }

        /// <summary>
        /// Builds a pattern that matches the number as hex text, with an optional 0x, any leading
        /// zeros and either letter case. For 0x1A2F it gives "^(0x){0,1}0*1[a|A]2[f|F]$", which
        /// accepts "1a2f", "0x01A2F" and "001A2f".
        /// </summary>
        private static RegularExpression GetRegularExpression(int value)
        {
            string textValue = value.ToString("X"); // converts into hex
            char endChar = '$';
            string startRegexTemplate = @"^(0x){0,1}0*";
            char[] possibleHexChars = new[] { 'A', 'B', 'C', 'D', 'E', 'F' };

            var regexStringBuilder = new StringBuilder();
            regexStringBuilder.Append(startRegexTemplate);

            for (int i = 0; i < textValue.Length; i++)
            {
                if (char.IsDigit(textValue[i]))
                {
                    regexStringBuilder.Append(textValue[i]);
                }
                else
                {
                    // ToString("X") yields only digits and uppercase A to F, so a non-digit is
                    // always found in possibleHexChars.
                    var matchingHexChar = Array.Find<char>(possibleHexChars, (hexChar => hexChar.Equals(textValue[i])));
                    regexStringBuilder.Append('[');
                    regexStringBuilder.Append(char.ToLowerInvariant(matchingHexChar));
                    regexStringBuilder.Append('|');
                    regexStringBuilder.Append(char.ToUpperInvariant(matchingHexChar));
                    regexStringBuilder.Append(']');
                }
            }

            regexStringBuilder.Append(endChar);
            return new RegularExpression(regexStringBuilder.ToString());
        }

        /// <summary>
        /// Returns the full GSD text after a "GSD Document:" line. It returns an empty string when
        /// no GSD is found, the file cannot be read, or the file is empty.
        /// </summary>
        public string GetDeviceTypeInfo(Guid deviceType)
        {
            string gsdPath = GetGsdPath(deviceType);

            string gsdFile;
            try
            {
                using (StreamReader reader = new StreamReader(gsdPath))
                {
                    gsdFile = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                gsdFile = string.Empty;
            }

            if (!string.IsNullOrEmpty(gsdFile))
            {
                return "GSD Document:" + Environment.NewLine + gsdFile;
            }

            return gsdFile;
        }
    }
}
