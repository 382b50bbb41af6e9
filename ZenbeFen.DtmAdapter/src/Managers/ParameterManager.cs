/*
 * Keeps the device dataset of a DTM adapter and moves parameters between it and FDT XML documents.
 * SetDataset or CreateDataset installs a dataset and hooks its store's modification event; the
 * first change after a reset marks it Modified and posts a save request, and
 * ResetModificationCounter returns it to Stored. GetParameters and SetParameters run their work
 * through Start and block on GetResult, each first asking the state machine for the SetParameters
 * transition. SetParameters also locks the dataset and releases that lock through a separately
 * started task. Release, RegisterForDtmMainEvents and the event handlers need a dataset to be
 * installed first.
 */
using System;
using System.Threading;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Core.Extensions;
using ZenbeFen.DtmAdapter.Extensions;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.DtmAdapter.Managers.ParameterManagement;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.DtmAdapter.StateMaschine.Extensions;
using ZenbeFen.FdiDtm;
using ZenbeFen.FdiDtm.Common;
using ExG = ZenbeFen.DtmAdapter.Core.ExG;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using Fdt.Exceptions;

namespace ZenbeFen.DtmAdapter.Managers
{
    sealed class ParameterManager : DtmAdapterServiceComponent
    {
        #region Fields

        /// <summary>
        /// Counts dataset changes since the last reset and is updated only through Interlocked;
        /// OnDatasetModified acts only when it moves from 0 to 1, so a burst of store changes
        /// produces a single save request.
        /// </summary>
        private int _DatasetModificationsCounter;

        /// <summary>
        /// These Lazy dependencies are resolved on the first access to Value, either through the
        /// properties below or directly in the methods.
        /// </summary>
        private readonly Lazy<IDtmAdapterCommunicationProtocolProviderFactory> _ProtocolProviderFactory;

        private readonly Lazy<DatasetLockCounter> _DatasetLockCounter;

        private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;

        private readonly Lazy<LifetimeManager> _LifetimeManager;

        private readonly Lazy<DtmResourceConverter> _DtmResourceConverter;

        private readonly Lazy<DatasetTransactionController> _DatasetTransactionController;

        public const string AllowedParameterPath = "FDT";

        /// <summary>
        /// Compared with the ActiveProtocol of each incoming parameter document;
        /// NetworkData.ActiveProtocols is rewritten only when the two differ, and the field starts
        /// as Guid.Empty.
        /// </summary>
        private Guid _LastActiveProtocolId;
        #endregion


        #region Instance lifetime

        public ParameterManager(
            [Inject] IDtmAdapterEnvironment env
            , [Inject] Lazy<IDtmAdapterCommunicationProtocolProviderFactory> protocolProviderFactory
            , [Inject] Lazy <DtmResourceConverter> dtmResourceConverter
            , [Inject] Lazy<DatasetLockCounter> datasetLockCounter
            , [Inject] Lazy<DatasetTransactionController> datasetTransactionController
            , [Inject] Lazy<IOutgoingCallManager> outgoingCallManager
            , [Inject] Lazy<LifetimeManager> lifetimeManager)
            : base(env)
        {
            _DatasetModificationsCounter = 0;

            IsDatasetCreatedOrLoaded = false;

            _LastActiveProtocolId = Guid.Empty;

            _ProtocolProviderFactory = protocolProviderFactory;
            _DtmResourceConverter = dtmResourceConverter;
            _DatasetLockCounter = datasetLockCounter;
            _DatasetTransactionController = datasetTransactionController;
            _OutgoingCallManager = outgoingCallManager;
            _LifetimeManager = lifetimeManager;
        }

        #endregion
        #region Properties

        public DatasetLockCounter DatasetLockCounter
        {
            get { return _DatasetLockCounter.Value; }
        }

        public IOutgoingCallManager OutgoingCallManager
        {
            get { return _OutgoingCallManager.Value; }
        }

        public LifetimeManager LifetimeManager
        {
            get { return _LifetimeManager.Value; }
        }

