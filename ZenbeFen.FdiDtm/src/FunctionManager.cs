/*
 * Connects the DTM's user interface to its device model. It keeps a table of DTM functions and
 * their open instances, dispatches each incoming UI request message to a handler chosen by its
 * type, and pushes function lists, state information and data-change events back through
 * FunctionController. Initialize must run before any message arrives, and Release undoes it. Most
 * state changes are queued through Start in the SyncFunctionInfo group. The nested
 * FunctionInfoController owns the indexes, the modal stack and the shared DtmStateInformation.
 * Top-menu layout notifications are cached so they can be sent again with a Review qualifier
 * whenever the GUI turns read-only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.FdiDeviceModel;
using ZenbeFen.FdiDtm.Helpers;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.DeviceModelServices.Managed;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Exceptions;
using JetBrains.Annotations;
using ChangeNotificationData = Fdi.DeviceAccess.ChangeNotificationData;
using SubscriptionId = Fdi.DeviceAccess.SubscriptionId;

namespace ZenbeFen.FdiDtm
{
    internal partial class FunctionManager : DtmServiceComponent, IUserInterfaceConnector, ISlowCommunicationProtectorProvider
    {
        private readonly Lazy<ProductSettings> _ProductSettings;
        private readonly Lazy<ICommunicationProtocolProviderFactory> _CommunicationProtocolProviderFactory;
        /// <summary>
        /// Holds the last unmodified top-menu UID notification for each subscription and client
        /// handle. ChangeNotificationDataPredicate fills it, and
        /// EnqueueUpdateReviewQualifierOnTopMenus replays it when the read-only state may have
        /// changed.
        /// </summary>
        private readonly UidChangeNotificationDataCache _TopMenuUidCache = new UidChangeNotificationDataCache();
        /// <summary>
        /// Written by GetUipInformation and read by AquirePackageLock, so a UIP's info request must
        /// be handled before its Opened message. Only one pending UIP is held, and a second info
        /// request overwrites it. ReleasePackageLock sets it back to null.
        /// </summary>
        private FdiUipInfo _UipToProcess;
        /// <summary>
        /// Lock taken when a UIP window or dialog opens and handed back when it closes; it is null
        /// while no UIP holds one.
        /// </summary>
        private PackageLock _UipPackageLock;
        /// <summary>
        /// These four holders are not readonly because Release sets them to null, so the matching
        /// properties must not be read after Release.
        /// </summary>
        private Lazy<DeviceModelManager> _DeviceModelManager;
        private Lazy<DatasetLockController> _DatasetLockController;
        private Lazy<CommunicationManager> _CommunicationManager;
        private Lazy<IDtmAuditTrail> _DtmAuditTrail;
        private Lazy<ICommunicationProtocolProvider> _CommunicationProtocolProvider;
        /// <summary>
        /// Non-null from BeginSlowCommunicationProtector until EndSlowCommunicationProtector, which
        /// is what makes a second Begin fail. The UI's protector request message completes it.
        /// </summary>
        private ManualDtmOperation<SlowCommunicationProtectorResult> _CurrentSlowCommunicationProtectorOperation;

        /// <summary>
        /// Dependencies arrive as Lazy wrappers, so none is created until a member first reads its
        /// Value. FunctionInfoController and GuiLockCounter receive this instance and reach those
        /// dependencies back through it.
        /// </summary>
        public FunctionManager([Inject] IDtmEnvironment environment, [Inject] Lazy<DeviceModelManager> deviceModelManager,
                               [Inject] Lazy<DatasetLockController> datasetLockController,
                               [Inject] Lazy<IDtmAuditTrail> dtmAuditTrail, [Inject] Lazy<CommunicationManager> communicationManager, [Inject] Lazy<ProductSettings> productSettings,
                               [Inject] Lazy<ICommunicationProtocolProviderFactory> communicationProtocolProviderFactory)
            : base(environment)
        {
            _DeviceModelManager = deviceModelManager;
            _DatasetLockController = datasetLockController;
            _CommunicationManager = communicationManager;
            _DtmAuditTrail = dtmAuditTrail;
            _ProductSettings = productSettings;
            _CommunicationProtocolProviderFactory = communicationProtocolProviderFactory;
            FunctionController = DtmComponent.Functions;
            MessageRouter = new DtmMessageRouter();
            Function = new FunctionInfoController(this);
            GuiLock = new GuiLockCounter(this);
            // The provider is chosen by the active device type's protocol at first access, not at
            // construction. Release checks IsValueCreated so it never builds a provider just to
            // unsubscribe.
            _CommunicationProtocolProvider = new Lazy<ICommunicationProtocolProvider>(() =>
            {
                return _CommunicationProtocolProviderFactory.Value.GetProvider(ActiveDeviceType.Protocol);
            });
        }

        public ProductSettings ProductSettings { get { return _ProductSettings.Value; } }

        public IFunctionController FunctionController { get; }

        public IDtmAuditTrail DtmAuditTrail { get { return _DtmAuditTrail.Value; } }

        private CommunicationManager CommunicationManager { get { return _CommunicationManager.Value; } }
        private DatasetLockController DatasetLockController { get { return _DatasetLockController.Value; } }
        private DeviceModelManager DeviceModelManager { get { return _DeviceModelManager.Value; } }
        private ICommunicationProtocolProvider CommunicationProtocolProvider { get { return _CommunicationProtocolProvider.Value; } }

        private DtmMessageRouter MessageRouter { get; }

        private FunctionInfoController Function { get; }
        public GuiLockCounter GuiLock { get; }

        /// <summary>
        /// Clears the function indexes and message handlers first, then drops the dependency
        /// holders. The process-data handler is detached only when the provider was created, which
        /// Initialize does when it subscribes.
        /// </summary>
        public override void Release()
        {
            Function.Release();
            MessageRouter.Dispose();
            _DeviceModelManager = null;
            _DatasetLockController = null;
            _CommunicationManager = null;
            _DtmAuditTrail = null;

            if (_CommunicationProtocolProvider.IsValueCreated)
            {
                CommunicationProtocolProvider.ProcessDataChanged -= OnProcessDataChanged;
            }

            base.Release();
        }

        public DtmFunction GetFunctionById(int functionId)
        {
            return Function.FindById(functionId);
        }

        public bool AnyModalWindowOpened()
        {
            return Function.AnyModalWindowOpened();
        }

        /// <summary>
        /// Queued in the SyncFunctionInfo group rather than run inline. SetOnlineFunctionAllowed
        /// enables or disables every visible function, refreshes the default function id and
        /// republishes the function list.
        /// </summary>
        public void EnableOnlineFunctions()
        {
            Start("EnableOnlineFunctions", ExG.Function.SyncFunctionInfo, context => Function.SetOnlineFunctionAllowed(true), null);
        }

        /// <summary>
        /// Mirror of EnableOnlineFunctions: online functions become disabled and the default
        /// switches to the offline default id.
        /// </summary>
        public void DisableOnlineFunctions()
        {
            Start("DisableOnlineFunctions", ExG.Function.SyncFunctionInfo, context => Function.SetOnlineFunctionAllowed(false), null);
        }

        /// <summary>
        /// Registers a new instance of the function in the controller and tells the UI to
        /// initialize it with the current state, package information, options and header settings.
        /// For the bus master configuration function it also sends the bus parameters. Any failure
        /// is logged with both ids and rethrown into the queued operation. The context argument is
        /// not used here.
        /// </summary>
        private void OpenFunction(DtmOperationContext context, int functionId, Guid invokeId, Guid? parentInstanceId = null)
        {
            try
            {
                var instance = Function.CreateFunctionInstance(functionId, invokeId, parentInstanceId);

                // ActiveDeviceType is cast to Guid to look up the package information of the
                // active device type.
                var eventMessage = new DtmFunctionInitializeEventMessage(Function.DtmStateInformation, instance.ToFunctionInstanceInfo(Alize),
                    DeviceModelManager.GetPackageInformation((Guid)ActiveDeviceType), DeviceModelManager.GetOptions(), ProductSettings.DtmHeaderSettings);
                FunctionController.SendUiFunctionEvent(eventMessage);

                SendBusMasterConfigurationIfNeeded(instance);
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, "Failed initialize function instance: functionId={0}, invokeId={1}", functionId, invokeId);
                throw;
            }
        }

        /// <summary>
        /// Removes the instance together with any UIP children registered under it. An unknown
        /// invokeId throws from the index lookup, and that exception is logged and rethrown.
        /// </summary>
        private void CloseFunction(DtmOperationContext context, Guid invokeId)
        {
            try
            {
                Function.RemoveFunctionInstance(invokeId);
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, "Failed close function instance: invokeId={0}", invokeId);
                throw;
            }
        }
        /// <summary>
        /// Dispatch goes by the request's runtime type to the handler registered in
        /// InitializeMessageProcessing, and that handler is responsible for completing context.
        /// </summary>
        private void ProcessMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, DtmRequestMessage requestMessage, IProgressConnector progress)
        {
            MessageRouter.Execute(context, cancellationToken, requestMessage, progress);
        }

        /// <summary>
        /// The response is set inside the queued operation after OpenFunction returns, so it is
        /// only produced once the instance is registered.
        /// </summary>
        private void OnEmbeddedGuiFunctionRegistrationRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, EmbeddedGuiFunctionRegistrationRequestMessage requestMessage, IProgressConnector progress)
        {
            Start("OnEmbeddedGuiFunctionRegistrationRequestMessage-Processing", ExG.Function.SyncFunctionInfo, messageContext =>
            {
                OpenFunction(messageContext, requestMessage.FunctionId, requestMessage.InvokeId);
                context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
            }, null);
        }

        /// <summary>
        /// Same pattern for closing: the empty signal response is only set once CloseFunction has
        /// returned.
        /// </summary>
        private void OnEmbeddedGuiFunctionUnregistrationRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, EmbeddedGuiFunctionUnregistrationRequestMessage requestMessage, IProgressConnector progress)
        {
            Start("OnEmbeddedGuiFunctionUnregistrationRequestMessage-Processing", ExG.Function.SyncFunctionInfo, messageContext =>
            {
                CloseFunction(messageContext, requestMessage.InvokeId);
                context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
            }, null);
        }

        /// <summary>
        /// Finds or creates a dynamic function for the requested entity name and window type. It
        /// passes isUip false, so an existing function keeps its label, tooltip and modality. The
        /// result is returned converted with ToFunctionInfo(Alize).
        /// </summary>
        private void OnDtmDynamicFunctionRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, DtmDynamicFunctionRequestMessage requestMessage, IProgressConnector progress)
        {
            Start("OnDtmDynamicFunctionRequestMessage-Processing", ExG.Function.SyncFunctionInfo, contextOnDtmDynamicFunctionRequestMessageProcessing =>
            {
                var result = Function.GetDynamicFunction(requestMessage).ToFunctionInfo(Alize);
                context.SetResult(new FdiDeviceModelSignalResponseMessage<DtmFunctionInfo>(result));
            }, null);
        }

        /// <summary>
        /// Handles UI-engine window open and close notifications. UIP windows and dialogs map to
        /// the dynamic function named by FormatUipEntityName and become function instances. UIP
        /// message boxes only move the GUI lock counter, and other window types are rejected. The
        /// queued work runs first, and the continuation then completes the caller's context,
        /// turning any exception into the response's exception.
        /// </summary>
        public void OnUipProcessingRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, UipProcessingRequestMessage message, IProgressConnector progress)
        {
            Start("UipProcessingRequestMessage-Processing", ExG.Function.SyncFunctionInfo, contextOnUipProcessingRequestMessage =>
            {
                switch (message.WindowType)
                {
                    // These window types are not accepted by this message. The thrown exception
                    // reaches the continuation and is set on the context.
                    case UiEngineWindowType.Window:
                    case UiEngineWindowType.Dialog:
                    case UiEngineWindowType.Method:
                    case UiEngineWindowType.Action:
                        throw new InvalidOperationException("The UipProcessingRequestMessage is not supported for non-UIP windows.");

                    case UiEngineWindowType.UipWindow:
                    case UiEngineWindowType.UipDialog:
                        // The function must already exist under the UIP id plus connection state,
                        // which OnGetUipInfoRequestMessage registers. An online and an offline
                        // opening of the same UIP therefore use two different functions.
                        var entityName = FormatUipEntityName(message.UipId, message.IsOnline);
                        var function = Function.FindByName(entityName)?.ToFunctionInfo(Alize);
                        if (function == null)
                        {
                            throw new InvalidOperationException("Missing FDT function mapping for UIP.");
                        }

                        // The instance id becomes the invokeId key of the function instance, so
                        // the Opened and Closed messages must carry the same value.
                        if (!message.InstanceId.HasValue)
                        {
                            throw new InvalidOperationException("Missing FDT function InstanceId mapping for UIP.");
                        }

                        switch (message.WindowAction)
                        {
                            case UiEngineWindowAction.Opened:
                                // The package lock uses the UIP stored by the preceding info
                                // request, and the audit start is recorded before the instance is
                                // created. The parent instance id links this UIP to its parent, so
                                // closing the parent also removes it.
                                AquirePackageLock();
                                DtmAuditTrail.StartUip(function.Label, message.UipId, message.IsOnline);
                                OpenFunction(contextOnUipProcessingRequestMessage, function.Id, message.InstanceId.Value, message.ParentInstanceId);
                                break;

                            case UiEngineWindowAction.Closed:
                                // The finally makes the audit trail record the finish even when
                                // releasing the lock or removing the instance throws.
                                try
                                {
                                    ReleasePackageLock();
                                    CloseFunction(contextOnUipProcessingRequestMessage, message.InstanceId.Value);
                                }
                                finally
                                {
                                    DtmAuditTrail.FinishUip(function.Label, message.UipId, message.IsOnline);
                                }

                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        break;

                    // Message boxes create no function instance. Each Opened must be matched by a
                    // Closed, because the GUI stays locked while the counter is above zero.
                    case UiEngineWindowType.UipMessageBox:
                        switch (message.WindowAction)
                        {
                            case UiEngineWindowAction.Opened:
                                GuiLock.Increment();
                                break;

                            case UiEngineWindowAction.Closed:
                                GuiLock.Decrement();
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }, null)
            .ContinueWith((previousOperation, contextContinuation) =>
            {
                // Wait surfaces any failure of the queued work. The caller therefore gets either
                // the empty signal response or that exception, never both.
                try
                {
                    previousOperation.Wait();
                    context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
                }
                catch (Exception ex)
                {
                    context.SetException(ex);
                }
            });
        }

        /// <summary>
        /// Example: a UIP id G opened online gives "G." followed by
        /// ConnectionStateConverter.FromBool(true). The same UIP offline gets the other suffix, so
        /// each connection state has its own function entry.
        /// </summary>
        private string FormatUipEntityName(Guid uipId, bool isOnline)
        {
            return string.Format("{0}.{1}", uipId, ConnectionStateConverter.FromBool(isOnline));
        }

        /// <summary>
        /// Looks up the UIP plug-in for the active device type, registers or refreshes the dynamic
        /// function for it, and returns the plug-in info. The info is null when no matching version
        /// exists or the lookup failed.
        /// </summary>
        private void OnGetUipInfoRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, FdiDeviceModelGetUipInfoRequestMessage requestMessage, IProgressConnector progress)
        {
            Start("OnGetUipInfoRequestMessage-Processing", ExG.Function.SyncFunctionInfo, contextOnGetUipInfoRequestMessageProcessing =>
            {
                var uipInfo = GetUipInformation((Guid)ActiveDeviceType, requestMessage.UipId, requestMessage.Label, requestMessage.Help);
                var entityName = FormatUipEntityName(requestMessage.UipId, requestMessage.IsOnline);
                // When no info was found, the label falls back to the plug-in's system label and
                // the window type to UipWindow. isUip defaults to true, so label, tooltip and
                // modality are rewritten on every request.
                Function.GetDynamicFunction(entityName, requestMessage.Label ?? uipInfo?.SystemLabel, requestMessage.Help, (UiEngineWindowType?)uipInfo?.GetWindowType() ?? UiEngineWindowType.UipWindow, requestMessage.IsOnline);

                context.SetResult(new FdiDeviceModelSignalResponseMessage<FdiUipInfo>(uipInfo));
            }, null);
        }

        /// <summary>
        /// Reads the device type, its supported-UIP entry and all stored versions of the UIP from
        /// the database. It then picks the version that matches the supported entry and builds the
        /// plug-in info from it. Any exception, including the one for a missing supported entry, is
        /// logged and turns into a null result. On success the info is also stored in _UipToProcess
        /// for the next package lock.
        /// </summary>
        private FdiUipInfo GetUipInformation(Guid deviceTypeGuid, Guid uipGuid, [CanBeNull] string label, [CanBeNull] string help)
        {
            try
            {
                var dbService = IoC.GetInstance<IDbEngine>();

                DbDeviceType dbDeviceType = dbService.GetDeviceType(deviceTypeGuid);
                DbSupportedUip supportedUip = dbService.GetSupportedUip(deviceTypeGuid, uipGuid);
                IEnumerable<DbUipInformation> foundUipsInformation = dbService.GetDbUipsInformation(uipGuid);

                if (supportedUip == null)
                {
                    throw new InvalidOperationException("Device type must have define at least one SupportedUip item.");
                }

                // Null means no stored version satisfies the supported entry. The method then
                // returns null without touching _UipToProcess.
                DbUipInformation finalUiPluginInformation = UipVersionMatcher.MatchSupportedUipVersion(supportedUip, foundUipsInformation);

                if (finalUiPluginInformation == null)
                {
                    return null;
                }

                // Plug-in assemblies are located under the UIPs folder of the DTM data path. For
                // example, an AssemblyFilePath of A\B.dll becomes DtmDataPath\UIPs\A\B.dll.
                string assemblyPath = Path.Combine(Env.DtmDataPath, "UIPs", finalUiPluginInformation.AssemblyFilePath);

                // UipStyle is parsed by name with Enum.Parse, so a stored style that names no
                // member throws and ends in the catch. The restricted flag is true whenever
                // Restricted holds any value.
                _UipToProcess = new FdiUipInfo(Guid.Parse(finalUiPluginInformation.UipGuid), label, help, assemblyPath, finalUiPluginInformation.UipSystemLabel, dbDeviceType.DeviceTypeName, (UipStyle)Enum.Parse(typeof(UipStyle), finalUiPluginInformation.UipStyle), finalUiPluginInformation.Restricted.HasValue, finalUiPluginInformation.RuntimeName, finalUiPluginInformation.UipVersion);

                return _UipToProcess;
            }
            catch (Exception ex)
            {
                // The logged message is taken from the database-access exception built for ex.
                // That exception is only logged, not thrown.
                Logger.LogError(this, ex, DeviceModelManager.NewDatabaseAccessFailedException(ex).Message);
            }

            return null;
        }

        /// <summary>
        /// Forwards the committing flag to the shared state information, except for dynamic action
        /// instances. An instance id that is not found counts as a non-action and still updates the
        /// flag.
        /// </summary>
        public void SetEditContextCommitting(bool value, Guid instanceId)
        {
            DtmFunctionInstance instance = Function.GetInstance(instanceId);

            var isDynamicAction = instance != null && KnownFunction.IsDynamicAction(instance.Function.Id);
            if (!isDynamicAction)
            {
                Function.SetEditContextCommitting(value);
            }
        }
        /// <summary>
        /// Relies on _UipToProcess set by GetUipInformation; the lock is keyed by the UIP id and
        /// version of that plug-in.
        /// </summary>
        private void AquirePackageLock()
        {
            _UipPackageLock = PackageLock.Acquire(Env, _UipToProcess.UipId, _UipToProcess.UipVersion);
        }

        /// <summary>
        /// Clears both the lock and the pending UIP, so the next UIP opening needs a fresh info
        /// request.
        /// </summary>
        private void ReleasePackageLock()
        {
            PackageLock.Release(_UipPackageLock);
            _UipPackageLock = null;
            _UipToProcess = null;
        }

        /// <summary>
        /// Runs directly on the calling thread rather than through Start. It stores the parameters
        /// in the protocol provider and acknowledges with an empty response.
        /// </summary>
        private void OnSaveBusMasterParametersRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, DtmSaveBusMasterParametersRequestMessage requestMessage, IProgressConnector progress)
        {
            CommunicationProtocolProvider.SetBusMasterParameters(requestMessage.Parameters);
            context.SetResult(DtmSaveBusMasterParametersResponseMessage.Empty);
        }

        /// <summary>
        /// Only the bus master configuration function gets its current parameters pushed right
        /// after it opens.
        /// </summary>
        private void SendBusMasterConfigurationIfNeeded(DtmFunctionInstance functionInstance)
        {
            if (functionInstance.Function.Id == KnownFunction.Id.BusMasterConfiguration)
            {
                var parameters = CommunicationProtocolProvider.GetBusMasterParameters();
                FunctionController.SendUiFunctionEvent(new DtmBusMasterParametersEventMessage(parameters));
            }
        }

        /// <summary>
        /// The event arguments are not inspected. Any process-data change re-reads the whole bus
        /// master parameter set and sends it to the UI.
        /// </summary>
        private void OnProcessDataChanged(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos)
        {
            var parameters = CommunicationProtocolProvider.GetBusMasterParameters();
            FunctionController.SendUiFunctionEvent(new DtmBusMasterParametersEventMessage(parameters));
        }

        /// <summary>
        /// Order matters. Handlers are registered before the function table exists, and the table
        /// build is waited for so Initialize returns with the functions published. Subscribing last
        /// creates the protocol provider that Release later unhooks.
        /// </summary>
        public void Initialize()
        {
            InitializeMessageProcessing();
            Start("Initialize", ExG.Function.SyncFunctionInfo, context => Function.Initialize(), null).Wait();
            CommunicationProtocolProvider.ProcessDataChanged += OnProcessDataChanged;
        }

        private void InitializeMessageProcessing()
        {
            // Most handlers in this first group live in this class; the device-model access
            // messages below are forwarded to DeviceModelManager.
            MessageRouter.Register<DtmDynamicFunctionRequestMessage>(OnDtmDynamicFunctionRequestMessage);
            MessageRouter.Register<FdiDeviceModelGetUipInfoRequestMessage>(OnGetUipInfoRequestMessage);
            MessageRouter.Register<UipProcessingRequestMessage>(OnUipProcessingRequestMessage);
            MessageRouter.Register<DtmSlowCommunicationProtectorRequestMessage>(OnDtmProtocolSpecificProtectorRequestMessage);
            // Reading DeviceModelManager here resolves its lazy holder, so the device model
            // manager is created during Initialize.
            MessageRouter.Register<DtmDelayClosingEditContextRequestMessage>(DeviceModelManager.OnDelayClosingEditContextRequestMessage);
            MessageRouter.Register<EmbeddedGuiFunctionRegistrationRequestMessage>(OnEmbeddedGuiFunctionRegistrationRequestMessage);
            MessageRouter.Register<EmbeddedGuiFunctionUnregistrationRequestMessage>(OnEmbeddedGuiFunctionUnregistrationRequestMessage);

            MessageRouter.Register<FdiDeviceModelCreateSubscriptionRequestMessage>(DeviceModelManager.OnCreateSubscriptionRequestMessage);
            MessageRouter.Register<FdiDeviceModelBrowseRequestMessage>(DeviceModelManager.OnBrowseRequestMessage);
            MessageRouter.Register<FdiDeviceModelSubscribeRequestMessage>(DeviceModelManager.OnSubscribeRequestMessage);
            MessageRouter.Register<FdiDeviceModelUnsubscribeRequestMessage>(DeviceModelManager.OnUnsubscribeRequestMessage);
            MessageRouter.Register<FdiDeviceModelDeleteSubscriptionRequestMessage>(DeviceModelManager.OnDeleteSubscriptionRequestMessage);

            MessageRouter.Register<FdiDeviceModelInvokeActionRequestMessage>(DeviceModelManager.OnInvokeActionRequestMessage);

            MessageRouter.Register<FdiDeviceModelCreateEditContextRequestMessage>(DeviceModelManager.OnCreateEditContextRequestMessage);
            MessageRouter.Register<FdiDeviceModelCommitEditContextRequestMessage>(DeviceModelManager.OnCommitEditContextRequestMessage);
            MessageRouter.Register<FdiDeviceModelCloseEditContextRequestMessage>(DeviceModelManager.OnCloseEditContextRequestMessage);

            MessageRouter.Register<FdiDeviceModelReadRequestMessage>(DeviceModelManager.OnReadRequestMessage);
            MessageRouter.Register<FdiDeviceModelWriteRequestMessage>(DeviceModelManager.OnWriteRequestMessage);

            MessageRouter.Register<FdiDeviceModelBuiltinCompletionRequestMessage>(DeviceModelManager.OnBuiltinCompletionRequestMessage);

            MessageRouter.Register<FdiDeviceModelInitLockRequestMessage>(DeviceModelManager.OnInitLockRequestMessage);
            MessageRouter.Register<FdiDeviceModelExitLockRequestMessage>(DeviceModelManager.OnExitLockRequestMessage);

            MessageRouter.Register<FdiDeviceModelInitDirectAccessRequestMessage>(DeviceModelManager.OnInitDirectAccessRequestMessage);
            MessageRouter.Register<FdiDeviceModelTransferRequestMessage>(DeviceModelManager.OnTransferRequestMessage);
            MessageRouter.Register<FdiDeviceModelExitDirectAccessRequestMessage>(DeviceModelManager.OnExitDirectAccessRequestMessage);

            MessageRouter.Register<SaveUipUserSettingsRequestMessage>(DeviceModelManager.OnSaveUipUserSettingsRequestMessage);
            MessageRouter.Register<LoadUipUserSettingsRequestMessage>(DeviceModelManager.OnLoadUipUserSettingsRequestMessage);

            MessageRouter.Register<DtmSaveBusMasterParametersRequestMessage>(OnSaveBusMasterParametersRequestMessage);
        }

        /// <summary>
        /// Called by GuiLockCounter on the transition from 0 to 1. The change is queued, and
        /// SetGuiLocked then publishes the state and disables every visible function.
        /// </summary>
        private void OnGuiLocked()
        {
            Start("GuiLock.Locked", ExG.Function.SyncFunctionInfo, context => Function.SetGuiLocked(true), null);
        }

        /// <summary>
        /// Called when the counter returns to zero. Unlocking re-enables functions only when no
        /// modal window is open, and online ones only when online functions are allowed.
        /// </summary>
        private void OnGuiUnlocked()
        {
            Start("GuiLock.Unlocked", ExG.Function.SyncFunctionInfo, context => Function.SetGuiLocked(false), null);
        }

        /// <summary>
        /// Wraps the request in a manual operation in the ExecMessage group. The handler chosen by
        /// ProcessMessage completes it, and progress reports go back through progressCallback
        /// together with asyncState.
        /// </summary>
        IAsyncResult IUserInterfaceConnector.BeginProcessMessages(IEnumerable<DtmRequestMessage> requestMessages, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState)
        {
            return StartManual<DtmResponseMessage>("BeginProcessMessages",
                ExG.Function.ExecMessage,
                (context, cancellationToken) =>
                {
                    //This is the only way the IUserInterfaceConnector.BeginProcessMessages can call by this transport type (but there is no checking, so you need to know, your are doing this way!)
                    DtmRequestMessage requestMessage = requestMessages.Single();
                    ProcessMessage(context, cancellationToken, requestMessage, new ProgressConnector<FdtList<DtmResponseMessage>>(progressCallback, asyncState));
                },
                callback,
                asyncState);
        }

        /// <summary>
        /// Cancels the operation identified by the handle; handlers see the request through the
        /// cancellation token passed to them.
        /// </summary>
        void IUserInterfaceConnector.CancelProcessMessages(IAsyncResult asyncResult)
        {
            DtmOperation.Cancel(asyncResult);
        }

        /// <summary>
        /// The transport carries one message per call, so the single response is returned as a
        /// one-element sequence.
        /// </summary>
        IEnumerable<DtmResponseMessage> IUserInterfaceConnector.EndProcessMessages(IAsyncResult asyncResult)
        {
            return new[] { DtmOperation<DtmResponseMessage>.End(asyncResult) };
        }

        /// <summary>
        /// Frame-side counterpart of the embedded GUI registration message. The instance is opened
        /// in a queued operation, with no parent and no response.
        /// </summary>
        void IUserInterfaceConnector.RegisterUserInterface(int functionId, Guid invokeId)
        {
            Start("RegisterUserInterface", ExG.Function.SyncFunctionInfo, context => OpenFunction(context, functionId, invokeId), null);
        }

        void IUserInterfaceConnector.UnregisterUserInterface(Guid invokeId)
        {
            Start("UnregisterUserInterface", ExG.Function.SyncFunctionInfo, context => CloseFunction(context, invokeId), null);
        }

        IEnumerable<Type> IUserInterfaceConnector.KnownMessageTypes => KnownMessages.Types;

        /// <summary>
        /// Entry point for data-change filtering. It passes updateCache true, so every fresh
        /// top-menu notification refreshes the cache.
        /// </summary>
        internal ChangeNotificationData ChangeNotificationDataPredicate(SubscriptionId subscriptionId, ChangeNotificationData changeNotificationData)
        {
            return ChangeNotificationDataPredicate(subscriptionId, changeNotificationData, true);
        }

        /// <summary>
        /// Notification lists are forwarded unchanged to the UI as one callback event per call.
        /// </summary>
        internal void OnDataChangedHandler(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> changeNotificationDatas)
        {
            FunctionController.SendUiFunctionEvent(new FdiDeviceModelDataChangeCallbackEventMessage(subscriptionId, changeNotificationDatas));
        }

        /// <summary>
        /// Replays cached top-menu notifications so the Review qualifier matches the current
        /// read-only state. Entries whose subscription no longer exists in DeviceModelManager are
        /// skipped, and each remaining one is sent as its own single-item event.
        /// </summary>
        public void EnqueueUpdateReviewQualifierOnTopMenus()
        {
            // The subscription keys are cloned into a set, so the membership check below does not
            // touch the live collection.
            var activeSubscriptions = new HashSet<SubscriptionId>(DeviceModelManager.DmsSubscriptions.Clone().Keys);
            foreach (var item in _TopMenuUidCache.CopyToList() //call ToList() to have a copy
                                                 .Where(item => activeSubscriptions.Contains(item.SubscriptionId)))
            {
                // update qualifier on cached values and send the new notification datas
                var changedItem = ChangeNotificationDataPredicate(item.SubscriptionId, item.ChangeNotificationData, false);
                // The cache must keep the raw data, so the Review-marked copy produced above is
                // only sent, never stored.
                OnDataChangedHandler(item.SubscriptionId, new FdiList<ChangeNotificationData>(changedItem));
            }
        }

        /// <summary>
        /// The GUI is read-only when the user is an observer or this DTM does not hold the dataset
        /// lock. For example, a non-observer without the lock still gets a read-only GUI.
        /// </summary>
        internal bool IsGuiReadonly
        {
            get
            {
                return Function.DtmStateInformation.IsUserLevelObserver || !DatasetLockController.HasDatasetLock;
            }
        }

        /// <summary>
        /// True when the UID XML is a menu layout whose NodePath names entity/UID for the function
        /// of any currently open instance. The instances are snapshotted under lock before
        /// matching.
        /// </summary>
        private bool IsTopMenuUid(string uid)
        {
            //Check matches to top menus First
            var allMenuNamePaterns = from instance in Function.GetInstances() select instance.Function.EntityName;
            foreach (var menuNamePattern in allMenuNamePaterns)
            {
                // IgnorePatternWhitespace drops the literal spaces from the pattern, and
                // Singleline lets each ".+" span line breaks. With entity name M, the text must
                // contain an XML declaration, then UidLayoutInformation, then Menu, then
                // NodePath="M/UID", in that order and ignoring case.
                string pattern = string.Format(CultureInfo.InvariantCulture, @"\s* \<\?xml .+ \<UidLayoutInformation .+ \<Menu .+ NodePath \s* = \s* ""{0}/UID""", menuNamePattern);
                if (Regex.IsMatch(uid, pattern, RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns either the incoming notification or a modified copy. The copy is made when the
        /// notification is a top-menu UID and the GUI is read-only, and its XML carries Review true
        /// on every submenu. Status, timestamps, client handle and error info are carried over
        /// unchanged.
        /// </summary>
        private ChangeNotificationData ChangeNotificationDataPredicate(SubscriptionId subscriptionId, ChangeNotificationData changeNotificationData, bool updateCache)
        {
            // Only values that start with an XML declaration are candidates. Null data, a null
            // value or a non-matching value fall through and are returned unchanged.
            if (changeNotificationData?.Value?.Value?.StartWithXmlDeclarationElement() ?? false)
            {
                var uid = (string)changeNotificationData.Value.Value;
                if (IsTopMenuUid(uid))
                {
                    //This is top-menu UID
                    if (updateCache)
                    {
                        // The cache keeps the original notification, not the modified one, so a
                        // later replay can drop the Review qualifier again once the GUI is
                        // writable.
                        _TopMenuUidCache.Update(subscriptionId, changeNotificationData);
                    }

                    if (IsGuiReadonly)
                    {
                        // in case gui is in readonly stete add the Review qualifier to prohibit modifications
                        try
                        {
                            // The namespace manager binds the ns prefix used by the XPath in
                            // AddReviewQualifierToXml to the FDI client namespace.
                            var xmlDoc = new XmlDocument();
                            var xmlNamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
                            xmlNamespaceManager.AddNamespace("ns", "http://fdi.org/2010/client");
                            xmlDoc.LoadXml((string)changeNotificationData.Value.Value);
                            AddReviewQualifierToXml(xmlDoc, xmlNamespaceManager);

                            return new ChangeNotificationData(new Fdi.DataTypes.StringValue(xmlDoc.InnerXml), changeNotificationData.StatusCode, changeNotificationData.SourceTimestamp, changeNotificationData.ServerTimestamp, changeNotificationData.ClientHandle, changeNotificationData.InnerErrorInfo);
                        }
                        catch (Exception)
                        {
                            // the unmodified notification data is returned
                        }
                    }
                }
            }

            return changeNotificationData;
        }

        /// <summary>
        /// Marks every Menu element directly under the layout's Menu/ItemList with a Review element
        /// containing true. Example: an item Menu(Label, Review false) ends as Menu(Label, Review
        /// true), with Review moved to the end.
        /// </summary>
        private void AddReviewQualifierToXml(XmlDocument xmlDoc, XmlNamespaceManager xmlNamespaceManager)
        {
            //add Review to menu
            var itemListNodes = xmlDoc.SelectNodes(@"/ns:UidLayoutInformation/ns:Menu/ns:ItemList", xmlNamespaceManager);
            if (itemListNodes != null)
            {
                foreach (XmlNode itemListNode in itemListNodes)
                {
                    foreach (XmlNode itemNode in itemListNode.ChildNodes)
                    {
                        // Name is compared without a prefix, so this matches menu items in the
                        // default namespace and leaves other children alone.
                        if (itemNode.Name == "Menu")
                        {
                            // Only the first existing Review child is removed before the new one
                            // is appended, so an item that had one Review ends with exactly one.
                            var qualNode = itemNode["Review"];
                            if (qualNode != null)
                            {
                                itemNode.RemoveChild(qualNode);
                            }

                            // The new element is created in the same client namespace, so the
                            // XPath and later readers treat it as part of the layout.
                            var newQualNode = xmlDoc.CreateElement("Review", "http://fdi.org/2010/client");
                            newQualNode.InnerText = "true";
                            itemNode.AppendChild(newQualNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a manual operation that shows the slow-communication protector in the UI. It
        /// stays pending until the UI answers with a protector request message or the operation is
        /// cancelled. Only one may be active, so a second call before EndSlowCommunicationProtector
        /// throws FdtInvalidStateException.
        /// </summary>
        public IAsyncResult BeginSlowCommunicationProtector(SlowCommunicationProtectorArguments slowCommunicationProtectorArguments, AsyncCallback callback, object asyncState = null)
        {
            if (_CurrentSlowCommunicationProtectorOperation != null)
            {
                throw new FdtInvalidStateException("Another protocol specific protector is currently active.");
            }

            var protectorOperation = StartManual<SlowCommunicationProtectorResult>("ProtocolSpecificProtector", ExG.Exec, (operation, cancellationToken) =>
            {
                // A cancel request marks the operation cancelled, and any exception raised while
                // doing so is logged instead of thrown.
                cancellationToken.SetCancelNotificationAction(() => IgnoreAndLogCancelException(operation.Name, operation.SetCancelled));
                // The true flag asks the UI to show the protector; EndSlowCommunicationProtector
                // sends false with null arguments to hide it.
                FunctionController.SendUiFunctionEvent(new DtmSlowCommunicationProtectorEventMessage(slowCommunicationProtectorArguments, true));
            }, callback, asyncState);

            _CurrentSlowCommunicationProtectorOperation = protectorOperation;
            return protectorOperation;
        }

        /// <summary>
        /// The handle argument is not used. The cancel always targets the currently stored
        /// operation and does nothing when none is active.
        /// </summary>
        public void CancelSlowCommunicationProtector(IAsyncResult handle)
        {
            IgnoreAndLogCancelException(_CurrentSlowCommunicationProtectorOperation?.Name, () => _CurrentSlowCommunicationProtectorOperation?.Cancel());
        }

        /// <summary>
        /// Waits for the protector's result. The finally hides the protector and clears the active
        /// operation even when End throws, so a new protector can start afterwards.
        /// </summary>
        public SlowCommunicationProtectorResult EndSlowCommunicationProtector(IAsyncResult handle)
        {
            try
            {
                return DtmOperation<SlowCommunicationProtectorResult>.End(handle);
            }
            finally
            {
                FunctionController.SendUiFunctionEvent(new DtmSlowCommunicationProtectorEventMessage(null, false));
                _CurrentSlowCommunicationProtectorOperation = null;
            }
        }

        /// <summary>
        /// Completes the active protector with the UI's result and acknowledges the message. With
        /// no protector active, only the acknowledgement is sent.
        /// </summary>
        private void OnDtmProtocolSpecificProtectorRequestMessage(ManualDtmOperation<DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, DtmSlowCommunicationProtectorRequestMessage message, IProgressConnector progress)
        {
            _CurrentSlowCommunicationProtectorOperation?.SetResult(message.Result);
            context.SetResult(FdiDeviceModelSignalResponseMessage.Empty);
        }

        private sealed partial class FunctionInfoController : IDtmService
        {
            /// <summary>
            /// Owns the function table, the open instances with their UIP parent links, the modal
            /// stack, and the DtmStateInformation sent to the UI. The generators below give each
            /// window type its own range of dynamic function ids, bounded by KnownFunction's first
            /// and last constants.
            /// </summary>
            private readonly DynamicFunctionIdGenerator _WindowIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicWindowFirst, KnownFunction.Id.DynamicWindowLast);

            private readonly DynamicFunctionIdGenerator _DialogIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicDialogFirst, KnownFunction.Id.DynamicDialogLast);

            private readonly DynamicFunctionIdGenerator _MethodIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicMethodFirst, KnownFunction.Id.DynamicMethodLast);

            private readonly DynamicFunctionIdGenerator _ActionIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicActionFirst, KnownFunction.Id.DynamicActionLast);

            private readonly DynamicFunctionIdGenerator _UipWindowIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicUipWindowFirst, KnownFunction.Id.DynamicUipWindowLast);

            private readonly DynamicFunctionIdGenerator _UipDialogIdGenerator = new DynamicFunctionIdGenerator(KnownFunction.Id.DynamicUipDialogFirst, KnownFunction.Id.DynamicUipDialogLast);
            /// <summary>
            /// Lookup tables by id, entity name, instance id and UIP parent. ByInstance and
            /// UipParentInstanceIds are accessed under a lock on themselves; the other two are
            /// accessed without one.
            /// </summary>
            private readonly FunctionIndex _Index = new FunctionIndex();
            /// <summary>
            /// Open modal instances in opening order. Its length is the GUI lock level, and
            /// RemoveFromModalStack pops from its end.
            /// </summary>
            private readonly LinkedList<DtmFunctionInstance> _ModalStack = new LinkedList<DtmFunctionInstance>();
            /// <summary>
            /// Maps a window type to its id generator. A type without an entry, such as
            /// UipMessageBox, makes the indexer throw KeyNotFoundException.
            /// </summary>
            private readonly Dictionary<UiEngineWindowType, DynamicFunctionIdGenerator> _DynamicIdGenerator;

            /// <summary>
            /// Shared state object sent whole to the UI by SendDtmStateInformationEventMessage. The
            /// Set methods and the monitor callbacks change it in place.
            /// </summary>
            public DtmStateInformation DtmStateInformation { get; }

            /// <summary>
            /// Starts false, so every online function begins disabled until EnableOnlineFunctions
            /// runs.
            /// </summary>
            private bool IsOnlineFunctionAllowed { get; set; }

            /// <summary>
            /// The list of frame-visible function items, plus the default function id, handed to
            /// FunctionController.SetFunctions.
            /// </summary>
            private FunctionInfo FunctionInfo { get; }

            private int DefaultOnlineFunctionId { get; set; }

            private int DefaultOfflineFunctionId { get; set; }

            /// <summary>
            /// Builds the empty function list and the initial state: offline, dataset transaction
            /// closed, GUI unlocked at level 0. The user's observer level and the language are read
            /// from the environment. Both default ids start at About, which Initialize always
            /// registers.
            /// </summary>
            public FunctionInfoController(FunctionManager functionManager)
            {
                FunctionManager = functionManager;
                FunctionInfo = new FunctionInfo
                {
                    FunctionItems = new FdtList<FunctionItem>(),
                };

                _DynamicIdGenerator = new Dictionary<UiEngineWindowType, DynamicFunctionIdGenerator>
                {
                    { UiEngineWindowType.Window, _WindowIdGenerator },
                    { UiEngineWindowType.Dialog, _DialogIdGenerator },
                    { UiEngineWindowType.Method, _MethodIdGenerator },
                    { UiEngineWindowType.Action, _ActionIdGenerator },
                    { UiEngineWindowType.UipWindow, _UipWindowIdGenerator },
                    { UiEngineWindowType.UipDialog, _UipDialogIdGenerator },
                };

                DtmStateInformation = new DtmStateInformation
                {
                    DtmInstanceId = FunctionManager.Env.InstanceId,
                    DtmSystemTag = FunctionManager.DtmComponent.RuntimeInformation.DtmSystemTag,
                    IsUserLevelObserver = FunctionManager.DtmComponent.RuntimeInformation.UserInfo.Level.IsObserver(),
                    IsGuiLocked = false,
                    GuiLockLevel = 0,
                    DatasetTransactionState = DatasetTransactionState.Closed,
                    DeviceConnectionState = DeviceConnectionState.Offline,
                    IsEditContextCommitting = false,
                    DtmLanguage = FunctionManager.Env.DtmLanguage,
                };

                DefaultOnlineFunctionId = KnownFunction.Id.About;
                DefaultOfflineFunctionId = KnownFunction.Id.About;

                IsOnlineFunctionAllowed = false;
            }

            private FunctionManager FunctionManager { get; }

            private IFunctionController FunctionController { get { return FunctionManager.FunctionController; } }

            private GuiLockCounter GuiLock { get { return FunctionManager.GuiLock; } }

            private IDtmLogger Logger { get { return FunctionManager.Logger; } }

            private ILocalizer Alize { get { return FunctionManager.Alize; } }

            private DatasetLockController DatasetLockController { get { return FunctionManager.DatasetLockController; } }

            private CommunicationManager CommunicationManager { get { return FunctionManager.CommunicationManager; } }

            private DeviceModelManager DeviceModelManager { get { return FunctionManager.DeviceModelManager; } }
            private IDeviceModelServices Dms { get { return FunctionManager.DeviceModelManager.Dms; } }

            /// <summary>
            /// Empties the four lookup tables, so FindById, FindByName and GetInstance return null
            /// afterwards.
            /// </summary>
            public void Release()
            {
                _Index.ByEntityName.Clear();
                _Index.ById.Clear();
                _Index.ByInstance.Clear();
                _Index.UipParentInstanceIds.Clear();
            }

            /// <summary>
            /// About is always registered. The other root functions are registered only when the
            /// active license is licensed, first visible with frame items and then again as hidden
            /// copies. The defaults are chosen afterwards, and the whole list is published once.
            /// </summary>
            public void Initialize()
            {
                InitializeFunction(KnownFunction.Template.About);
                // On an unlicensed device only About exists, so both default ids stay About.
                if (DeviceModelManager.ActiveLicenseType.IsLicensed())
                {
                    InitializeRootFunctions(hidden: false, initializeFrameFunction: true);
                    // Example: a root function with template id T is registered a second time as T
                    // + 7000. The copy is not visible, has no ApplicationId and gets no entry in
                    // FunctionItems.
                    InitializeRootFunctions(7000, true, false);
                }

                InitializeDefaultFunction();
                FunctionController.SetFunctions(FunctionInfo);
            }

            /// <summary>
            /// Registers the fixed root set from the KnownFunction templates. The bus master
            /// configuration function is added only for Profibus devices.
            /// </summary>
            private void InitializeRootFunctions(int idOffset = 0, bool hidden = false, bool initializeFrameFunction = true)
            {
                InitializeFunction(KnownFunction.Template.OnlineParametrization, idOffset, hidden, initializeFrameFunction);
                InitializeFunction(KnownFunction.Template.OfflineParametrization, idOffset, hidden, initializeFrameFunction);
                InitializeFunction(KnownFunction.Template.Diagnostic, idOffset, hidden, initializeFrameFunction);
                InitializeFunction(KnownFunction.Template.ProcessVariables, idOffset, hidden, initializeFrameFunction);
                InitializeFunction(KnownFunction.Template.Maintenance, idOffset, hidden, initializeFrameFunction);
                if (FunctionManager.Env.ActiveDeviceType.Protocol == CommunicationProtocol.Profibus)
                {
                    InitializeFunction(KnownFunction.Template.BusMasterConfiguration, idOffset, hidden, initializeFrameFunction);
                }
            }

            /// <summary>
            /// The offline default is taken in the order offline parametrization, bus master
            /// configuration, then the first visible offline function. The online default is taken
            /// in the order online parametrization, process variables, diagnostic, maintenance,
            /// then the first visible online function. When nothing fits, the previous value,
            /// About, stays. Example: a Profibus device without offline parametrization gets bus
            /// master configuration as offline default.
            /// </summary>
            private void InitializeDefaultFunction()
            {
                // Offline
                if (_Index.ById.ContainsKey(KnownFunction.Id.OfflineParametrization))
                {
                    DefaultOfflineFunctionId = KnownFunction.Id.OfflineParametrization;
                }
                else if (_Index.ById.ContainsKey(KnownFunction.Id.BusMasterConfiguration))
                {
                    DefaultOfflineFunctionId = KnownFunction.Id.BusMasterConfiguration;
                }
                else
                {
                    var defaultOffline = _Index.ById.Values.FirstOrDefault(f => !f.IsOnline && f.Visible);
                    if (defaultOffline != null)
                    {
                        DefaultOfflineFunctionId = defaultOffline.Id;
                    }
                }

                // Online
                if (_Index.ById.ContainsKey(KnownFunction.Id.OnlineParametrization))
                {
                    DefaultOnlineFunctionId = KnownFunction.Id.OnlineParametrization;
                }
                else if (_Index.ById.ContainsKey(KnownFunction.Id.ProcessVariables))
                {
                    DefaultOnlineFunctionId = KnownFunction.Id.ProcessVariables;
                }
                else if (_Index.ById.ContainsKey(KnownFunction.Id.Diagnostic))
                {
                    DefaultOnlineFunctionId = KnownFunction.Id.Diagnostic;
                }
                else if (_Index.ById.ContainsKey(KnownFunction.Id.Maintenance))
                {
                    DefaultOnlineFunctionId = KnownFunction.Id.Maintenance;
                }
                else
                {
                    var defaultOnline = _Index.ById.Values.FirstOrDefault(f => f.IsOnline && f.Visible);
                    if (defaultOnline != null)
                    {
                        DefaultOnlineFunctionId = defaultOnline.Id;
                    }
                }

                UpdateDefaultFunction();
            }

            /// <summary>
            /// Turns a template into a registered function. With initializeFrameFunction, a
            /// template whose menu the device lacks is replaced by its first supported fallback
            /// menu, or skipped with a warning. Without it and with the embedded-function offset,
            /// the entity name is copied from the already registered base function, or the template
            /// is skipped if none exists.
            /// </summary>
            private void InitializeFunction(DtmFunction template, int idOffset = 0, bool hidden = false, bool initializeFrameFunction = true)
            {
                var entityName = template.EntityName;
                if (initializeFrameFunction)
                {
                    // If the device doesn't have the menu, check it fallbacks.
                    if (entityName != null && !template.IsEntityNameCustom && !DeviceMenuExist(entityName))
                    {
                        // Example: a template with entity name E and fallbacks F1 and F2, on a
                        // device that has only F2, is registered under F2 and logged as info.
                        var isFallbackSupported = template.FallbackEntityNames?.FirstOrDefault(DeviceMenuExist);
                        if (string.IsNullOrEmpty(isFallbackSupported))
                        {
                            Logger.LogWarning(this, "The menu '{0}' doesn't supported by device.", entityName);
                            return;
                        }

                        Logger.LogInfo(this, "The menu '{0}' doesn't supported by device. The menu '{1}' is used as fallback.", entityName, isFallbackSupported);
                        entityName = isFallbackSupported;
                    }
                }
                else if (idOffset == KnownFunction.IdOffset.EmbeddedFunction)
                {
                    // The lookup uses the unshifted template id, so it needs the base function to
                    // have been registered earlier.
                    if (_Index.ById.TryGetValue(template.Id, out var function))
                    {
                        entityName = function.EntityName;
                    }
                    else
                    {
                        return;
                    }
                }

                // Enabled also requires online functions to be allowed, which is false during
                // initialization. Hidden copies lose their visibility and ApplicationId.
                var instance = new DtmFunction
                {
                    Id = template.Id + idOffset,
                    Label = template.Label,
                    ToolTip = template.ToolTip,
                    IsOnline = template.IsOnline,
                    IsModal = template.IsModal,
                    Enabled = template.Enabled && (!template.IsOnline || IsOnlineFunctionAllowed),
                    Visible = template.Visible && !hidden,
                    ApplicationId = hidden ? null : template.ApplicationId,
                    EntityName = entityName,
                    IsEntityNameCustom = template.IsEntityNameCustom,
                };

                // ById.Add throws on an id that is already registered, so each template id plus
                // offset must be unique.
                InitializeFunctionIndex(instance);

                if (initializeFrameFunction)
                {
                    InitializeFrameFunctionItem(instance);
                }
            }

            /// <summary>
            /// ByEntityName keeps the first function registered for a name, so a later function
            /// with the same entity name can be reached by id only.
            /// </summary>
            private void InitializeFunctionIndex(DtmFunction function)
            {
                _Index.ById.Add(function.Id, function);

                if (function.EntityName != null && !_Index.ByEntityName.ContainsKey(function.EntityName))
                {
                    _Index.ByEntityName.Add(function.EntityName, function);
                }
            }

            /// <summary>
            /// Localizes the function into a UI item through Alize, keeps that item on the
            /// function, and appends it to the list published to the frame.
            /// </summary>
            private void InitializeFrameFunctionItem(DtmFunction function)
            {
                var uiFunction = function.ToUiFunction(Alize);

                function.UiFunction = uiFunction;
                FunctionInfo.FunctionItems.Add(uiFunction);
            }

            /// <summary>
            /// Returns null for a name that was never registered. In this class, only the
            /// initialization passes and GetDynamicFunction add names.
            /// </summary>
            public DtmFunction FindByName(string functionName)
            {
                if (_Index.ByEntityName.TryGetValue(functionName, out var function))
                {
                    return function;
                }

                return null;
            }

            /// <summary>
            /// Searches a function in the FunctionInfo tree and returns it.
            /// </summary>
            /// <param name="functionId">Unique function id.</param>
            /// <returns>DtmFunction sample from the function info tree. Null in case the function was not found.</returns>
            public DtmFunction FindById(int functionId)
            {
                if (_Index.ById.TryGetValue(functionId, out var function))
                {
                    return function;
                }

                return null;
            }

            /// <summary>
            /// Read under the ByInstance lock; returns null for unknown or already removed ids.
            /// </summary>
            public DtmFunctionInstance GetInstance(Guid instanceId)
            {
                lock (_Index.ByInstance)
                {
                    return _Index.ByInstance.TryGetValue(instanceId, out var instance) ? instance : null;
                }
            }

            /// <summary>
            /// Returns a snapshot array, so callers can iterate while instances are added or
            /// removed.
            /// </summary>
            public DtmFunctionInstance[] GetInstances()
            {
                lock (_Index.ByInstance)
                {
                    return _Index.ByInstance.Values.ToArray();
                }
            }

            public bool AnyModalWindowOpened()
            {
                lock (_ModalStack)
                {
                    return _ModalStack.Any();
                }
            }

            /// <summary>
            /// Frame-requested dynamic functions pass isUip false, so a function found by entity
            /// name is returned as it is.
            /// </summary>
            public DtmFunction GetDynamicFunction(DtmDynamicFunctionRequestMessage request)
            {
                return GetDynamicFunction(request.EntityName, request.EntityLabel, request.EntityHelp, request.WindowType, request.Online, false);
            }

            /// <summary>
            /// Reuses the function registered under entityName, or creates a hidden, enabled one
            /// with a fresh id from the window type's range. New functions are modal except for
            /// Window and Action, and a blank label falls back to the localized window-type name.
            /// For UIP calls, the label, tooltip and modality are overwritten every time, and only
            /// UipWindow is non-modal.
            /// </summary>
            public DtmFunction GetDynamicFunction(string entityName, string entityLabel, string entityHelp, UiEngineWindowType windowType, bool isOnline, bool isUip = true)
            {
                // try get previously registered function
                if (!_Index.ByEntityName.TryGetValue(entityName, out var function))
                {
                    // Visible false keeps dynamic functions out of UpdateFunctionEnableStatus,
                    // which only touches visible ones. They also stay out of FunctionItems,
                    // because they never pass through InitializeFrameFunctionItem.
                    function = new DtmFunction
                    {
                        Id = _DynamicIdGenerator[windowType].NewId(),
                        IsOnline = isOnline,
                        IsModal = windowType != UiEngineWindowType.Window && windowType != UiEngineWindowType.Action,
                        Enabled = true,
                        Visible = false,
                        EntityName = entityName,
                        Label = string.IsNullOrWhiteSpace(entityLabel) ? new LazyLocalizedString(alize => windowType.WindowTypeLoc(alize)) : new LazyLocalizedString(_ => entityLabel),
                        ToolTip = new LazyLocalizedString(_ => entityHelp),
                    };

                    InitializeFunctionIndex(function);
                }

                // Unlike the creation branch, a blank UIP label is kept as is rather than replaced
                // by the window-type name.
                if (isUip)
                {
                    function.Label = new LazyLocalizedString(_ => entityLabel);
                    function.ToolTip = new LazyLocalizedString(_ => entityHelp);
                    function.IsModal = !(windowType == UiEngineWindowType.UipWindow);
                }

                return function;
            }

            /// <summary>
            /// Example: while online functions are allowed, the default is DefaultOnlineFunctionId,
            /// such as online parametrization; after DisableOnlineFunctions it becomes the offline
            /// default.
            /// </summary>
            private void UpdateDefaultFunction()
            {
                FunctionInfo.DefaultFunctionId = (IsOnlineFunctionAllowed ? DefaultOnlineFunctionId : DefaultOfflineFunctionId);
            }

            /// <summary>
            /// Stores the flag, sends the state to the UI, then recomputes enablement, so the state
            /// goes out before the function list.
            /// </summary>
            public void SetGuiLocked(bool locked)
            {
                DtmStateInformation.IsGuiLocked = locked;
                SendDtmStateInformationEventMessage();

                UpdateFunctionEnableStatus();
            }

            public void SetOnlineFunctionAllowed(bool allowed)
            {
                IsOnlineFunctionAllowed = allowed;
                UpdateFunctionEnableStatus();
            }

            /// <summary>
            /// Only the state flag changes here; function enablement is not recomputed.
            /// </summary>
            public void SetEditContextCommitting(bool value)
            {
                DtmStateInformation.IsEditContextCommitting = value;
                SendDtmStateInformationEventMessage();
            }

            private void UpdateFunctionEnableStatus()
            {
                // try to search in complete table not all assigned function caused by User Level
                // Because ConnectionState is not Online then related functions are set to disable.
                foreach (var f in _Index.ById.Values.Where(f => f.Visible).ToArray())
                {
                    // A function is enabled only when the GUI is unlocked, no modal window is
                    // open, and it is either offline or online functions are allowed. Example:
                    // with one modal dialog open, every visible function, including offline
                    // parametrization, is disabled.
                    if (DtmStateInformation.IsGuiLocked || AnyModalWindowOpened() || (f.IsOnline && !IsOnlineFunctionAllowed))
                    {
                        f.Disable();
                    }
                    else
                    {
                        f.Enable();
                    }
                }

                // The default id is refreshed and the complete list republished after every
                // recomputation, even when no flag changed.
                UpdateDefaultFunction();
                FunctionController.SetFunctions(FunctionInfo);
            }

            private void SendDtmStateInformationEventMessage()
            {
                FunctionController.SendUiFunctionEvent(new DtmStateInformationEventMessage(DtmStateInformation));
            }

            /// <summary>
            /// Creates the instance for a registered function; an unknown functionId throws from
            /// the ById indexer. An instance is modal when its function is modal or a modal window
            /// is already open, except for dynamic actions. Every instance gets a dataset
            /// transaction monitor, and online ones also a connection monitor. The instance is
            /// indexed before the modal stack and the state are updated.
            /// </summary>
            public DtmFunctionInstance CreateFunctionInstance(int functionId, Guid invokeId, Guid? uipParentInstanceId)
            {
                var function = _Index.ById[functionId];
                var instance = new DtmFunctionInstance
                {
                    Function = function,
                    InstanceId = invokeId,
                    IsModal = (function.IsModal || AnyModalWindowOpened()) && !KnownFunction.IsDynamicAction(functionId),
                };

                // This monitor reports changes to OnDatasetTransactionStateChanged and is closed
                // again in RemoveFunctionInstance.
                instance.DataseTransactionMonitor = DatasetLockController.OpenDatasetTransactionMonitor(OnDatasetTransactionStateChanged);

                if (function.IsOnline)
                {
                    instance.DeviceConnectionMonitor = CommunicationManager.OpenDeviceConnectionMonitor(OnDeviceConnectionStateChanged);
                }

                lock (_Index.ByInstance)
                {
                    _Index.ByInstance.Add(invokeId, instance);
                }

                // Stores the UIP parent link, so RemoveFunctionInstance can find this instance as
                // a child of its parent.
                if (uipParentInstanceId.HasValue)
                {
                    lock (_Index.UipParentInstanceIds)
                    {
                        _Index.UipParentInstanceIds.Add(invokeId, uipParentInstanceId.Value);
                    }
                }

                // Enablement is recomputed only for the first modal instance, when
                // AnyModalWindowOpened switches from false to true. Example: opening a second
                // dialog over a first sets GuiLockLevel to 2 without another update.
                if (instance.IsModal)
                {
                    var shouldUpdate = false;

                    lock (_ModalStack)
                    {
                        _ModalStack.AddLast(instance);
                        DtmStateInformation.GuiLockLevel = _ModalStack.Count;
                        shouldUpdate = _ModalStack.Count == 1;
                    }

                    if (shouldUpdate)
                    {
                        UpdateFunctionEnableStatus();
                    }
                }

                // The instance keeps the lock level at its creation, so a non-modal instance
                // records the level of the modals already open.
                instance.GuiLockLevel = DtmStateInformation.GuiLockLevel;

                // Copies the new monitors' current states into the shared state and sends it if
                // anything changed.
                UpdateDtmStateInformation(instance);

                return instance;
            }

            /// <summary>
            /// Sends the state when the instance is modal, when its connection state differs, when
            /// the dataset transaction state differs, or when the license type returned by
            /// UpdateActiveLicenseType differs. Only a dataset transaction change also triggers the
            /// top-menu Review replay, as OnDatasetTransactionStateChanged does.
            /// </summary>
            private void UpdateDtmStateInformation(DtmFunctionInstance instance)
            {
                var informationChanged = false;
                var licenseChanged = false;

                if (instance.IsModal)
                {
                    informationChanged = true;
                }

                // The connection monitor exists only for online functions, which is why IsOnline
                // is checked first.
                if (instance.Function.IsOnline && !DtmStateInformation.DeviceConnectionState.Equals(instance.DeviceConnectionMonitor.State))
                {
                    DtmStateInformation.DeviceConnectionState = instance.DeviceConnectionMonitor.State;
                    informationChanged = true;
                }

                if (!DtmStateInformation.DatasetTransactionState.Equals(instance.DataseTransactionMonitor.State))
                {
                    DtmStateInformation.DatasetTransactionState = instance.DataseTransactionMonitor.State;
                    informationChanged = true;
                    licenseChanged = true;
                }

                // Runs on every instance creation, so license changes are picked up whenever a
                // function opens.
                var activeLicenseType = FunctionManager.DeviceModelManager.UpdateActiveLicenseType();
                if (!DtmStateInformation.LicenseType.Equals(activeLicenseType))
                {
                    DtmStateInformation.LicenseType = activeLicenseType;
                    informationChanged = true;
                }

                if (informationChanged)
                {
                    SendDtmStateInformationEventMessage();
                }

                if (licenseChanged)
                {
                    FunctionManager.EnqueueUpdateReviewQualifierOnTopMenus();
                }
            }

            /// <summary>
            /// Removes the instance and informs DeviceModelManager and its UIP lock controller. It
            /// pops the instance and anything above it from the modal stack, detaches its direct
            /// UIP children, and closes the monitors of the instance and of those children. An
            /// unknown invokeId throws before anything else changes. Only one level of children is
            /// collected.
            /// </summary>
            public void RemoveFunctionInstance(Guid invokeId)
            {
                DtmFunctionInstance instance;

                lock (_Index.ByInstance)
                {
                    instance = _Index.ByInstance[invokeId];
                    _Index.ByInstance.Remove(invokeId);
                }

                Guid instanceId = instance.InstanceId;
                DeviceModelManager.GuiInstanceClosed(instanceId);
                DeviceModelManager.UipLockController.Cleanup(instanceId);

                if (instance.IsModal)
                {
                    RemoveFromModalStack(instanceId);
                }

                // Locks are taken in the order UipParentInstanceIds, then ByInstance. Children
                // leave ByInstance while the links are still being read, and the links themselves
                // are removed after the loop because the dictionary cannot change during
                // enumeration.
                var childrenInstances = new List<DtmFunctionInstance>();
                lock (_Index.UipParentInstanceIds)
                {
                    foreach (var pair in _Index.UipParentInstanceIds)
                    {
                        if (pair.Value == instanceId)
                        {
                            lock (_Index.ByInstance)
                            {
                                var child = _Index.ByInstance[pair.Key];
                                childrenInstances.Add(child);
                                _Index.ByInstance.Remove(child.InstanceId);
                            }
                        }
                    }

                    // Removes this instance's own link to its parent, if it was itself a UIP
                    // child.
                    if (_Index.UipParentInstanceIds.ContainsKey(instanceId))
                    {
                        _Index.UipParentInstanceIds.Remove(instanceId);
                    }

                    foreach (var child in childrenInstances)
                    {
                        _Index.UipParentInstanceIds.Remove(child.InstanceId);
                    }
                }

                if (instance.Function.IsOnline)
                {
                    // Clearing StateChangedAction before closing detaches this controller's
                    // callback from the monitor.
                    instance.DeviceConnectionMonitor.StateChangedAction = null;
                    CommunicationManager.CloseDeviceConnectionMonitor(instance.DeviceConnectionMonitor);
                }

                // A child's connection monitor is closed when the child's own function is online,
                // because a child's DeviceConnectionMonitor is only set in that case.
                foreach (var child in childrenInstances)
                {
                    if (child.Function.IsOnline)
                    {
                        child.DeviceConnectionMonitor.StateChangedAction = null;
                        CommunicationManager.CloseDeviceConnectionMonitor(child.DeviceConnectionMonitor);
                    }
                }

                // Every instance has a transaction monitor, so the parent's is closed
                // unconditionally, followed by each child's.
                instance.DataseTransactionMonitor.StateChangedAction = null;
                DatasetLockController.CloseDatasetTransactionMonitor(instance.DataseTransactionMonitor);

                foreach (var child in childrenInstances)
                {
                    if (child.IsModal)
                    {
                        RemoveFromModalStack(child.InstanceId);
                    }

                    child.DataseTransactionMonitor.StateChangedAction = null;
                    DatasetLockController.CloseDatasetTransactionMonitor(child.DataseTransactionMonitor);
                }
            }

            /// <summary>
            /// Pops entries from the top until the given instance has been popped, so closing a
            /// modal also removes every modal opened after it. Example: with stack A, B, C,
            /// removing B pops C and B, leaving A and lock level 1. Enablement is recomputed only
            /// when the stack becomes empty, and the state is sent in every case.
            /// </summary>
            private void RemoveFromModalStack(Guid instanceId)
            {
                bool shouldUpdate;

                lock (_ModalStack)
                {
                    if (_ModalStack.Any())
                    {
                        DtmFunctionInstance last = _ModalStack.Last();
                        _ModalStack.RemoveLast();

                        while (instanceId != last.InstanceId)
                        {
                            last = _ModalStack.Last();
                            _ModalStack.RemoveLast();
                        }
                    }

                    DtmStateInformation.GuiLockLevel = _ModalStack.Count;
                    shouldUpdate = _ModalStack.Count == 0;
                }

                if (shouldUpdate)
                {
                    UpdateFunctionEnableStatus();
                }

                SendDtmStateInformationEventMessage();
            }

            /// <summary>
            /// Monitor callbacks are queued in the SyncFunctionInfo group like the other state
            /// changes. The state is sent only when the connection state actually differs.
            /// </summary>
            private void OnDeviceConnectionStateChanged(IDeviceConnectionState deviceConnectionState)
            {
                FunctionManager.Start("OnDeviceConnectionStateChanged", ExG.Function.SyncFunctionInfo, context =>
                {
                    if (!DtmStateInformation.DeviceConnectionState.Equals(deviceConnectionState))
                    {
                        DtmStateInformation.DeviceConnectionState = deviceConnectionState;
                        SendDtmStateInformationEventMessage();
                    }
                }, null);
            }

            /// <summary>
            /// Besides sending the new state, a transaction state change replays the top menus, so
            /// their Review qualifier follows the current read-only state.
            /// </summary>
            private void OnDatasetTransactionStateChanged(DatasetTransactionState datasetTransactionState)
            {
                FunctionManager.Start("OnDatasetTransactionStateChanged", ExG.Function.SyncFunctionInfo, context =>
                {
                    if (DtmStateInformation.DatasetTransactionState != datasetTransactionState)
                    {
                        DtmStateInformation.DatasetTransactionState = datasetTransactionState;
                        SendDtmStateInformationEventMessage();
                        FunctionManager.EnqueueUpdateReviewQualifierOnTopMenus();
                    }
                }, null);
            }

            /// <summary>
            /// ById holds every function, including hidden and dynamic ones. ByInstance maps invoke
            /// ids to open instances, and UipParentInstanceIds maps a child instance id to its
            /// parent's id.
            /// </summary>
            private sealed class FunctionIndex
            {
                public readonly Dictionary<int, DtmFunction> ById = new Dictionary<int, DtmFunction>();
                public readonly Dictionary<string, DtmFunction> ByEntityName = new Dictionary<string, DtmFunction>();

                public readonly Dictionary<Guid, DtmFunctionInstance> ByInstance = new Dictionary<Guid, DtmFunctionInstance>();

                public readonly Dictionary<Guid, Guid> UipParentInstanceIds = new Dictionary<Guid, Guid>();
            }
        }

        /// <summary>
        /// Counts open UIP message boxes and keeps the GUI locked while the count is above zero.
        /// Only the transitions from 0 to 1 and from 1 to 0 reach FunctionManager. Example: two
        /// boxes give counts 1 and 2 on opening; only the first opening locks, and only the close
        /// that brings the count back to 0 unlocks.
        /// </summary>
        public sealed class GuiLockCounter
        {
            private int _GuiLockCounter;

            public GuiLockCounter(FunctionManager functionManager)
            {
                FunctionManager = functionManager;
            }

            private FunctionManager FunctionManager { get; }

            // Check if locked.
            public bool IsLocked()
            {
                // CompareExchange with equal arguments changes nothing and serves as an atomic
                // read of the counter.
                return Interlocked.CompareExchange(ref _GuiLockCounter, 0, 0) > 0;
            }

            public int Increment()
            {
                // Increments the GuiLockCounter and lock the GUI if needed.
                int value = Interlocked.Increment(ref _GuiLockCounter);
                // Interlocked.Increment returns the new value, so exactly one caller sees 1 even
                // when boxes open concurrently.
                if (value == 1)
                {
                    FunctionManager.OnGuiLocked();
                }

                return value;
            }

            public int Decrement()
            {
                // Decrements the GuiLockCounter and unlock the GUI if needed.
                int value = Interlocked.Decrement(ref _GuiLockCounter);
                {
                    // Only a return to exactly zero unlocks; OnGuiUnlocked queues the state change
                    // itself.
                    if (value == 0)
                    {
                        FunctionManager.OnGuiUnlocked();
                    }

                    return value;
                }
            }
        }
        /// <summary>
        /// This class is a thread safe cache for ChangeNotificationData
        /// </summary>
        private sealed class UidChangeNotificationDataCache
        {
            /// <summary>
            /// Keyed by subscription and client handle, so a newer notification for the same item
            /// replaces the older one.
            /// </summary>
            private readonly Dictionary<UidChangeNotificationDataKey, UidChangeNotificationData> _Cache = new Dictionary<UidChangeNotificationDataKey, UidChangeNotificationData>();

            /// <summary>
            /// The item and key are built outside the lock; only the write is locked.
            /// </summary>
            public void Update(SubscriptionId subscriptionId, ChangeNotificationData changeNotificationData)
            {
                var item = new UidChangeNotificationData(subscriptionId, changeNotificationData);
                var key = new UidChangeNotificationDataKey(item);
                lock (_Cache)
                {
                    _Cache[key] = item;
                }
            }

            /// <summary>
            /// Returns a copy taken under the lock, so callers can send events without holding it.
            /// </summary>
            public List<UidChangeNotificationData> CopyToList()
            {
                lock (_Cache)
                {
                    return _Cache.Values.ToList();
                }
            }

            /// <summary>
            /// Equality compares the subscription id and the client handle only; the notification
            /// data is ignored.
            /// </summary>
            private sealed class UidChangeNotificationDataKey : IEquatable<UidChangeNotificationDataKey>
            {
                private readonly SubscriptionId _SubscriptionId;
                private readonly uint _ClientHandle;

                public UidChangeNotificationDataKey(UidChangeNotificationData item)
                {
                    _SubscriptionId = item.SubscriptionId;
                    _ClientHandle = item.ChangeNotificationData.ClientHandle;
                }

                public bool Equals(UidChangeNotificationDataKey other)
                {
                    if (ReferenceEquals(null, other))
                    {
                        return false;
                    }

                    if (ReferenceEquals(this, other))
                    {
                        return true;
                    }

                    return _SubscriptionId.Equals(other._SubscriptionId) && _ClientHandle == other._ClientHandle;
                }

                public override bool Equals(object obj)
                {
                    if (ReferenceEquals(null, obj))
                    {
                        return false;
                    }

                    if (ReferenceEquals(this, obj))
                    {
                        return true;
                    }

                    return obj is UidChangeNotificationDataKey && Equals((UidChangeNotificationDataKey)obj);
                }

                public override int GetHashCode()
                {
                    unchecked
                    {
                        // Example: a subscription hash of 1 and a client handle of 5 give 397 XOR
                        // 5 = 392. unchecked lets the multiplication wrap instead of throwing in
                        // checked builds.
                        return (_SubscriptionId.GetHashCode() * 397) ^ (int)_ClientHandle;
                    }
                }

                /// <summary>
                /// These operators call the static object.Equals, which handles nulls and then uses
                /// the overridden Equals.
                /// </summary>
                public static bool operator ==(UidChangeNotificationDataKey left, UidChangeNotificationDataKey right)
                {
                    return Equals(left, right);
                }

                public static bool operator !=(UidChangeNotificationDataKey left, UidChangeNotificationDataKey right)
                {
                    return !Equals(left, right);
                }
            }
        }

        /// <summary>
        /// Immutable pair of a subscription id and the raw notification that the cache stores.
        /// </summary>
        private sealed class UidChangeNotificationData
        {
            public UidChangeNotificationData(SubscriptionId subscriptionId, ChangeNotificationData changeNotificationData)
            {
                SubscriptionId = subscriptionId;
                ChangeNotificationData = changeNotificationData;
            }

            [NotNull]
            public SubscriptionId SubscriptionId { get; }

            [NotNull]
            public ChangeNotificationData ChangeNotificationData { get; }
        }
    }
}
