/*
 * Connects a DTM instance to the device model services (DMS) layer and to the managers around it.
 * The constructor stores lazily resolved dataset, lock, communication, function, report, audit
 * trail, license and database services. Initialize starts them, and Release tears them down in a
 * fixed order after BeginRelease has freed the package lock and waited for other operations.
 * Device type records from the database are turned into TypeConfiguration objects that carry
 * license and descriptor text. Asynchronous DMS calls run as manual DTM operations labelled with
 * the called method's name plus a shared counter, and cancellation is forwarded to DMS under the
 * same label. Two locked maps track edit context parent/child links and their UI windows, so
 * closing one window or context cascades through the windows and contexts that depend on it.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices;
using ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.Extensions;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdi.Frame;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.AuditTrail;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Parameter = Fdi.DeviceModelServices.Managed.Parameter;
using EditContext = Fdi.DeviceModelServices.Managed.EditContext;
using DmsHostIdMapping = ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping;
using DtmOnlineState = Fdt.Dtm.OnlineState;
using FunctionEventMessage = Fdt.Dtm.DtmEventMessage;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// The device model manager is responsible for all communication to the DMS device layer.
    /// </summary>
    internal sealed partial class DeviceModelManager : DtmServiceComponent, ISubscriptionProvider
    {
        /// <summary>
        /// Used by CreateDeviceTypeConfiguration to pick a protocol provider for each device type
        /// record. ReleaseCommunication releases it, and Release then sets it to null.
        /// </summary>
        private ICommunicationProtocolProviderFactory _CommunicationProtocolProviderFactory;
        /// <summary>
        /// Each Lazy field is read only through the property of the same name, which resolves it on
        /// first use. Release sets these fields to null at its end, so reading any of those
        /// properties after Release throws a NullReferenceException.
        /// </summary>
        private Lazy<DatasetManager> _DatasetManager;
        private Lazy<DatasetLockController> _DatasetLockController;
        private Lazy<CommunicationManager> _CommunicationManager;
        private Lazy<FunctionManager> _FunctionManager;
        private Lazy<ReportManager> _ReportManager;
        private Lazy<IDtmAuditTrail> _DtmAuditTrail;
        private Lazy<ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.ILicenseValidator> _LicenseValidator;
        private Lazy<UipLockController> _UipLockController;
        private Lazy<IDbEngine> _DbEngine;
        /// <summary>
        /// Acquired in Initialize for ActiveDeviceType and handed back through PackageLock.Release
        /// as the first step of BeginRelease's action.
        /// </summary>
        private PackageLock _PackageLock;
        /// <summary>
        /// Shared by CreateCallIdentifier and every StartDmsCall overload, so the "#n" suffix is
        /// unique across both paths for this instance. Interlocked.Increment wraps from
        /// int.MaxValue to int.MinValue, which gives names with a negative suffix after that point.
        /// </summary>
        private int _DmsCallCounter;
        /// <summary>
        /// Volatile, so a thread that reads Dms sees the latest instance assigned through the
        /// internal setter.
        /// </summary>
        private volatile IDeviceModelServices _DeviceModelServices;
        /// <summary>
        /// Read by Release, EditContextClosed, GuiInstanceClosed and
        /// OnBuiltinCompletionRequestMessage. Release sets it to null only after base.Release has
        /// run.
        /// </summary>
        private IDmsBuiltinDialogSupport _BuiltinDialogSupport; // should be initialized with _DeviceModelServices before first use!
        /// <summary>
        /// Exposed as DmsSubscriptions. It is created once per instance and is not cleared by
        /// Release.
        /// </summary>
        private readonly SubscriptionDictionary<DataChangeCallbackHandler> _DmsSubscriptions = new SubscriptionDictionary<DataChangeCallbackHandler>();
        private readonly DmsHostIdMapping.MonitoredItemIdMapper _DmsMonitoredItemMapper = new DmsHostIdMapping.MonitoredItemIdMapper();
        /// <summary>
        /// Tree of open edit contexts, with each context's parent and children. Every member locks
        /// on the map's own dictionary.
        /// </summary>
        private readonly ParentEditContexMap _ParentEditContexMap = new ParentEditContexMap();
        /// <summary>
        /// Maps each edit context to the Guid of the UI instance it was created for.
        /// EditContextCreated fills this map and the parent map together.
        /// </summary>
        private readonly UiInstanceEditContexMap _UiInstanceEditContexMap = new UiInstanceEditContexMap();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceModelManager"/> class.
        /// </summary>
        /// <param name="environment">The components environment.</param>
        /// <param name="communicationProtocolProviderFactory"> Creates a specific communication protocol provider.</param>
        /// <param name="datasetManager">Dataset Manager</param>
        /// <param name="datasetLockController">Dataset Lock Controller</param>
        /// <param name="communicationManager">Communication Manager</param>
        /// <param name="functionManager">Function Manager</param>
        /// <param name="reportManager"></param>
        /// <param name="auditTrailManager">Audit Trail Manager</param>
        /// <param name="dbEngine"></param>
        /// <param name="licenseValidator"></param>
        public DeviceModelManager(
            [Inject]IDtmEnvironment environment,
            [Inject]ICommunicationProtocolProviderFactory communicationProtocolProviderFactory,
            [Inject]Lazy<DatasetManager> datasetManager,
            [Inject]Lazy<DatasetLockController> datasetLockController,
            [Inject]Lazy<CommunicationManager> communicationManager,
            [Inject]Lazy<FunctionManager> functionManager,
            [Inject]Lazy<ReportManager> reportManager,
            [Inject]Lazy<IDtmAuditTrail> auditTrailManager,
            [Inject]Lazy<IDbEngine> dbEngine,
            [Inject]Lazy<ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.ILicenseValidator> licenseValidator,
            [Inject]Lazy<UipLockController> uipLockController)
            : base(environment)

        {
            // Only stores the injected services; the Lazy wrappers delay creating the other
            // managers until one of the properties is first read.
            _CommunicationProtocolProviderFactory = communicationProtocolProviderFactory;
            _DatasetManager = datasetManager;
            _DatasetLockController = datasetLockController;
            _CommunicationManager = communicationManager;
            _FunctionManager = functionManager;
            _ReportManager = reportManager;
            _DtmAuditTrail = auditTrailManager;
            _DbEngine = dbEngine;
            _LicenseValidator = licenseValidator;
            _UipLockController = uipLockController;
            // Null means no license check has happened yet. This sends the first
            // UpdateActiveLicenseType call into its first-call branch.
            ActiveLicenseType = null;
        }

        /// <summary>
        /// Tears down the collaborators in a fixed order and then drops every reference. The UIP
        /// lock controller goes first, and the audit trail goes before DatasetManager. After the
        /// dataset and lock controller are released, the wait on the DatasetTransactionSync group
        /// blocks until that group is idle; only then are the report manager and communication
        /// released. Env.Release runs before base.Release. The fields are nulled only at the very
        /// end, so the properties still resolve during every call above.
        /// </summary>
        public override void Release()
        {
            UipLockController.Release();
            DtmAuditTrail.ReleaseDtmService(); //Always release this component before DatasetManager.
            FunctionManager.Release();
            DatasetManager.Release();
            DatasetLockController.Release();
            AsyncOperation.WaitAll(ExG.Dataset.DatasetTransactionSync);
            ReportManager.Release();
            // Releases the communication manager and then the protocol provider factory; see
            // ReleaseCommunication.
            ReleaseCommunication();
            _BuiltinDialogSupport.ReleaseDtmService();
            // The DMS logging service is fetched from the IoC container by interface and released
            // like the other services.
            base.IoC.GetInstance<Fdi.DeviceModelServices.Managed.ILogging>().ReleaseDtmService();
            Env.Release();

            base.Release();

            _BuiltinDialogSupport = null;

            _CommunicationProtocolProviderFactory = null;
            _DatasetManager = null;
            _DatasetLockController = null;
            _CommunicationManager = null;
            _FunctionManager = null;
            _ReportManager = null;
            _DtmAuditTrail = null;
            _LicenseValidator = null;
            _UipLockController = null;
            _DbEngine = null;
        }

        /// <summary>
        /// The communication manager is released before the protocol provider factory.
        /// </summary>
        private void ReleaseCommunication()
        {
            CommunicationManager.Release();
            _CommunicationProtocolProviderFactory.ReleaseDtmService();
        }

        /// <summary>
        /// Each of these accessors returns Lazy.Value: the first read creates the instance and
        /// later reads return the same one.
        /// </summary>
        public DatasetManager DatasetManager
        {
            get
            {
                return this._DatasetManager.Value;
            }
        }

        public CommunicationManager CommunicationManager
        {
            get
            {
                return this._CommunicationManager.Value;
            }
        }

        public FunctionManager FunctionManager
        {
            get
            {
                return this._FunctionManager.Value;
            }
        }

        public ReportManager ReportManager
        {
            get
            {
                return this._ReportManager.Value;
            }
        }

        public IDtmAuditTrail DtmAuditTrail
        {
            get
            {
                return this._DtmAuditTrail.Value;
            }
        }

        public DatasetLockController DatasetLockController
        {
            get
            {
                return this._DatasetLockController.Value;
            }
        }

        public UipLockController UipLockController
        {
            get
            {
                return this._UipLockController.Value;
            }
        }

        public ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.ILicenseValidator LicenseValidator
        {
            get
            {
                return this._LicenseValidator.Value;
            }
        }

        public IDbEngine DbEngine
        {
            get
            {
                return this._DbEngine.Value;
            }
        }
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), every call to this method is removed unless the calling
        /// code is compiled with DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void PossibleDeadlockDetectedInternal(Fdt.Dtm.CommonComponent.Contract.DtmDiagnosticInformation diagnosticInformation)
        {
            CommonComponentState state = diagnosticInformation.CurrentState;
            if (!DeadlocklessManualDtmOperation.IsNoneOrAnyOtherPresent(state.DtmOperations))
            {
                //Some one is not responding.
                //Wait for execution AND pseudo dead lock are on.
                //Skip this log because it spams the log file.
                return;
            }
            IDtmServiceEnvironment env = (IDtmServiceEnvironment)this.Env;
            Guid _iid = env.InstanceId.GlobalId;
            string _dtmRootPath = env.DtmRootPath;
            Guid _dtid = diagnosticInformation.ActiveDeviceType.Identity.Id;
            string _guiLabel = diagnosticInformation.DtmSystemGuiLabel;
            string _tag = diagnosticInformation.DtmSystemTag;
            DtmApplicationState _dtm = this.DtmComponent.RuntimeInformation.DtmState;
            DtmOnlineState _dtmOnline = this.DtmComponent.RuntimeInformation.DtmOnlineState;
            var _operations = GetOperationFlatView(diagnosticInformation);
            FunctionManager functionManager = env.IoC.GetInstance<FunctionManager>();
        }

        /// <summary>
        /// Returns one text block per state. Index 0 is the current state, followed by one entry
        /// per ExecutionHistory item in its enumeration order; each block is built by
        /// GetDtmOperationList.
        /// </summary>
        private List<string> GetOperationFlatView(DtmDiagnosticInformation state)
        {
            List<string> ops = new List<string> { GetDtmOperationList(state.CurrentState) };
            ops.AddRange(state.ExecutionHistory.Select(GetDtmOperationList));
            return ops;
        }
        /// <summary>
        /// Concatenates labelled lines from each component in a fixed order: communication manager,
        /// execution engine, miscellaneous managers, lifetime frame application, lifetime, then
        /// parallel and sequential DTM operations. The Lifetime part is labelled just
        /// "LifetimeManager", while the FrameApplication part gets
        /// "LifetimeManager.FrameApplication".
        /// </summary>
        private string GetDtmOperationList(CommonComponentState state)
        {
            IEnumerable<string> allOperations = GetDtmOperationList(state.CommunicationManager, nameof(state.CommunicationManager))
                                      .Concat(GetDtmOperationList(state.ExecutionEngine, nameof(state.ExecutionEngine)))
                                      .Concat(GetDtmOperationList(state.MiscellaneousManagers, nameof(state.MiscellaneousManagers)))
                                      .Concat(GetDtmOperationList(state.LifetimeManager.FrameApplication, nameof(state.LifetimeManager) + "." + nameof(state.LifetimeManager.FrameApplication)))
                                      .Concat(GetDtmOperationList(state.LifetimeManager.Lifetime, nameof(state.LifetimeManager)))
                                      .Concat(state.DtmOperations.ParallelDtmOperations.Select(i => i + " - DtmOperations.ParallelDtmOperations"))
                                      .Concat(state.DtmOperations.SequentialDtmOperations.Select(i => i + " - DtmOperations.SequentialDtmOperations"));
            StringBuilder builder = new StringBuilder();
            // Aggregate passes the single StringBuilder through every line, and AppendLine gives
            // each entry its own line. A state with no operations therefore yields an empty
            // string.
            return allOperations.Aggregate(builder, (a, s) => a.AppendLine(s)).ToString();
        }

        /// <summary>
        /// Labels each running operation with the component path, then appends the lines of both
        /// schedulers under a nested path. Example: with component "X", running operation "Read"
        /// becomes "Read - X.RunningOperations", and pending task "Write" in the outgoing scheduler
        /// becomes "Write - X.OutgoingScheduler.PendingTaskOperations".
        /// </summary>
        private IEnumerable<string> GetDtmOperationList(InteractionControllerInformation state, string component)
        {
            return state.RunningOperations.Select(i => i + " - " + component + ".RunningOperations")
                .Concat(GetDtmOperationList(state.IncomingScheduler, component + "." + nameof(state.IncomingScheduler)))
                .Concat(GetDtmOperationList(state.OutgoingScheduler, component + "." + nameof(state.OutgoingScheduler)));
        }
        /// <summary>
        /// Lines come in this order: pending signals, pending tasks, then the active signal and the
        /// active task. ToList makes the sequence a list so the active entries can be appended.
        /// </summary>
        private IEnumerable<string> GetDtmOperationList(SchedulerInfo state, string component)
        {
            List<string> ops = state.PendingSignalOperations.Select(i => i + " - " + component + ".PendingSignalOperations")
                .Concat(state.PendingTaskOperations.Select(i => i + " - " + component + ".PendingTaskOperations"))
                .ToList();
            // Active entries are added only when non-empty, so an idle scheduler adds no lines.
            if (!string.IsNullOrEmpty(state.ActiveSignalOperation))
            {
                ops.Add(state.ActiveSignalOperation + " - " + component + "." + nameof(state.ActiveSignalOperation));
            }
            if (!string.IsNullOrEmpty(state.ActiveTaskOperation))
            {
                ops.Add(state.ActiveTaskOperation + " - " + component + "." + nameof(state.ActiveTaskOperation));
            }
            return ops;
        }

        /// <summary>
        /// The order matters. DtmComponent must be set first, because the license check may show a
        /// message box through Env.DtmComponent.FrameApplication. The package lock for
        /// ActiveDeviceType is taken before DMS is set up. FunctionManager is initialized before
        /// DatasetManager receives the dataset state.
        /// </summary>
        public void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, IProgressConnector progressConnector)
        {
            Env.DtmComponent = dtmComponent;
            // Also shows the not-licensed message box on this first call when the type is
            // unlicensed or its database record could not be read.
            UpdateActiveLicenseType();
            this._PackageLock = PackageLock.Acquire(this.Env, this.ActiveDeviceType);
            InitializeDeviceModelServices();
            FunctionManager.Initialize();
            DatasetManager.Initialize(datasetState);
        }

        /// <summary>
        /// The package lock is released first. The method then waits for every other operation
        /// except this release, the synchronous DMS release and the online-subscription gate; waiting
        /// on those would make the release wait for itself.
        /// </summary>
        public IAsyncResult BeginRelease(IProgressConnector progressConnector, AsyncCallback callback, object asyncState)
        {
            //This function should be synchronized with GetDeviceTypes because both touch FdiDmsManager.
            return this.StartManual(nameof(BeginRelease), ExG.DeviceModel.Release, Action, callback, asyncState);
            // Runs as a manual operation in the ExG.DeviceModel.Release group. The operation is
            // marked complete only after Release has returned, and that completed operation is
            // what EndRelease passes to DtmOperation.End.
            void Action(ManualDtmOperation operation)
            {
                PackageLock.Release(this._PackageLock);
                // Both release groups are excluded by name. Adding another group that runs during
                // release needs the same exclusion here, or this wait never returns. The
                // online-subscription gate is one: unless DMS communication started, only the
                // communication manager's release (below) opens it.
                AsyncOperation.WaitAll(i => i != ExG.DeviceModel.Release.Name && i != ExG.DeviceModel.SyncDmsRelease.Name
                                            && i != ExG.DeviceModelServices.SyncCreateSubscriptionOnline.Name);
                // Release nulls the collaborator fields, so no code after this call may use the
                // manager properties.
                this.Release();
                operation.SetCompletedWithStateWorkaround();
            }
        }

        /// <summary>
        /// Pairs with BeginRelease; pass in the IAsyncResult that BeginRelease returned.
        /// </summary>
        public void EndRelease(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
            //empty operation to sync release process.
        }

        /// <summary>
        /// Reads the record from the database and converts it. If the lookup throws, the error is
        /// logged and treated like a missing record, so both cases end in
        /// FdtOperationFailedException with the "unknown" text. Any other exception, for example
        /// one thrown while building the configuration, is wrapped by
        /// NewDatabaseAccessFailedException.
        /// </summary>
        public TypeConfiguration GetDeviceType(Guid identifier)
        {
            try
            {
                // Device types are created for each device model and provided via DMS component.
                // It is not expected, that the device type configurations change during the lifetime
                // of the DTM component.
                DbDeviceType dbDeviceType = null;
                try
                {
                    // DbEngine resolves its Lazy here, so a failure to create the database engine
                    // is also caught by the inner handler and reported as an unknown device type.
                    dbDeviceType = DbEngine.GetDeviceType(identifier);
                }
                catch (Exception ex)
                {
                    Logger.LogError(this, ex, $"The device type {identifier} is unknown");
                }
                if (dbDeviceType == null)
                {
                    Logger.LogError(this, $"The device type {identifier} is unknown. Please start the iDTM Manager and configure the iDTM-FDI.");
                    throw new FdtOperationFailedException($"The device type {identifier} is unknown. Please start the iDTM Manager and configure the iDTM-FDI.");
                }

                return this.CreateDeviceTypeConfiguration(dbDeviceType);
            }
            catch (FdtOperationFailedException)
            {
                // Rethrown unchanged, so the specific "unknown device type" message is not
                // replaced by the generic database failure below.
                throw;
            }
            catch (Exception ex)
            {
                throw NewDatabaseAccessFailedException(ex);
            }
        }

        /// <summary>
        /// Copies ten descriptive fields of the database record into a new PackageInformation. If
        /// GetDeviceType returns null, the first property read throws NullReferenceException, which
        /// the catch turns into the database access failure.
        /// </summary>
        public PackageInformation GetPackageInformation(Guid deviceTypeIdentifier)
        {
            try
            {
                DbDeviceType deviceType = this.DbEngine.GetDeviceType(deviceTypeIdentifier);
                PackageInformation val = new PackageInformation();
                {
                    val.ManufacturerCode = deviceType.ManufacturerCode;
                    val.ManufacturerName = deviceType.ManufacturerName;
                    val.ManufacturerContact = deviceType.ManufacturerContact;
                    val.ManufacturerUrl = deviceType.ManufacturerUrl;
                    val.DeviceTypeCode = deviceType.DeviceTypeCode;
                    val.DeviceTypeName = deviceType.DeviceTypeName;
                    val.PackageVersion = deviceType.PackageVersion;
                    val.FdiTechVersion = deviceType.FdiTechVersion;
                    val.PackageFileName = deviceType.PackageFileName;
                    val.DeploymentLocation = deviceType.DeploymentLocation;
                }
                return val;
            }
            catch (Exception ex)
            {
                throw NewDatabaseAccessFailedException(ex);
            }
        }

        /// <summary>
        /// Returns the dictionary from DbEngine as is; any exception becomes the database access
        /// failure.
        /// </summary>
        public Dictionary<string, string> GetOptions()
        {
            try
            {
                return this.DbEngine.GetOptions();
            }
            catch (Exception ex)
            {
                throw NewDatabaseAccessFailedException(ex);
            }
        }

        /// <summary>
        /// The try covers only the GetDeviceTypes call and the building of the query. Select and
        /// Where run later, when the caller enumerates the result. Per-item failures are therefore
        /// handled inside the lambda, and each new enumeration builds the configurations again.
        /// </summary>
        public IEnumerable<TypeConfiguration> GetDeviceTypeList(IProgressConnector progressConnector)
        {
            try
            {
                return this.DbEngine.GetDeviceTypes()
                    .Select(deviceType =>
                    {
                        try
                        {
                            return this.CreateDeviceTypeConfiguration(deviceType);
                        }
                        catch (Exception ex)
                        {
                            // The failed record is logged with its GUID, manufacturer and name.
                            // Returning null below lets the Where drop it, so one bad record does
                            // not hide the others.
                            Logger.LogError(this, ex, "It was not possible to create the device type configuration for the device type: {0}, Manufacturer: {1}, DeviceType: {2}.", deviceType.DeviceTypeGuid, deviceType.ManufacturerName, deviceType.DeviceTypeName);
                        }
                        return null;
                    })
                    .Where(item => item != null);
            }
            catch (Exception ex)
            {
                throw NewDatabaseAccessFailedException(ex);
            }
        }

        /// <summary>
        /// Null until UpdateActiveLicenseType first runs; from then on it always holds a value,
        /// because no branch sets it back to null.
        /// </summary>
        internal LicenseType? ActiveLicenseType { get; private set; }

        /// <summary>
        /// Decides the license state for ActiveDeviceType and may warn the user. Trace of a first
        /// call where the validator accepts the type but the database lookup fails: newLicenseType
        /// is Licensed, isLicensed becomes false, ActiveLicenseType is stored as Licensed, and the
        /// message box still appears, showing ActiveDeviceType.ToString() because there is no
        /// record.
        /// </summary>
        internal LicenseType UpdateActiveLicenseType()
        {
            DbDeviceType dbDeviceType = null;
            try
            {
                // Reads the Lazy field directly instead of the DbEngine property. Any exception is
                // logged and leaves dbDeviceType null.
                dbDeviceType = _DbEngine.Value.GetDeviceType(ActiveDeviceType);
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, $"The device type {ActiveDeviceType} is unknown");
            }
            bool isLicensed = LicenseValidator.IsLicensed(ActiveDeviceType);
            // newLicenseType depends only on the validator. The database record only affects
            // isLicensed on the next line, and so whether a message is shown.
            LicenseType newLicenseType = isLicensed ? LicenseType.Licensed : LicenseType.NotLicensed;
            isLicensed = isLicensed && dbDeviceType != null;
            // First call: the result is stored whatever it is, and the message appears when the
            // type is unlicensed or has no record.
            if (ActiveLicenseType.HasValue == false)
            {
                ActiveLicenseType = newLicenseType;
                if (!isLicensed)
                {
                    string msg = ("The {0} device type is not licensed.\r\nPlease update device catalog.").Loc(Alize);
                    ShowNotLicensedMessageBox(msg, dbDeviceType);
                }
            }
            else if (ActiveLicenseType.IsNotLicensed() & isLicensed)
            {
                // Reached when IsNotLicensed() holds for the stored type but the new check passes.
                // The message asks for a reload and ActiveLicenseType keeps its old value, so a
                // license gained at runtime takes effect only after the instance is reloaded.
                string msg = ("The {0} device type is not licensed.\r\nPlease update device catalog and reload the device type instance to apply license changes.").Loc(Alize);
                ShowNotLicensedMessageBox(msg, dbDeviceType);
            }
            else
            {
                // Every other case takes the new result directly. This includes a change from
                // Licensed to NotLicensed, which shows no message.
                ActiveLicenseType = newLicenseType;
            }
            return ActiveLicenseType.Value;
        }

        /// <summary>
        /// Fills the {0} of the localized format with "ManufacturerName DeviceTypeName" when the
        /// record is known. Example: manufacturer "M" and type "D" give "M D". Without a record it
        /// uses ActiveDeviceType.ToString(). Needs Env.DtmComponent to be set, which Initialize
        /// does first.
        /// </summary>
        private void ShowNotLicensedMessageBox(string messageFormat, DbDeviceType dbDeviceType = null)
        {
            string deviceType = ActiveDeviceType.ToString();
            if (dbDeviceType != null)
            {
                deviceType = dbDeviceType.ManufacturerName + " " + dbDeviceType.DeviceTypeName;
            }
            string msg = string.Format(messageFormat, deviceType);
            string title = "Device type is not licensed".Loc(Alize);
            // Don't inline parameters. (The task service is not available in the consturctor.)
            Env.DtmComponent.FrameApplication.FrameUi.ShowMessageBox(msg, title, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Logs the inner exception and returns the exception rather than throwing it. Each caller
        /// writes throw NewDatabaseAccessFailedException(ex), and the original error stays
        /// available as InnerException.
        /// </summary>
        internal FdtOperationFailedException NewDatabaseAccessFailedException(Exception innerException)
        {
            Logger.LogError(this, innerException, "The DTM could not access its database properly and can not run. Please start the iDTM Manager and configure the iDTM-FDI.");
            return new FdtOperationFailedException("The DTM could not access its database properly and can not run. Please start the iDTM Manager and configure the iDTM-FDI.", innerException);
        }

        /// <summary>
        /// Builds the frame-facing description of one database record: license suffix, bus
        /// categories from the protocol provider, identity, dataset format id, classification,
        /// date, descriptor text and ident infos.
        /// </summary>
        private TypeConfiguration CreateDeviceTypeConfiguration(DbDeviceType dbDeviceType)
        {
            // The license is checked here per record GUID, independently of ActiveLicenseType, so
            // each listed type gets its own suffix.
            LicenseType licenseType = LicenseValidator.IsLicensed(dbDeviceType.DeviceTypeGuid.ToEddGuid()) ? LicenseType.Licensed : LicenseType.NotLicensed;
            CommunicationProtocol protocol = dbDeviceType.ProtocolName.ToCommunicationProtocol();
            ICommunicationProtocolProvider provider = _CommunicationProtocolProviderFactory.GetProvider(protocol);
            // categories.First() below throws InvalidOperationException when the provider returns
            // no categories. GetDeviceType then reports a database access failure, and
            // GetDeviceTypeList logs and skips the type.
            BusCategoryList categories = provider.CreateBusCategories(dbDeviceType.CommunicationInterfaces);
            string deviceTypeName = GetDeviceTypeName(dbDeviceType);
            IdentityInfo identityInfo = new IdentityInfo(dbDeviceType.DeviceTypeGuid, deviceTypeName, dbDeviceType.ManufacturerName, dbDeviceType.PackageVersion);
            EddGuid deviceType = dbDeviceType.DeviceTypeGuid.ToEddGuid(EddGuidType.DeviceType);
            // The dataset format id is the device type EddGuid cast back to a Guid, so it matches
            // the record's device type GUID.
            DatasetFormatId formatId = new DatasetFormatId((Guid)deviceType);
            DeviceClassification deviceClassification = new DeviceClassification(dbDeviceType.DeviceClassificationName.ToFdiClassificationId().ToFdtClassificationId());

            StringBuilder sb = new StringBuilder();
            sb.Append(identityInfo.Vendor);
            sb.Append(" ");
            sb.Append(identityInfo.Name);
            sb.Append(licenseType.ToSuffixString(Alize));
            sb.AppendLine();
            // Writes the manufacturer as 8 and the device type as 4 uppercase hex digits. Example:
            // manufacturer 0x1A and device type 0x2B give "0x0000001A-0x002B" on the descriptor's
            // second line.
            sb.AppendFormat(CultureInfo.InvariantCulture, "0x{0:X8}-0x{1:X4}", deviceType.Manufacturer, deviceType.DeviceType);
            string description = sb.ToString();

            // Category and capability use their default values. Only the first bus category goes
            // into the constructor; the rest are added in the loop below.
            DeviceTypeConfiguration typeConfiguration = new DeviceTypeConfiguration(default(DeviceTypeCategory), identityInfo, formatId, categories.First(), default(CommunicationCapability), deviceClassification)
            {
                Date = GetDeviceTypeDate(dbDeviceType.DeviceTypeGuid.ToEddGuid()),
                Descriptor = description
            };
            // Skip(1) because the first category was already passed to the constructor.
            foreach (BusCategory category in categories.Skip(1))
            {
                typeConfiguration.AddBusCategory(category);
            }
            // Create device ident infos
            provider.PopulateDeviceIdentInfos(typeConfiguration, dbDeviceType);
            return typeConfiguration;
        }

        /// <summary>
        /// Always returns DeviceTypeName and logs a warning on every call, so building a list of
        /// device types writes one warning per type.
        /// </summary>
        private string GetDeviceTypeName(DbDeviceType dbDeviceType)
        {
            Logger.LogWarning(this, $"Use DeviceTypeName as fallback for DeviceType: {dbDeviceType.DeviceTypeGuid.ToEddGuid()}.");
            return dbDeviceType.DeviceTypeName;
        }
        /// <summary>
        /// Returns the creation date read by ProductVersionReader from the DTM data path, formatted
        /// yyyy-MM-dd. Every device type therefore gets the same date; the deviceType argument only
        /// appears in the log line. Any exception yields null, which then becomes the
        /// configuration's Date.
        /// </summary>
        private string GetDeviceTypeDate(EddGuid deviceType)
        {
            try
            {
                Logger.LogWarning(this, $"Use DTM date as fallback for DeviceType: {deviceType}.");
                ProductVersionReader.Read(Env.DtmDataPath, out Version version, out DateTime creation);
                return creation.ToString("yyyy-MM-dd");
            }
            catch
            {
                //if not working, still return null
            }
            return null;
        }

        /// <summary>
        /// Reads and writes go through the volatile field; only code in this assembly can replace
        /// the instance.
        /// </summary>
        public IDeviceModelServices Dms
        {
            get => this._DeviceModelServices;
            internal set => this._DeviceModelServices = value;
        }
        public SubscriptionDictionary<DataChangeCallbackHandler> DmsSubscriptions => _DmsSubscriptions;
        public DmsHostIdMapping.MonitoredItemIdMapper DmsMonitoredItemMapper => _DmsMonitoredItemMapper;

        /// <summary>
        /// Example: the 17th counted call whose startCall is the method group
        /// this.Dms.StartCloseEditContext gets the identifier "StartCloseEditContext#17".
        /// </summary>
        private CallIdentifier CreateCallIdentifier(string callName)
        {
            // Compose call identifier from call name and local counter. No worry about wrap arround.
            int local = Interlocked.Increment(ref _DmsCallCounter);
            return new CallIdentifier($"{callName}#{local}");
        }

        // Direct
        public ManualDtmOperation ExecDmsCall(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall)
        {
            //This method should run in the context of ManualDtmOperation to let us define execution group and threading there.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            // Runs the DMS call inside an operation the caller already owns, instead of starting a
            // new one as StartDmsCall does. The callback is bound to context, so DMS's answer
            // settles that operation. A cancel action is then registered that calls
            // Dms.StartCancel with the same identifier through IgnoreAndLogCancelException. The
            // same context is returned so the caller can chain on it.
            startCall(callIdentifier, new DeviceModelServiceOperationCallback(context));
            //Only cancel when still in operation.
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation ExecDmsCall<T1>(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1)
        {
            // Same flow as the form without arguments; a1 is passed to startCall ahead of the
            // callback.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation ExecDmsCall<T1, T2>(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1, T2 a2)
        {
            // Same flow with two pass-through arguments in the given order.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation ExecDmsCall<T1, T2, T3>(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, T3, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1, T2 a2, T3 a3)
        {
            // Same flow with three pass-through arguments in the given order.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, ICallback<TResult>> startCall, DmsResult<TResult> tr)
        {
            // Typed form: startCall's callback type and context share TResult, so the DMS result
            // type must equal the operation's result type.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, new DeviceModelServiceOperationCallback<TResult>(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1)
        {
            // Typed form with one pass-through argument ahead of the callback.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback<TResult>(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1, T2>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1, T2 a2)
        {
            // Typed form with two pass-through arguments ahead of the callback.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback<TResult>(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1, T2, T3>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, T3, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1, T2 a2, T3 a3)
        {
            // Typed form with three pass-through arguments ahead of the callback.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback<TResult>(context));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, TCallbackResult>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, Func<TCallbackResult, TResult> convertResult)
        {
            // Converting form: DMS answers with TCallbackResult, and convertResult, given to the
            // callback, maps it to the TResult that context holds. Use it when the operation's
            // result type differs from the DMS callback type.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1, TCallbackResult>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, Func<TCallbackResult, TResult> convertResult)
        {
            // Converting form with one pass-through argument; convertResult comes last in the
            // parameter list.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1, T2, TCallbackResult>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, T2 a2, Func<TCallbackResult, TResult> convertResult)
        {
            // Converting form with two pass-through arguments.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        // Direct
        public ManualDtmOperation<TResult> ExecDmsCall<TResult, T1, T2, T3, TCallbackResult>(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken, Action<CallIdentifier, T1, T2, T3, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, T2 a2, T3 a3, Func<TCallbackResult, TResult> convertResult)
        {
            // Converting form with three pass-through arguments.
            CallIdentifier callIdentifier = CreateCallIdentifier(startCall.Method.Name);
            startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
            cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            return context;
        }

        #region StartDmsCall

        /// <summary>
        /// Unlike ExecDmsCall, this creates a new manual operation in group exg. The counter is
        /// taken when StartDmsCall is called, not when the operation later runs. The same "Name#n"
        /// string names both the operation and the CallIdentifier, so the operation, its DMS call
        /// and any cancel request carry one label.
        /// </summary>
        public ManualDtmOperation StartDmsCall(DtmOperationExecutionGroup exg, Action<CallIdentifier, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall)
        {
            // Compose operation name from function and local counter. Name will be separated by property.
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual(name, exg, action);

            // Runs when the operation starts: it first starts the DMS call with a callback bound
            // to the new context, then registers the cancel action under the same identifier.
            void action(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, new DeviceModelServiceOperationCallback(context));
                //Only cancel when still in operation.
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Same as the form without arguments, with a1 passed to startCall ahead of the callback.
        /// </summary>
        public ManualDtmOperation StartDmsCall<T1>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual(name, exg, action);

            void action(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Same pattern with two pass-through arguments.
        /// </summary>
        public ManualDtmOperation StartDmsCall<T1, T2>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1, T2 a2)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual(name, exg, action);

            void action(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Same pattern with three pass-through arguments.
        /// </summary>
        public ManualDtmOperation StartDmsCall<T1, T2, T3>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, T3, ICallback<Fdi.DeviceModelServices.Managed.VoidResult>> startCall, T1 a1, T2 a2, T3 a3)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual(name, exg, action);

            void action(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Typed form: StartManual&lt;TResult&gt; creates an operation whose result type matches
        /// the DMS callback.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult>(DtmOperationExecutionGroup exg, Action<CallIdentifier, ICallback<TResult>> startCall, DmsResult<TResult> tr)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, new DeviceModelServiceOperationCallback<TResult>(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Typed form with one pass-through argument.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback<TResult>(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Typed form with two pass-through arguments.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1, T2>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1, T2 a2)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback<TResult>(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Typed form with three pass-through arguments.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1, T2, T3>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, T3, ICallback<TResult>> startCall, DmsResult<TResult> tr, T1 a1, T2 a2, T3 a3)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback<TResult>(context));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Converting form: the DMS callback delivers TCallbackResult, and convertResult maps it to
        /// the operation's TResult.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, TCallbackResult>(DtmOperationExecutionGroup exg, Action<CallIdentifier, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, Func<TCallbackResult, TResult> convertResult)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Converting form with one pass-through argument.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1, TCallbackResult>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, Func<TCallbackResult, TResult> convertResult)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Converting form with two pass-through arguments.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1, T2, TCallbackResult>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, T2 a2, Func<TCallbackResult, TResult> convertResult)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                startCall(callIdentifier, a1, a2, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }

        /// <summary>
        /// Converting form with three pass-through arguments. It is the only overload that also
        /// accepts parentContext.
        /// </summary>
        public ManualDtmOperation<TResult> StartDmsCall<TResult, T1, T2, T3, TCallbackResult>(DtmOperationExecutionGroup exg, Action<CallIdentifier, T1, T2, T3, ICallback<TCallbackResult>> startCall, DmsResult<TResult, TCallbackResult> tr, T1 a1, T2 a2, T3 a3, Func<TCallbackResult, TResult> convertResult, ManualDtmOperation<TResult> parentContext = null)
        {
            string callName = startCall.Method.Name;
            int local = Interlocked.Increment(ref this._DmsCallCounter);
            string name = $"{callName}#{local}";
            CallIdentifier callIdentifier = new CallIdentifier(name);

            return this.StartManual<TResult>(name, exg, action);

            void action(ManualDtmOperation<TResult> context, DtmOperationCancellationToken cancellationToken)
            {
                // Links this operation's result to parentContext before the DMS call starts, so
                // the link is in place before the callback can deliver a result.
                context.PropagateResultTo(parentContext);
                startCall(callIdentifier, a1, a2, a3, new DeviceModelServiceOperationCallback<TResult, TCallbackResult>(context, convertResult));
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(callIdentifier.Identifier, () => this.Dms.StartCancel(callIdentifier)));
            }
        }
        #endregion

        /// <summary>
        /// Wraps the DMS builtin request arguments in an event message and sends it to the UI
        /// functions.
        /// </summary>
        private void HandleBuiltinRequestCallback(object sender, BuiltinArgs args)
        {
            // propagate event to GUI layer
            FunctionEventMessage message = new FdiDeviceModelBuiltinRequestEventMessage(args);
            base.DtmComponent.Functions.SendUiFunctionEvent(message);
        }

        /// <summary>
        /// True only when the direct parent is the offline root; grandchildren of that root return
        /// false. GetParent uses the dictionary indexer, so an untracked context throws
        /// KeyNotFoundException.
        /// </summary>
        public bool IsChildOfOfflineRoot(EditContext editContext)
        {
            return _ParentEditContexMap.IsChildOfOfflineRoot(editContext);
        }

        /// <summary>
        /// Checks the direct parent against both roots. An untracked context throws, as in
        /// IsChildOfOfflineRoot.
        /// </summary>
        public bool IsChildOfAnyRoot(EditContext editContext)
        {
            return _ParentEditContexMap.IsChildOfOfflineRoot(editContext) || _ParentEditContexMap.IsChildOfOnlineRoot(editContext);
        }

        /// <summary>
        /// Adds to the parent map first. Dictionary.Add throws ArgumentException on a duplicate
        /// key, so a context already in the parent map leaves the UI map untouched.
        /// </summary>
        public void EditContextCreated(EditContextReference editContext, EditContextReference parentEditContext, Guid instanceId)
        {
            _ParentEditContexMap.Add(editContext, parentEditContext);
            _UiInstanceEditContexMap.Add(editContext, instanceId);
        }

        /// <summary>
        /// The EditContextClosed may be called twice, because the DMS API doesn't allow to close
        /// Parent EditContext before the children. The Dtm attempt to close all open EditContext
        /// (indirectly and directely), in order to support the requirement to close as much
        /// EditContexts as possible before closing the parent context.
        /// Later the DMS APIs will tell us the invalid parent reference exception, but it should
        /// be ok for DMS, because the child is already closed (dirty jobs :( ).
        /// </summary>
        /// <param name="editContext"></param>
        public void EditContextClosed(EditContextReference editContext)
        {
            // The parent must be read before Remove drops the entry; after Remove this context can
            // no longer be looked up.
            var parentEditContext = _ParentEditContexMap.GetParent(editContext);
            _ParentEditContexMap.Remove(editContext);
            _UiInstanceEditContexMap.Remove(editContext);
            // Cancels any builtin dialog action still running on the closed context.
            _BuiltinDialogSupport.ForceCancelAction(new Fdi.DeviceModelServices.Managed.EditContext(editContext.Identifier, editContext.EditContextType));
            // The cascade continues only when the parent exists and is no longer connected to a
            // root, as after GuiInstanceClosed detached its subtree. A parent still under a root
            // is left open.
            if (parentEditContext != null && !_ParentEditContexMap.IsInEditContextTree(parentEditContext))
            {
                // Closes the deepest descendant found by following first children; its window
                // closes first, and when its context closes, this method runs again for it.
                var childContext = _ParentEditContexMap.GetAnyClosableChildEditContext(parentEditContext);
                if (childContext != null)
                {
                    var instanceId = _UiInstanceEditContexMap.GetInstance(childContext);
                    base.DtmComponent.Functions.SendUiFunctionEvent(new DtmCloseUserInterfaceEventMessage(instanceId));
                }
                else
                {
                    // A Guid.Empty result means the parent has no window left, as after
                    // GetAndRemoveEditContext, so the parent context is closed directly.
                    Guid instanceId = _UiInstanceEditContexMap.GetInstance(parentEditContext);
                    if (instanceId != Guid.Empty)
                    {
                        base.DtmComponent.Functions.SendUiFunctionEvent(new DtmCloseUserInterfaceEventMessage(instanceId));
                    }
                    else
                    {
                        // CloseEditContext calls EditContextClosed again once DMS has closed the
                        // context, which moves the cascade one level up.
                        CloseEditContext(parentEditContext);
                    }
                }
            }
        }

        // The UI layer (handling e.g. FDI packages / UIPs and/or built-in dialogues) notified us that
        // a GUI instance has been closed. In this case we check whether there has been a call to
        // DialogUserRequest for this GUI instance (during any action execution). If a corresponding
        // DmsActionBuiltinDialogue exists we drop it silently!
        public void GuiInstanceClosed(Guid instanceId)
        {
            // Removes the mapping first, so a later GetInstance for this context returns
            // Guid.Empty. Worked example: offline root, then A, then B below A, and the window of
            // A closes. A is returned, A is its own root function context, and RemoveFromTree
            // clears A's parent. The continuation finds B and closes B's window.
            // EditContextClosed(B) then finds A detached and without children or a window, and
            // closes A through DMS. EditContextClosed(A) stops because A's parent is now null.
            EditContextReference editContext = _UiInstanceEditContexMap.GetAndRemoveEditContext(instanceId);
            if (editContext != null)
            {
                // The message box runs as its own operation in the Exec group and is not awaited,
                // so the cleanup below continues at once.
                Start("ShowModalWindowClosedMessage", ExG.Exec, _ =>
                {
                    base.DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                        "You have closed a window that other windows depended on.\r\nBroken windows will be closed and possible modifications will be reverted!\r\n\r\nFor correct functionality please close only non-blocked windows.\r\n".Loc(Alize), "Window with dependent window closed".Loc(Alize), MessageBoxButton.OK, MessageBoxImage.Hand);
                });

                // Climbs to the topmost tracked context under a root. Clearing that context's
                // parent detaches the whole subtree, so IsInEditContextTree returns false for each
                // of its members.
                EditContextReference rootContext = _ParentEditContexMap.FindRootFunctionEditContext(editContext);
                _ParentEditContexMap.RemoveFromTree(rootContext);
                // The second argument is the action handed to ForceCancelAction: it closes the
                // deepest child's window when children remain, otherwise it closes this context
                // itself.
                _BuiltinDialogSupport.ForceCancelAction(new Fdi.DeviceModelServices.Managed.EditContext(editContext.Identifier, editContext.EditContextType), () =>
                {
                    EditContextReference childContext = _ParentEditContexMap.GetAnyClosableChildEditContext(editContext);
                    if (childContext != null)
                    {
                        var windowId = _UiInstanceEditContexMap.GetInstance(childContext);
                        base.DtmComponent.Functions.SendUiFunctionEvent(new DtmCloseUserInterfaceEventMessage(windowId));
                    }
                    else
                    {
                        CloseEditContext(editContext);
                    }
                });
            }
        }

        /// <summary>
        /// Closes one context through DMS in a new operation in the Exec group, then reports it to
        /// EditContextClosed so the cascade can move on.
        /// </summary>
        private void CloseEditContext(EditContextReference editContext)
        {
            Fdi.DeviceModelServices.Managed.EditContext parentEditContext = new Fdi.DeviceModelServices.Managed.EditContext(editContext.Identifier, editContext.EditContextType);
            base.StartManual<DtmResponseMessage>("CleanupFunction.CloseEditContext", ExG.Exec, (operationContext, cancellationToken) =>
            {
                // StartAndContinueWith attaches the DMS call to operationContext. The continuation
                // runs EditContextClosed and sets an empty signal response as the operation's
                // result.
                this.StartDmsCall(ExG.Exec, this.Dms.StartCloseEditContext, parentEditContext).StartAndContinueWith(operationContext, (dmsResult) =>
                {
                    this.EditContextClosed(editContext);
                    return FdiDeviceModelSignalResponseMessage.Empty;
                });
            });
        }

        /// <summary>
        /// Non-null while direct access is active; set by OnInitDirectAccessRequestMessage and
        /// checked by OnTransferRequestMessage.
        /// </summary>
        private DeviceLock DeviceLock { get; set; }

        /// <summary>
        /// Online edit contexts create subscriptions in the SyncCreateSubscriptionOnline group,
        /// which BeginRelease excludes from its wait. All other contexts use ExG.Exec.
        /// </summary>
        private DtmOperationExecutionGroup SelectCreateSubscriptionExG(EditContext editContext)
        {
            return editContext.IsOnline() ? ExG.DeviceModelServices.SyncCreateSubscriptionOnline : ExG.Exec;
        }

        /// <summary>
        /// Checks the preconditions in order and reports only the first one that fails. Example: a
        /// device that is offline and also not locked gets the not-supported error, not the lock
        /// error. Failures are returned inside InitResult, never thrown.
        /// </summary>
        internal void OnInitDirectAccessRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelInitDirectAccessRequestMessage message, IProgressConnector progress)
        {
            var initResult = new InitResult();

            if (!CommunicationManager.IsOnline)
            {
                initResult.ExceptionOccured = true;
                initResult.exception = new Fdi.FdiNotSupportedException("Online operation is not feasible when device is not connected");
            }
            else if (!UipLockController.IsLocked())
            {
                initResult.ExceptionOccured = true;
                initResult.exception = new Fdi.FdiLockRequiredException("BeginInitDirectAccess failed because InitLock was not called");
            }
            else if (DeviceLock != null)
            {
                initResult.ExceptionOccured = true;
                initResult.exception = new Fdi.FdiInvalidStateException("BeginInitDirectAccess failed because direct access is already active");
            }
            else if ((DeviceLock = DatasetLockController.GetDeviceLock(DeviceLockContext.DirectAccess)) == null)
            {
                // The assignment in the condition above stores whatever GetDeviceLock returned. On
                // null, DeviceLock stays null, so a later init request can try again.
                initResult.ExceptionOccured = true;
                initResult.exception = new Fdi.FdiLockRequiredException("BeginInitDirectAccess failed because device could not be locked");
            }
            else
            {
                initResult.ExceptionOccured = false;
                initResult.exception = null;
            }

            // Each path ends here, so the caller always receives a result message, whether or not
            // an error occurred.
            context.SetResult(new FdiDeviceModelSignalResponseMessage<InitResult>(initResult));
        }

        /// <summary>
        /// Needs an online device and a direct-access DeviceLock, which
        /// OnInitDirectAccessRequestMessage sets up. Each failed check returns its error inside a
        /// TransferResult and stops before any communication.
        /// </summary>
        internal void OnTransferRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelTransferRequestMessage message, IProgressConnector progress)
        {
            if (!CommunicationManager.IsOnline)
            {
                // Create and return TransferResult with Error.
                var transferResult = new TransferResult { ExceptionOccured = true, exception = new Fdi.FdiNotSupportedException("Online operation is not feasible when device is not connected") };
                context.SetResult(new FdiDeviceModelSignalResponseMessage<TransferResult>(transferResult));
                return;
            }

            if (DeviceLock == null)
            {
                // Create and return the TransferResult with Error.
                var transferResult = new TransferResult { ExceptionOccured = true, exception = new Fdi.FdiInvalidStateException("BeginTransferMessage failed because device is not locked") };
                context.SetResult(new FdiDeviceModelSignalResponseMessage<TransferResult>(transferResult));
                return;
            }

            if (!DeviceLock.IsDirectAccessLock)
            {
                // Create and return the TransferResult with Error.
                var transferResult = new TransferResult { ExceptionOccured = true, exception = new Fdi.FdiInvalidStateException("BeginTransferMessage failed because DirectAccess is not initialized") };
                context.SetResult(new FdiDeviceModelSignalResponseMessage<TransferResult>(transferResult));
                return;
            }

            // Begin the transacation.
            CommunicationManager.BeginTransferMessage(
                identifier: CreateCallIdentifier(nameof(CommunicationManager.BeginTransferMessage)),
                messageData: message.SendData,
                callback: new DeviceModelServiceCallback<TransferResult>(
                    // CommunicationManager.BeginTransferMessage succeeded result.
                    (_, result) =>
                    {
                        // On success, the TransferResult from the communication manager is passed
                        // through unchanged.
                        context.SetResult(new FdiDeviceModelSignalResponseMessage<TransferResult>(result));
                    },
                    // CommunicationManager.BeginTransferMessage failed result.
                    (_, error) =>
                    {
                        // On failure, the error is converted with ToFdiException and wrapped in a
                        // TransferResult, so the caller sees the same result shape either way.
                        var transferResult = new TransferResult { ExceptionOccured = true, exception = error.ToFdiException() };
                        context.SetResult(new FdiDeviceModelSignalResponseMessage<TransferResult>(transferResult));
                    }));
        }

        internal void OnInitLockRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelInitLockRequestMessage message, IProgressConnector progress)
        {
            // Runs in ExG.DeviceModel.LockSync, the group also used by OnExitLockRequestMessage.
            // Any exception from InitLock is passed to the waiting operation through SetException.
            Start("DeviceModelManager.OnInitLockRequestMessage", ExG.DeviceModel.LockSync, (_) =>
            {
                try
                {
                    UipLockController.InitLock(message.Node, message.Context, message.InstanceId);
                    context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
                }
                catch (Exception ex)
                {
                    context.SetException(ex);
                }
            });
        }

        internal void OnExitLockRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelExitLockRequestMessage message, IProgressConnector progress)
        {
            // Runs in the same LockSync group as InitLock. Only Fdi.FdiException is caught and
            // reported inside ExitResult, not through SetException.
            Start("DeviceModelManager.OnExitLockRequestMessage", ExG.DeviceModel.LockSync, (_) =>
            {
                var exitResult = new ExitResult();
                try
                {
                    UipLockController.ExitLock(message.Node, message.InstanceId);
                    exitResult.ExceptionOccured = false;
                    exitResult.exception = null;
                }
                catch (Fdi.FdiException exception)
                {
                    exitResult.ExceptionOccured = true;
                    exitResult.exception = exception;
                }

                // Send sync FDI result back to UI layer.
                context.SetResult(new FdiDeviceModelSignalResponseMessage<ExitResult>(exitResult));
            });
        }

        /// <summary>
        /// Passes false as the last argument; the delayed-close path in
        /// OnDelayClosingEditContextRequestMessage passes true.
        /// </summary>
        internal void OnCloseEditContextRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelCloseEditContextRequestMessage message, IProgressConnector progress)
        {
            OnCloseEditContextRequestMessage(context, cancellationToken, message, progress, false);
        }

        /// <summary>
        /// Keeps a set of UI instances that ask for edit-context closing to be held back. When the
        /// last of them is removed, the waiting close requests are replayed in FIFO order. Example:
        /// instances X and Y are registered; removing X leaves one, so nothing happens; removing Y
        /// empties the set and the queue drains.
        /// </summary>
        internal void OnDelayClosingEditContextRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, DtmDelayClosingEditContextRequestMessage message, IProgressConnector progress)
        {
            // Skip this implementation if the paramatersWindow is not open after all.
            if (message.DelayRequired)
            {
                // TryAdd ignores a second request for the same instance. The value is unused; the
                // dictionary serves as a concurrent set.
                _DelayClosingEditContextByUiInstances.TryAdd(message.InstanceId, null);
            }
            else
            {
                // Removing an unknown instance does nothing, but the drain below still runs when
                // the set is empty.
                _DelayClosingEditContextByUiInstances.TryRemove(message.InstanceId, out object value);

                // The count is checked again before each dequeue, so registering a new delay
                // during the drain stops it and leaves the remaining requests queued.
                while (_DelayClosingEditContextByUiInstances.Count == 0 && _DelayedClosingEditContexts.TryDequeue(out FdiDeviceModelCloseEditContextRequestMessage request))
                {
                    // Each replayed request gets its own operation, named after the edit context
                    // id, in the SyncCloseDelayedEditContext group.
                    StartManual<DtmResponseMessage>($"DelayedClose-EditContext-{request.EditContextReference.Identifier}", ExG.DeviceModelServices.SyncCloseDelayedEditContext, beginAction: (c, ct) =>
                    {
                        OnCloseEditContextRequestMessage(c, ct, request, null, true);
                    });
                }
            }
            // The request itself is answered at once; the replayed closes run as separate
            // operations.
            context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
        }

        internal void OnLoadUipUserSettingsRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, LoadUipUserSettingsRequestMessage message, IProgressConnector progress)
        {
            // NOTE: it is assumed, that LoadUipUserSettingsRequestMessage is called synchronously from the
            // GUI layer. Thus the response message is returned directly in "operationContext.Result"
            // and no additional functon event is sent.

            List<UserSetting> settings = DatasetManager.ReadUserSettings(message.UipId);

            // The list is copied into an array inside FdiList for the response.
            context.SetResult(new FdiDeviceModelSignalResponseMessage<FdiList<UserSetting>>(new FdiList<UserSetting>(settings.ToArray())));
        }

        internal void OnSaveUipUserSettingsRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, SaveUipUserSettingsRequestMessage message, IProgressConnector progress)
        {
            // NOTE: it is assumed, that SaveUipUserSettingsRequestMessage is called synchronously from the
            // GUI layer. Thus the response message is returned directly in "operationContext.Result"
            // and no additional functon event is sent.
            DatasetManager.WriteUserSettings(message.UipId, message.UserSettings);
            context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
        }

        internal void OnBuiltinCompletionRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelBuiltinCompletionRequestMessage message, IProgressConnector progress)
        {
            // Passes the UI's answer to the builtin dialog support under the transaction id of the
            // waiting dialog.
            this._BuiltinDialogSupport.FireBuiltinCompletion(message.TransactionId, message.Response);
            context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
        }

        public IAsyncResult BeginSubscribe(SubscriptionHandler subscriptionHandler, AsyncCallback callback, object asyncState)
        {
            // The outer Subscriptions-group operation completes only at the end of the chain: the
            // subscription is created first, then the items are added. The items step starts only
            // after the creation step has continued.
            return StartManual("Subscribe", ExG.DeviceModelServices.Subscriptions, operation =>
                {
                    StartCreateSubscription(subscriptionHandler, subscriptionHandler.EditContext).ContinueWith(
                        (currentOperation, previousOperation) =>
                        {
                            // Items are subscribed only inside the continuation, because they are
                            // added to the subscription created in the previous step.
                            StartSubscribe(subscriptionHandler, subscriptionHandler.ItemsToSubscribe).ContinueWith(
                                (dtmOperation, operation1) =>
                                {
                                    operation.SetCompletedWithStateWorkaround();
                                });
                        });
                },
                callback, asyncState);
        }

        public void EndSubscribe(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        public IAsyncResult BeginUnsubscribe(SubscriptionHandler subscriptionHandler, AsyncCallback callback, object asyncState = null)
        {
            // The reverse of BeginSubscribe: items are removed first, then the subscription is
            // deleted, and only then is the outer operation completed.
            return StartManual("Unsubscribe", ExG.DeviceModelServices.Subscriptions, operation =>
            {
                StartUnsubscribe(subscriptionHandler).ContinueWith((currentOperation, previousOperation) =>
                 {
                     StartDeleteSubscription(subscriptionHandler).ContinueWith((dtmOperation, operation1) =>
                     {
                         operation.SetCompletedWithStateWorkaround();
                     });
                 });
            }, callback, asyncState);
        }

        public void EndUnsubscribe(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Same choice as the EditContext overload, made from the handler's edit context.
        /// </summary>
        private DtmOperationExecutionGroup SelectCreateSubscriptionExG(SubscriptionHandler subscriptionHandler)
        {
            return subscriptionHandler.EditContext.IsOnline() ? ExG.DeviceModelServices.SyncCreateSubscriptionOnline : ExG.Exec;
        }


        #region EditContext Tracking
        /// <summary>
        /// Every public member locks on _Map. Nested calls such as Remove calling GetParent take
        /// the same lock again, which Monitor allows on the same thread.
        /// </summary>
        private sealed class ParentEditContexMap
        {
            /// <summary>
            /// The new context is linked into its parent's child list only when the parent itself
            /// is tracked; otherwise only its own entry is added. A duplicate key throws before any
            /// link is made.
            /// </summary>
            public void Add(EditContextReference key, EditContextReference parentEditContextReference)
            {
                var mapEntry = new EditContextMapEntry(parentEditContextReference);
                lock (_Map)
                {
                    _Map.Add(key, mapEntry);

                    if (_Map.ContainsKey(parentEditContextReference))
                    {
                        _Map[parentEditContextReference].ChildEditContexts.Add(key);
                    }
                }
            }

            /// <summary>
            /// Unlinks the context from its parent's child list. The entries of its own children
            /// keep pointing at the removed key. An untracked key throws KeyNotFoundException from
            /// GetParent.
            /// </summary>
            public void Remove(EditContextReference key)
            {
                lock ((_Map))
                {
                    var parentEditContext = GetParent(key);
                    _Map.Remove(key);
                    if (parentEditContext != null && _Map.ContainsKey(parentEditContext))
                    {
                        _Map[parentEditContext].ChildEditContexts.Remove(key);
                    }
                }
            }

            /// <summary>
            /// Clears only the parent link. The entry stays in its former parent's child list if it
            /// was linked there, and the indexer throws for an untracked key.
            /// </summary>
            public void RemoveFromTree(EditContextReference key)
            {
                lock ((_Map))
                {
                    _Map[key].ParentEditContext = null;
                }
            }

            public bool IsChildOfOfflineRoot(EditContext editContext)
            {
                return this.GetParent(new EditContextReference(editContext.Id, editContext.Type)) == EditContextReference.OfflineParameters;
            }

            public bool IsChildOfOnlineRoot(EditContext editContext)
            {
                return this.GetParent(new EditContextReference(editContext.Id, editContext.Type)) == EditContextReference.OnlineParameters;
            }

            /// <summary>
            /// Uses the indexer, so an untracked context throws KeyNotFoundException instead of
            /// returning null.
            /// </summary>
            public EditContextReference GetParent(EditContextReference editContext)
            {
                EditContextReference parentEditContext = null;
                lock (_Map)
                {
                    parentEditContext = _Map[editContext].ParentEditContext;
                }
                return parentEditContext;
            }

            /// <summary>
            /// Walks up the parent links. It returns true at either root marker, and false at a
            /// null parent or at an ancestor missing from the map. Example: D under B under A under
            /// the offline root gives true; after RemoveFromTree(A), the walk from D stops at A's
            /// null parent and gives false.
            /// </summary>
            public bool IsInEditContextTree(EditContextReference editContext)
            {
                if (editContext == EditContextReference.OfflineParameters || editContext == EditContextReference.OnlineParameters)
                    return true;

                var editContextreference = editContext;
                EditContextMapEntry mapEntry;
                lock (_Map)
                {
                    while (editContextreference != null)
                    {
                        if (_Map.TryGetValue(editContextreference, out mapEntry))
                        {
                            var parentEditContext = mapEntry.ParentEditContext;
                            if (parentEditContext == null) return false;

                            if (parentEditContext == EditContextReference.OfflineParameters || parentEditContext == EditContextReference.OnlineParameters)
                                return true;

                            editContextreference = parentEditContext;
                        }
                        else
                        {
                            editContextreference = null;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Follows the first child at each level and returns the leaf it reaches, or null when
            /// the start has no children. Example: A with children [B, C] and B with [D] returns D.
            /// Each step uses the indexer, so an untracked context throws.
            /// </summary>
            public EditContextReference GetAnyClosableChildEditContext(EditContextReference editContext)
            {
                var currentEditContext = editContext;
                EditContextReference returnEditContext = null;
                lock (_Map)
                {
                    while (true)
                    {
                        EditContextMapEntry mapEntry = _Map[currentEditContext];
                        if (mapEntry.ChildEditContexts.Count == 0)
                            break;

                        currentEditContext = mapEntry.ChildEditContexts[0];
                        returnEditContext = currentEditContext; // Pick any child edit context
                    }
                }

                return returnEditContext;
            }

            /// <summary>
            /// Climbs until the parent is null or a root marker and returns the last context below
            /// it. Example: D under B under A under the online root returns A; a context whose
            /// parent is a root returns itself.
            /// </summary>
            public EditContextReference FindRootFunctionEditContext(EditContextReference editContext)
            {
                var currentEditContext = editContext;

                // Find the root edit context
                var parentEditContext = GetParent(editContext);

                while (parentEditContext != null && parentEditContext != EditContextReference.OfflineParameters && parentEditContext != EditContextReference.OnlineParameters)
                {
                    currentEditContext = parentEditContext;
                    parentEditContext = GetParent(currentEditContext);
                }

                return currentEditContext;
            }
            private readonly Dictionary<EditContextReference, EditContextMapEntry> _Map = new Dictionary<EditContextReference, EditContextMapEntry>();

            /// <summary>
            /// ParentEditContext is settable so RemoveFromTree can detach an entry; the child list
            /// is created once and then changed in place.
            /// </summary>
            private sealed class EditContextMapEntry
            {
                public EditContextReference ParentEditContext { get; set; }
                public List<EditContextReference> ChildEditContexts { get; private set; }

                public EditContextMapEntry(EditContextReference parentEditContext)
                {
                    this.ParentEditContext = parentEditContext;
                    this.ChildEditContexts = new List<EditContextReference>();
                }
            }
        }

        /// <summary>
        /// Maps edit contexts to UI instance Guids; every member locks on the dictionary.
        /// </summary>
        private sealed class UiInstanceEditContexMap
        {
            public void Add(EditContextReference key, Guid instanceId)
            {
                lock (_Map)
                {
                    _Map.Add(key, instanceId);
                }
            }

            public void Remove(EditContextReference key)
            {
                lock (_Map)
                {
                    _Map.Remove(key);
                }
            }

            /// <summary>
            /// Linear scan that removes the first match. It returns right after Remove, so
            /// enumeration does not continue over the changed dictionary. Returns null when no
            /// context belongs to the instance.
            /// </summary>
            public EditContextReference GetAndRemoveEditContext(Guid instanceId)
            {
                lock (_Map)
                {
                    foreach (KeyValuePair<EditContextReference, Guid> mapEntry in _Map)
                    {
                        if (mapEntry.Value == instanceId)
                        {
                            _Map.Remove(mapEntry.Key);
                            return mapEntry.Key;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns Guid.Empty when the context is not mapped, because TryGetValue leaves the
            /// out value at its default. EditContextClosed relies on that to tell "no window"
            /// apart.
            /// </summary>
            public Guid GetInstance(EditContextReference editContext)
            {
                Guid instance;
                lock (_Map)
                {
                    _Map.TryGetValue(editContext, out instance);
                }
                return instance;
            }

            private readonly Dictionary<EditContextReference, Guid> _Map = new Dictionary<EditContextReference, Guid>();
        }
        #endregion

        #region DE-LAY-EDCTXT
        private const uint DefaultRequestedUpdateRate = 0;

        /// <summary>
        /// Used as a concurrent set of UI instance Guids that currently hold back edit-context
        /// closing; the values are always null.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _DelayClosingEditContextByUiInstances = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Close requests waiting for the delay set to empty.
        /// OnDelayClosingEditContextRequestMessage replays them in FIFO order.
        /// </summary>
        private readonly ConcurrentQueue<FdiDeviceModelCloseEditContextRequestMessage> _DelayedClosingEditContexts = new ConcurrentQueue<FdiDeviceModelCloseEditContextRequestMessage>();
        #endregion
    }
}