        public IDtmAdapterCommunicationProtocolProviderFactory ProtocolProviderFactory
        {
            get { return _ProtocolProviderFactory.Value; }
        }

        /// <summary>
        /// Null until SetDataset or CreateDataset runs; Release, RegisterForDtmMainEvents, the
        /// handlers and the parameter exchange all dereference it.
        /// </summary>
        public DtmDataset Dataset { get; private set; }

        public bool IsDatasetCreatedOrLoaded { get; private set; }

        /// <summary>
        /// When set, the next SetDataset or CreateDataset copies Env.FrameLanguageId into the
        /// dataset and clears the flag; if the frame has no language id yet, the flag stays set.
        /// </summary>
        public bool PendingLanguageId { private get; set; }

        #endregion

        #region Methods

        public override void Release()
        {
            Dataset.DatasetStore.DatasetStoreModified -= OnDatasetModified;
            base.Release();
        }

        public void ReleaseBeforeDtmMain()
        {
            UnregisterForDtmMainEvents();
        }

        public void RegisterForDtmMainEvents()
        {
            // Copies the current ModifiedInDtm state before subscribing, so the dataset state is
            // correct even if no change event ever follows.
            Dataset.DatasetState = DtmMain.InstanceData.ModifiedInDtm.ToDatasetState();
            DtmMain.InstanceData.ModifiedInDtmChanged += InstanceDataOnModifiedInDtmChanged;
        }

        public void UnregisterForDtmMainEvents()
        {
            // DtmMain may not exist yet, so the handler is removed only when Env reports that it
            // was created.
            if (Env.IsDtmMainCreated)
            {
                DtmMain.InstanceData.ModifiedInDtmChanged -= InstanceDataOnModifiedInDtmChanged;
            }
        }

        internal void InstanceDataOnModifiedInDtmChanged(Guid dtmSystemTag, Fdt.Dtm.DataAccess.ModificationInDtm modifiedInDtm)
        {
            // The handler ignores its arguments and re-reads ModifiedInDtm from DtmMain inside a
            // started task; it does not wait for the result.
            Start("InstanceDataModified", ExG.Core.GetParameters, (context) =>
            {
                Dataset.DatasetState = DtmMain.InstanceData.ModifiedInDtm.ToDatasetState();
            });
        }

        public void ResetModificationCounter()
        {
            // With the counter back at 0, the next store modification counts as the first again
            // and sets Modified plus a new save request.
            Interlocked.Exchange(ref _DatasetModificationsCounter, 0);
            Dataset.StorageState = StorageState.Stored;
        }

        #region Dataset

        public void SetDataset(DtmDataset dataset)
        {
            this.Dataset = dataset;
            // A loaded dataset starts as Stored, while CreateDataset starts a new one as Created.
            Dataset.StorageState = StorageState.Stored;
            Dataset.DatasetLockCounter = this.DatasetLockCounter;
            IsDatasetCreatedOrLoaded = true;
            if (this.PendingLanguageId)
            {
                if (Env.FrameLanguageId.HasValue)
                {
                    this.Dataset.LanguageId = Env.FrameLanguageId.Value;
                    this.PendingLanguageId = false;
                }
            }
            Dataset.DatasetStore.SetTransactionController(_DatasetTransactionController);
            // From here on every store modification goes through OnDatasetModified.
            Dataset.DatasetStore.DatasetStoreModified += OnDatasetModified;
        }

        public void CreateDataset(EddGuid deviceTypeId)
        {
            // The new dataset is tied to the device type (EddGuid cast to Guid) and to the shared
            // lock counter.
            this.Dataset = new DtmDataset
            {
                DeviceTypeId = (Guid)deviceTypeId,
                StorageState = StorageState.Created,
                DatasetLockCounter = this.DatasetLockCounter
            };
            IsDatasetCreatedOrLoaded = true;
            if (this.PendingLanguageId)
            {
                if (Env.FrameLanguageId.HasValue)
                {
                    this.Dataset.LanguageId = Env.FrameLanguageId.Value;
                    this.PendingLanguageId = false;
                }
            }
            Dataset.DatasetStore.SetTransactionController(_DatasetTransactionController);
            Dataset.DatasetStore.DatasetStoreModified += OnDatasetModified;
        }

