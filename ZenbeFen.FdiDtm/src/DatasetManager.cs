/*
 * Keeps host-side DTM state, per-UIP user settings and device parameters in keyed subsets of the
 * core dataset, each serialized with DataContractSerializer. Initialize sets up that state
 * according to how the dataset was opened, then subscribes to network-data and process-data events
 * so later changes are written back; Release removes those subscriptions. All host values live in
 * one PersistentHostData object, and every host Write mutates it and re-saves it whole under one
 * key. Loads and saves run through base.Start on a shared sync group, and saves go through a
 * DatasetTransaction opened via the lock controller. A key with no stored subset falls back to
 * migrating an older key whose XML is rewritten, saved under the new key and then removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence.Extensions;
using static ZenbeFen.FdiDtm.DatasetManagement.Persistence.PersistenceMigration;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdi.Frame;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Frame.Storage;
using FdtBusCategory = Fdt.BusCategory;
using FdtBusGuids = Fdt.BusGuids;

namespace ZenbeFen.FdiDtm
{
    internal sealed partial class DatasetManager : DtmServiceComponent
    {
        /// <summary>
        /// Taken from DtmComponent.Dataset in the constructor rather than injected, so it is
        /// available only after the base constructor has run.
        /// </summary>
        private readonly IDataset _Dataset;
        private readonly IDtmInstanceData _InstanceData;
        private readonly IDtmDeviceData _DeviceData;
        /// <summary>
        /// The Lazy wrappers defer resolving these services until the matching property is first
        /// read.
        /// </summary>
        private readonly Lazy<DeviceModelManager> _DeviceModelManager;
        private readonly Lazy<DatasetLockController> _DatasetLockController;
        private readonly Lazy<ICommunicationProtocolProviderFactory> _CommunicationProtocolProviderFactory;

        /// <summary>
        /// Single in-memory copy of all host persistence; it stays null until Initialize assigns
        /// it, so the host Read/Write methods depend on Initialize having run first.
        /// </summary>
        private PersistentHostData _HostData;
        
        public DatasetManager(
            [Inject]IDtmEnvironment environment,
            [Inject]IDtmInstanceData instanceData,
            [Inject]IDtmDeviceData deviceData,
            [Inject]Lazy<DeviceModelManager> deviceModelManager,
            [Inject]Lazy<DatasetLockController> datasetLockController,
            [Inject]Lazy<ICommunicationProtocolProviderFactory> communicationProtocolProviderFactory)
            : base(environment)
        {
            this._InstanceData = instanceData;
            this._DeviceData = deviceData;
            this._Dataset = this.DtmComponent.Dataset;
            this._DeviceModelManager = deviceModelManager;
            this._DatasetLockController = datasetLockController;
            this._CommunicationProtocolProviderFactory = communicationProtocolProviderFactory;
            // Unhooked again in Release.
            this._Dataset.TransactionClosed += OnDatasetTransactionClosed;
        }

        public IDtmDeviceData DeviceData => this._DeviceData;

        public IDtmInstanceData InstanceData => this._InstanceData;

        internal IDataset Dataset => this._Dataset;
        
        internal DeviceModelManager DeviceModelManager => this._DeviceModelManager.Value;

        internal ICommunicationProtocolProviderFactory CommunicationProtocolProviderFactory => this._CommunicationProtocolProviderFactory.Value;

        /// <summary>
        /// Resolved anew on every access from the active device type's protocol, so Initialize and
        /// Release each reach the provider current at their call.
        /// </summary>
        private ICommunicationProtocolProvider CommunicationProtocolProvider => this.CommunicationProtocolProviderFactory.GetProvider(base.ActiveDeviceType.Protocol);

        private DtmNetworkData NetworkData => this.CommunicationProtocolProvider.NetworkData;

        private IDeviceModelServices Dms => this.DeviceModelManager.Dms;
        
        internal DatasetLockController DatasetLockController => this._DatasetLockController.Value;

        public void Initialize(DatasetState state)
        {
            switch (state)
            {
                case DatasetState.New:
                    // A new dataset starts with empty host data and is flagged as modified before
                    // anything is written.
                    this._HostData = new PersistentHostData();
                    this.DatasetLockController.DatasetModified = true;

                    // The format id of the active device type is written inside a transaction
                    // scope opened through the lock controller.
                    using (DatasetTransaction.Start(this.DatasetLockController))
                    {
                        this._Dataset.FormatId = base.Env.ActiveDeviceTypeInfo.DatasetFormatId.Value;
                    }

                    break;

                // The saved ModifiedInDTM value is pushed into the instance data only after
                // RestoreHostData has loaded it.
                case DatasetState.Reopened:
                    this.RestorePersistentData();
                    this.RestoreHostData();
                    this._InstanceData.SetModifiedInDtm(this._HostData.ModifiedInDTM);
                    break;

                // Handled the same way as Reopened, apart from logging a warning.
                case DatasetState.Upgraded:
                    base.Logger.LogWarning(this.GetType(), "Upgrade is currently not fully supported in DatasetManager");
                    this.RestorePersistentData();
                    this.RestoreHostData();
                    this._InstanceData.SetModifiedInDtm(this._HostData.ModifiedInDTM);
                    break;

                // A copy restores persistent data but starts from empty host data, so the stored
                // device tag, addresses, active protocols and bus master parameters are not
                // carried over, and ModifiedInDTM is not pushed.
                case DatasetState.Copied:
                    this.RestorePersistentData();
                    this._HostData = new PersistentHostData();
                    break;
            }

            // These handlers are attached only after restore, so the SetActiveProtocols and
            // SetAddressInfo calls made in RestoreHostData are not observed by them and are not
            // written back.
            this.NetworkData.AddressInfoListChanged += this.OnNetworkDataAddressInfoListChanged;
            this.NetworkData.NetworkDataInfoChanged += this.OnNetworkDataInfoChanged;
            this.NetworkData.ActiveProtocolsChanged += this.OnNetworkDataActiveProtocolsChanged;
            this.CommunicationProtocolProvider.ProcessDataChanged += this.OnProcessDataChanged;
        }

        private void OnDatasetTransactionClosed()
        {
            // The transaction-closed notification is handed to the lock controller through an
            // operation on the transaction sync group rather than on the raising thread.
            base.Start("OnDatasetTransactionClosed", ExG.Dataset.DatasetTransactionSync, (_) =>
            {
                this.DatasetLockController.OnDatasetTransactionClosed();
            });
        }

        public override void Release()
        {
            // Mirrors the four subscriptions made at the end of Initialize, plus the one from the
            // constructor.
            this.NetworkData.AddressInfoListChanged -= this.OnNetworkDataAddressInfoListChanged;
            this.NetworkData.NetworkDataInfoChanged -= this.OnNetworkDataInfoChanged;
            this.NetworkData.ActiveProtocolsChanged -= this.OnNetworkDataActiveProtocolsChanged;
            this.CommunicationProtocolProvider.ProcessDataChanged -= this.OnProcessDataChanged;
            this._Dataset.TransactionClosed -= this.OnDatasetTransactionClosed;
            base.Release();
        }

        /// <summary>
        /// Restore the host data from the core dataset
        /// </summary>
        private void RestoreHostData()
        {
            var dataSubsetKey = "iDTM.FDI.Host.Persistence";
            // When no subset exists under the current key, the fallback tries to migrate the older
            // "Persistency" key and otherwise yields a fresh PersistentHostData.
            this._HostData = this.LoadObjectFromDataset<PersistentHostData>(dataSubsetKey, (context) => this.MigratePersistenceV1(context, dataSubsetKey, "iDTM.FDI.Host.Persistency", () => new PersistentHostData()));

            // ReadActiveProtocols falls back to the preferred protocol when none was stored, so a
            // one-item list is applied in that case.
            var activeProtocols = this.ReadActiveProtocols();
            if (activeProtocols != null)
            {
                this.NetworkData.SetActiveProtocols(activeProtocols);
            }

            List<AddressInfo> addressInfoList = this.ReadAddressInfoList();
            // Each stored address entry is applied to the network data separately; a null or empty
            // list is skipped.
            if (addressInfoList != null && 0 < addressInfoList.Count)
            {
                foreach (var addressInfo in addressInfoList)
                {
                    this.NetworkData.SetAddressInfo(addressInfo);
                }
            }
            
            // Stored bus master parameters are fed back into the process data manager.
            List<UiParameterData> busMasterConfiguration = this.ReadBusMasterConfiguration();
            if (busMasterConfiguration != null)
            {
                this.CommunicationProtocolProvider.ProcessDataManager.UpdateProcessData(busMasterConfiguration);
            }
        }

        private void OnNetworkDataAddressInfoListChanged(List<AddressInfo> addressInfoList) => this.WriteAddressInfo(addressInfoList);
        
        private void OnNetworkDataInfoChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems)
        {
            // Only the Label of the changed protocol's network data info is persisted, as the
            // device tag; the list of changed items is not used.
            var networkDataInfo = this.NetworkData.GetNetworkDataInfo(protocolId);
            this.WriteDeviceTag(networkDataInfo.Label);
        }
        
        private void OnNetworkDataActiveProtocolsChanged(FdtList<FdtBusCategory> activeProtocols) => this.WriteActiveProtocols(activeProtocols);
        
        private void OnProcessDataChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos)
        {
            // Any process data change stores the provider's full set of bus master parameters,
            // whichever signals changed.
            var busMasterParameters = this.CommunicationProtocolProvider.GetBusMasterParameters();
            this.WriteBusMasterParameters(busMasterParameters);
        }

        public string ReadDeviceTag() => this._HostData.DeviceTag;

        public void WriteDeviceTag(string deviceTag)
        {
            // Skipping an unchanged tag avoids opening a transaction and marking the dataset
            // modified.
            if (this._HostData.DeviceTag != deviceTag)
            {
                this._HostData.DeviceTag = deviceTag;
                this.SaveObjectToDataset("iDTM.FDI.Host.Persistence", this._HostData);
            }
        }

        public List<AddressInfo> ReadAddressInfoList() => this._HostData.AddressInfoList;

        public void WriteAddressInfo(List<AddressInfo> addressInfoList)
        {
            // Unlike WriteDeviceTag, this always saves, even when the list is unchanged.
            this._HostData.AddressInfoList = addressInfoList;
            this.SaveObjectToDataset("iDTM.FDI.Host.Persistence", this._HostData);
        }
        
        public FdtList<FdtBusCategory> ReadActiveProtocols()
        {
            var activeProtocols = this._HostData.ActiveProtocols;
            if (activeProtocols == null)
            {
                // Example: with nothing stored, the preferred protocol is mapped to its bus
                // category and returned in a one-item list; that list is not written into
                // _HostData.
                var activeProtocol = this.CommunicationProtocolProvider.NetworkData.GetPreferredProtocol();
                activeProtocols = new FdtList<FdtBusCategory>
                {
                    this.CommunicationProtocolProvider.ToBusCategory(activeProtocol)
                };
            }

            return activeProtocols;
        }

        public void WriteActiveProtocols(FdtList<FdtBusCategory> busCategories)
        {
            this._HostData.ActiveProtocols = busCategories;
            this.SaveObjectToDataset("iDTM.FDI.Host.Persistence", this._HostData);
        }

        public void WriteBusMasterParameters(List<UiParameterData> uiParameterData)
        {
            this._HostData.BusMasterParameters = uiParameterData;
            this.SaveObjectToDataset("iDTM.FDI.Host.Persistence", this._HostData);
        }

        public List<UiParameterData> ReadBusMasterConfiguration() => this._HostData.BusMasterParameters;

        public List<UserSetting> ReadUserSettings(Guid uipId)
        {
            // Each UIP has its own key built from its id; a missing subset is migrated from the
            // matching V1 key.
            var dataSubsetKey = KnownSubsetKey.Persistence.Current.UipUserSettings(uipId);
            return this.LoadObjectFromDataset<UserSettingPersistenceCollection>(dataSubsetKey, (context) => this.MigratePersistenceV1(context, dataSubsetKey, KnownSubsetKey.Persistence.V1.UipUserSettings(uipId), () => new UserSettingPersistenceCollection()))
                .Select(x => new UserSetting(x.Name, x.Value))
                .ToList();
        }
    
        public void WriteUserSettings(Guid uipId, List<UserSetting> settings)
        {
            var dataSubsetKey = KnownSubsetKey.Persistence.Current.UipUserSettings(uipId);
            // SaveObjectToDataset returns false only when the transaction could not be started,
            // and then the user is told via a localized message box.
            if (!this.SaveObjectToDataset(dataSubsetKey, settings.Select(x => new ZenbeFen.FdiDtm.DatasetManagement.Persistence.UserSettingPersistence(x.Name, x.Value)).ToDataContract()))
            {
                this.DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                    ILocalizerExtensions.Loc("Failed to store the user settings because the dataset was locked.", this.Alize),
                    ILocalizerExtensions.Loc("Failed to store user settings", this.Alize),
                    MessageBoxButton.OK
                );
            }
        }

        public List<Parameter> ReadDeviceParameter()
        {
            var dataSubsetKey = "iDTM.FDI.DeviceSettings.Persistence";
            // Stored entries are converted back to Parameter objects; a missing subset is migrated
            // from the V1 device settings key.
            return this.LoadObjectFromDataset<DeviceParameterPersistenceCollection>(dataSubsetKey, (context) => this.MigratePersistenceV1(context, dataSubsetKey, "iDTM.FDI.DeviceSettings.Persistency", () => new DeviceParameterPersistenceCollection()))
                .Select(x => x.ToParameter()).ToList();
        }

        public bool WriteDeviceParameter(IEnumerable<Parameter> parameter)
        {
            var dataSubsetKey = "iDTM.FDI.DeviceSettings.Persistence";
            // Returns false when the transaction could not be started, leaving the stored
            // parameters unchanged.
            return this.SaveObjectToDataset(dataSubsetKey, parameter.ToDataContract());
        }

        public void DataSynchronizedWithDtm()
        {
            // The flag is cleared both in the live instance data and in the persisted host data,
            // so a later reopen restores the cleared state.
            this.InstanceData.SetModifiedInDtm(ModificationInDtm.NoModificationInDtm);
            this._HostData.ModifiedInDTM = ModificationInDtm.NoModificationInDtm;
            this.SaveObjectToDataset("iDTM.FDI.Host.Persistence", this._HostData);
        }

        /// <summary>
        /// DTM data and device data is synchronized. (Writing or Reading was successful). 
        /// </summary>
        /// <param name="synchronizeSuccess">true:synchronization successful, false:synchronization failed</param>
        public void DataSynchronizedWithDevice(bool synchronizeSuccess)
        {
            if (synchronizeSuccess)
            {
                this.DeviceData.SetModifiedInDevice(ModificationInDevice.NoModificationInDevice);
            }
            else
            {
                this.DeviceData.SetModifiedInDevice(ModificationInDevice.MayBeModifiedInDevice);
            }
        }
        
        public void CommitTransaction()
        {
            try
            {
                // DatasetModified is reset only when the commit returns normally.
                this._Dataset.CommitTransaction();
                this.DatasetLockController.DatasetModified = false;
            }
            finally
            {
                // Runs even when the commit throws, so the instance data is flagged as modified in
                // the DTM either way.
                this._InstanceData.SetModifiedInDtm(ModificationInDtm.DataModifiedInDtm);
            }
        }
        
        private T LoadObjectFromDataset<T>(string key, Func<DtmOperationContext, T> fallback = null, Func<byte[], byte[]> transformSubsetData = null)
        {
            // Runs the synchronous load as an operation on the instance-data sync group and waits
            // for its result.
            return base.Start(nameof(this.LoadObjectFromDataset), ExG.Dataset.InstanceDataReadWriteSync, 
                (context) => this.LoadObjectFromDatasetSync<T>(context, key, fallback, transformSubsetData)).GetResult();
        }

        private T LoadObjectFromDatasetSync<T>(DtmOperationContext context, string key, Func<DtmOperationContext, T> fallback = null, Func<byte[], byte[]> transformSubsetData = null)
        {
            T serObj;
            // Order: an existing subset is read, optionally transformed, then deserialized;
            // otherwise the fallback produces the value; otherwise default(T), which is null for
            // reference types.
            if (this._Dataset.InstanceData.TryGetValue(key, out var dataSubset))
            {
                var bytes = dataSubset.ReadData();
                if (transformSubsetData != null)
                {
                    bytes = transformSubsetData(bytes);
                }

                var serializer = new DataContractSerializer(typeof(T));
                using (var memoryStream = new MemoryStream(bytes))
                {
                    serObj = (T)serializer.ReadObject(memoryStream);
                }
            }
            else if (fallback != null)
            {
                serObj = fallback(context);
            }
            else
            {
                serObj = default(T);
            }

            return serObj;
        }

        private bool SaveObjectToDataset<T>(string key, T obj, Action beforeCommit = null)
        {
            return base.Start(nameof(this.SaveObjectToDataset), ExG.Dataset.InstanceDataReadWriteSync, 
                (context) => this.SaveObjectToDatasetSync<T>(context, key, obj, beforeCommit)).GetResult();
        }

        private bool SaveObjectToDatasetSync<T>(DtmOperationContext context, string key, T obj, Action beforeCommit = null)
        {
            var success = true;

            // Serialization happens before the transaction is opened, so a serializer exception
            // leaves no transaction started.
            var serializer = new DataContractSerializer(typeof(T));
            byte[] bytes; 
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, obj);
                bytes = memoryStream.ToArray();
            }

            using (var transaction = DatasetTransaction.Start(this.DatasetLockController))
            {
                // A Closed state right after Start means the transaction could not be opened;
                // nothing is written and false is returned.
                if (transaction.State == DatasetTransactionState.Closed)
                {
                    this.Logger.LogWarning(this, $"Could not save an object to the dataset because StartTransaction failed. (key='{key}')");
                    success = false;
                    return success;
                }

                this.DatasetLockController.DatasetModified = true;
                // An existing subset is overwritten in place; otherwise a new subset is added
                // under the key.
                if (this._Dataset.InstanceData.TryGetValue(key, out var dataSubset))
                {
                    dataSubset.WriteData(bytes);
                }
                else
                {
                    this._Dataset.InstanceData.Add(key, bytes, key);
                }

                // Invoked inside the transaction's using block, so its changes fall under the same
                // transaction as the write.
                beforeCommit?.Invoke();
            }

            return success;
        }

        private T MigratePersistenceV1<T>(DtmOperationContext context, string key, string keyV1, Func<T> defaultValue)
        {
            // Uses the Sync load and save directly because it already runs inside the operation
            // context handed in by the caller's load.
            var persV1 = this.LoadObjectFromDatasetSync<T>(context, keyV1, null, (bytes) =>
            {
                // Empty data is passed through unchanged and not rewritten.
                if (bytes.Length != 0)
                {
                    var xml = System.Text.Encoding.UTF8.GetString(bytes);
                    // Every V1 payload gets its XML namespace changed; the checks below add
                    // rewrites specific to the payload type.
                    xml = xml.ChangeXmlNamespace();

                    var xmlNew = xml;
                    // The device settings payload needs three element rewrites; keys with the
                    // user-settings prefix need one array rewrite.
                    if (keyV1.Equals("iDTM.FDI.DeviceSettings.Persistency"))
                    {
                        xmlNew = xmlNew.ChangeXmlElementArrayOfDeviceParameterPersistence();
                        xmlNew = xmlNew.ChangeDataXmlElementOrderOfDeviceParameterPersistence();
                        xmlNew = xmlNew.ChangeDataTypeXmlElementOrderOfDeviceParameterPersistence();                        
                    }
                    else if (keyV1.StartsWith("iDTM.FDI.UserSettings.Persistency."))
                    {
                        xmlNew = xmlNew.ChangeXmlElementArrayOfUserSettingPersistence();
                    }

                    bytes = System.Text.Encoding.UTF8.GetBytes(xmlNew);
                }

                return bytes;
            });

            if (persV1 != null)
            {
                // The migrated value is saved under the new key, and the V1 subset is removed
                // within that same save's transaction.
                this.SaveObjectToDatasetSync(context, key, persV1, () => this._Dataset.InstanceData.Remove(keyV1));
            }
            else
            {
                // The default is returned without being saved, so the next load finds the new key
                // still missing and tries migration again.
                persV1 = defaultValue();
            }

            return persV1;
        }
    }
}