        private void OnDatasetModified(object sender, EventArgs e)
        {

            // Only the 0→1 increment acts: three modifications give counts 1, 2, 3 and only the
            // first marks Modified and sends a save request, until ResetModificationCounter runs.
            if (Interlocked.Increment(ref _DatasetModificationsCounter) == 1)
            {
                Dataset.StorageState = StorageState.Modified;
                SendSaveRequest(true);
            }
        }

        /// <summary>
        /// Posts the save request on a started task without waiting for it; with waitForUpDownload
        /// the task first blocks on Env.UploadDownloadAndSaveRequestSyncEvent until that event is
        /// signalled.
        /// </summary>
        private void SendSaveRequest(bool waitForUpDownload = false)
        {
            Start("SaveRequest", ExG.Core.OutgoingEvents, context =>
            {
                if (waitForUpDownload)
                {
                    Env.UploadDownloadAndSaveRequestSyncEvent.WaitOne();
                }

                OutgoingCallManager.SaveRequest();
            });
        }

        #endregion

        #region Parameter Exchange

        /// <summary>
        /// Returns null when the state machine refuses the transition or when building or
        /// serialising the document throws, in which case the error is logged.
        /// </summary>
        public string GetParameters(string parameterPath)
        {
            string parameterDocumentAsXml = Start<string>("GetParameters",
                                                          ExG.Core.GetParameters, (context) =>
                {
                    if (!DtmStateMachine.TryDoTransition(DtmSignal.SetParameters))
                    {
                        return null;
                    }

                    try
                    {
                        // The document combines the active protocol provider, the dataset, the GUI
                        // label and the device's ModifiedInDevice flag; ToXml then adds network,
                        // resource and process data.
                        var document = new DtmParameterDocument(
                            Env.ActiveProtocolProvider,
                            Dataset,
                            DtmMain.DtmSystemGuiLabel,
                            DtmMain.DeviceData.ModifiedInDevice);

                        return document.ToXml(Env, DtmMain.NetworkData, _DtmResourceConverter.Value, DtmMain.ProcessData);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(this, exception, "Error by calling GetParameters()");
                    }

                    return null;
                }).GetResult();

            return parameterDocumentAsXml;
        }

        /// <summary>
        /// Returns false if the transition is refused, the user is an Observer, parsing fails or
        /// reports errors, locking fails, or applying the protocol, network data or address fails;
        /// otherwise true.
        /// </summary>
        public bool SetParameters(string parameterPath, string fdtXmlDocument)
        {
            bool setParametersResult = Start<bool>("SetParameters-Parse", ExG.Core.SetParameters, (context) =>
            {
                if (!DtmStateMachine.TryDoTransition(DtmSignal.SetParameters))
                {
                    return false;
                }

                if (Env.UserInformation.UserLevel.IsObserver())
                {
                    Logger.LogError(this, "User with role Observer cannot modify data.");
                    return false;
                }

                DtmParameters fdtParameters = null;
                try
                {
                    fdtParameters = DtmParameterDocument.FromXml(Env.Logger, Env.ActiveProtocolProvider, fdtXmlDocument);
                }
                catch (Exception exception)
                {
                    Logger.LogError(this, "Error parsing parameters document " + exception.Message);
                    return false;
                }
                // Parsing can complete and still report ParsingErrors; any non-null value rejects
                // the document before the dataset is touched.
                if (fdtParameters.ParsingErrors != null)
                {
                    Logger.LogError(this, "Error parsing parameters document " + fdtParameters.ParsingErrors);
                    return false;
                }

                // The lock is taken only after validation, so a rejected document never locks the
                // dataset.
                if (!DatasetLockCounter.LockDataSet())
                {
                    Logger.LogError(this, "Locking dataset failed. SetParameters was not executed");
                    return false;
                }

                try
                {
                    // Incrementing here bypasses the 0→1 check in OnDatasetModified, so store
                    // events before the next reset send no save request of their own; this method
                    // sends one itself at the end.
                    Interlocked.Increment(ref _DatasetModificationsCounter);
                    Dataset.StorageState = StorageState.Modified;
                    // The tag goes both to the dataset reached through
                    // LifetimeManager.ParameterManager and to the DTM system GUI label.
                    LifetimeManager.ParameterManager.Dataset.Tag = fdtParameters.Tag;
                    LifetimeManager.SetDtmSystemGuiLabel(fdtParameters.Tag, true);

                    // Protocol, network data and addresses are applied in that order; a failure
                    // returns false and leaves the earlier steps, including tag and Modified
                    // state, in place.
                    if (fdtParameters.ActiveProtocol != _LastActiveProtocolId)
                    {
                        try
                        {
                            // The list always holds exactly one bus category, mapped from the
                            // document's protocol Guid.
                            FdtList<BusCategory> activeProtocols = new FdtList<BusCategory>
                            {
                                Env.ActiveProtocolProvider.ToBusCategory(fdtParameters.ActiveProtocol)
                            };
                            DtmMain.NetworkData.ActiveProtocols = activeProtocols;
                        }
                        catch(Exception ex)
                        {
                            Logger.LogError(this, ex, string.Format("Error applying ActiveProtocols from parameters xml with value '{0}'", fdtParameters.ActiveProtocol));
                            return false;
                        }
                    }

                    if (fdtParameters.NetworkData != null)
                    {
                        try
                        {
                            DtmMain.NetworkData.SetNetworkData(fdtParameters.NetworkData);
                        }
                        catch (FdtOperationFailedException ex)
                        {
                            Logger.LogError(this, ex, "SetParameters: failed to set network data.");
                            return false;
                        }
                    }

                    try
                    {
                        foreach (AddressInfo addressInfo in fdtParameters.AddressInfoList.Values)
                        {
                            DtmMain.NetworkData.SetAddressInfo(addressInfo);
                        }
                    }
                    catch (FdtOperationFailedException ex)
                    {
                        Logger.LogError(this, ex, "SetParameters: failed to set address.");
                        return false;
                    }

                    // ValidModified is set only after every step succeeded, followed by a save
                    // request that does not wait for the up/download event.
                    Dataset.DatasetState = DatasetState.ValidModified;

                    SendSaveRequest();
                }
                finally
                {
                    // fire an event or call the DTM without waiting for completion (asynchronously)
                    Start("UnlockDataSet", ExG.Core.OutgoingEvents, unlockContext =>
                    {
                        // Because this sits in finally, the unlock is started on every exit after
                        // a successful lock, including the false returns.
                        DatasetLockCounter.UnlockDataSet();
                    });
                }

                return true;
            }).GetResult();

            return setParametersResult;
        }

        #endregion

        #region Dataset locking

        /// <summary>
        /// Only logs the notification; the dataset is not changed.
        /// </summary>
        public void OnChildParameterChanged()
        {
            Logger.LogInfo(this, "OnChildParameterChanged");
        }

        public void OnParameterChanged(string parameter)
        {
            Logger.LogInfo(this, "OnParameterChanged parameter={0}", parameter ?? "null");
        }

        public void OnLockDataSet(string userName)
        {
            Logger.LogInfo(this, "OnLockDataSet userName={0}", userName ?? "null");
            // Lock bookkeeping is delegated entirely to the shared DatasetLockCounter.
            DatasetLockCounter.OnLockDataset(userName);
        }

        public bool OnUnlockDataSet(string userName)
        {
            Logger.LogInfo(this, "OnUnlockDataSet userName={0}", userName ?? "null");
            // The return value is whatever the lock counter reports for this user.
            return DatasetLockCounter.OnUnlockDataset(userName);
        }

        #endregion

        #endregion
    }
}
