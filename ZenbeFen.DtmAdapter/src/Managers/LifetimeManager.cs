/*
 * Runs the adapter's lifecycle (language, environment, new or loaded dataset, configuration, save,
 * release) on top of DtmStateMachine. Most public entry points first ask the state machine for a
 * transition and do their work inside it or only after it is accepted. Load and InitNew set
 * Env.CreationMode and the active device type configuration. Environment later reports errors that
 * Load queued, and Config branches on CreationMode to initialise DtmMain with either fresh or
 * loaded data. The collaborating managers are held lazily, so Release can skip any that were never
 * created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Managers.CatalogManagement;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.DtmAdapter.StateMaschine.Extensions;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using Fdt.Dtm.Network;
using Fdt.Frame.Storage;

namespace ZenbeFen.DtmAdapter.Managers
{
    /// <summary>
    /// Wraps every collaborating manager in a Lazy, so a manager is resolved only on first use
    /// through its property. Release then skips those whose Lazy was never evaluated.
    /// </summary>
    internal sealed class LifetimeManager : DtmAdapterServiceComponent
    {
        /// <summary>
        /// Messages queued by Load when persistency data cannot be deserialized or its device type
        /// is missing from the catalog. EnvironmentAction sends each one out through
        /// OutgoingEventManager.OnErrorMessage.
        /// </summary>
        private readonly List<string> _DelayedErrors;
        /// <summary>
        /// Lazy handles read through the matching properties below; Release checks IsValueCreated
        /// on most of them.
        /// </summary>
        private readonly Lazy<ProgressManager> _ProgressManager;
        private readonly Lazy<ParameterManager> _ParameterManager;
        private readonly Lazy<FunctionManager> _FunctionManager;
        private readonly Lazy<CatalogManager> _CatalogManager;
        private readonly Lazy<ChannelManager> _ChannelManager;
        private readonly Lazy<DocumentationManager> _DocumentationManager;
        private readonly Lazy<CommunicationManager> _CommunicationManager;
        private readonly Lazy<IOutgoingEventManager> _OutgoingEventManager;
        private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;
        private readonly Lazy<IGuiNotificationController> _GuiNotificationController;
        /// <summary>
        /// Label taken from the SystemGuiLabel XML passed to SetSystemGuiLabel. While it is
        /// non-null, it overrides any label passed to SetDtmSystemGuiLabel without force.
        /// </summary>
        private string _Fdt121SystemGuiLabel;

        /// <summary>
        /// Only stores the Lazy handles, so building this manager resolves none of the other
        /// managers.
        /// </summary>
        public LifetimeManager(
            [Inject] IDtmAdapterEnvironment env,
            [Inject] Lazy<ProgressManager> progressManager,
            [Inject] Lazy<ParameterManager> parameterManager,
            [Inject] Lazy<FunctionManager> functionManager,
            [Inject] Lazy<CatalogManager> catalogManager,
            [Inject] Lazy<CommunicationManager> communicationManager,
            [Inject] Lazy<DocumentationManager> documentationManager,
            [Inject] Lazy<IOutgoingEventManager> outgoingEventManager,
            [Inject] Lazy<IOutgoingCallManager> outgoingCallManager,
            [Inject] Lazy<IGuiNotificationController> guiNotificationController,
            [Inject] Lazy<ChannelManager> channelManager)
            : base(env)
        {
            _ProgressManager = progressManager;
            _ParameterManager = parameterManager;
            _FunctionManager = functionManager;
            _CatalogManager = catalogManager;
            _CommunicationManager = communicationManager;
            _DocumentationManager = documentationManager;
            _OutgoingEventManager = outgoingEventManager;
            _OutgoingCallManager = outgoingCallManager;
            _GuiNotificationController = guiNotificationController;
            _ChannelManager = channelManager;
            _DelayedErrors = new List<string>();
            _Fdt121SystemGuiLabel = null;
        }

        /// <summary>
        /// Returns false without changing anything if the SetLanguage transition is rejected.
        /// Otherwise it records the language id and applies the detected language. Any exception is
        /// logged and makes the result false.
        /// </summary>
        public bool SetLanguage(int languageId)
        {
            bool success = DtmStateMachine.TryDoTransition(DtmSignal.SetLanguage, (object)null);
            if (!success)
            {
                return false;
            }

            try
            {
                string language = DtmLocalization.DetectDtmLanguage(Env, languageId, true);
                // Setting FrameLanguageId makes Load skip restoring the language from the
                // persisted dataset, because Load does that only while FrameLanguageId has no
                // value.
                Env.FrameLanguageId = languageId;
                if (ParameterManager.IsDatasetCreatedOrLoaded)
                {
                    ParameterManager.Dataset.LanguageId = languageId;
                }
                else
                {
                    // With no dataset yet, only the PendingLanguageId flag is set here; the id
                    // itself reaches the dataset elsewhere.
                    ParameterManager.PendingLanguageId = true;
                }
                ApplyLanguageChange(language);
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, string.Format("Instance {0}, Error during SetLanguage()", ((IDtmServiceEnvironment)Env).InstanceId));
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Has three outcomes. An unchanged language does nothing. Before DtmMain exists, the
        /// language is only stored, and ConfigAction later puts it into the init data. In
        /// Configured state with no active functions, DtmMain is restarted synchronously; in any
        /// other case the change is only logged.
        /// </summary>
        private void ApplyLanguageChange(string language)
        {
            if (((IDtmServiceEnvironment)Env).DtmLanguage == language)
            {
                return;
            }

            if (!Env.IsDtmMainCreated)
            {
                ((IDtmServiceEnvironment)Env).DtmLanguage = language;
                return;
            }

            if (DtmStateMachine.CurrentState == DtmState.Configured && !FunctionManager.HasActiveFunctions)
            {
                Logger.LogInfo(this, "Language change detected. Restarting FDT2 DTM to apply language change.");
                // The restart follows the LoadedFromPersistence branch of ConfigAction: events are
                // unregistered before the release, DtmMain is reinitialised with init data
                // carrying the new language, and the current dataset is reloaded. The label, the
                // configured flag and event registration are then restored. Wait blocks the caller
                // until the Startup operation finishes.
                Start("RestartFDT2DTM", ExG.Core.Startup, (DtmOperationContext context, DtmOperationCancellationToken token) =>
                {
                    Logger.LogInfo(this, "Restarting FDT2 DTM");
                    UnregisterForDtmMainEvents();
                    IAsyncResult releaseHandle = DtmMain.BeginRelease(true, null, null, null);
                    DtmMain.EndRelease(releaseHandle);
                    Env.ResetDtmMain();
                    ((IDtmServiceEnvironment)Env).DtmLanguage = language;
                    string initData = new DtmInitData { DtmLanguage = language }.SerializeDataContractToJson();
                    DtmMain.Init(((IDtmServiceEnvironment)Env).DtmRootPath, initData, ((IDtmServiceEnvironment)Env).DtmSystemTag, ((IDtmAdapterServiceEnvironment)Env).UserInformation.UserInfo, Frame);
                    DtmMain.LoadData((Guid)Env.ActiveDeviceType, (IDataset)ParameterManager.Dataset.DatasetStore);
                    // The dataset tag is only a fallback here; a label stored by SetSystemGuiLabel
                    // still takes precedence.
                    SetDtmSystemGuiLabel(ParameterManager.Dataset.Tag, false);
                    DtmStateMachine.IsFdt2StateConfiguredReached = true;
                    RegisterForDtmMainEvents();
                    Logger.LogInfo(this, "Restarting FDT2 DTM finished.");
                }, (AsyncCallback)null, null, (Action<DtmOperation>)null, (DtmOperationThreadType?)null, (DtmOperationExecutionType?)null).Wait();
                return;
            }

            Logger.LogInfo(this, "Cannot apply the '{0}' language as DTM is not in configured state or any UI functions are open. Please restart the DTM to apply language change.", language);
        }

        /// <summary>
        /// Needs no state transition and always returns true. It stores the flag on Env and
        /// notifies the GUI side.
        /// </summary>
        public bool PrivateDialogEnabled(bool enabled)
        {
            Env.PrivateDialogEnabled = enabled;
            GuiNotificationController.SendDtmEventMessage(new DtmPrivateDialogEnabledEventMessage(enabled));
            return true;
        }

        /// <summary>
        /// Returns false, keeping the previous label, if the string is null or not well-formed XML.
        /// If the root has no SystemGuiLabel child in the label namespace, or that child lacks the
        /// systemGuiLabel attribute in the data types namespace, the null-conditional chain stores
        /// null and the method still returns true.
        /// </summary>
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            try
            {
                XNamespace dataTypesNamespace = "x-schema:FDTDataTypesSchema.xml";
                XNamespace labelNamespace = "x-schema:DTMSystemGuiLabelSchema.xml";
                XDocument document = XDocument.Parse(systemGuiLabel);
                _Fdt121SystemGuiLabel = document?.Root?.Element(labelNamespace + "SystemGuiLabel")?.Attribute(dataTypesNamespace + "systemGuiLabel")?.Value;
            }
            catch
            {
                return false;
            }

            DtmState state = DtmStateMachine.CurrentState;
            // Before Config (Running: after InitNew, or after Load and Environment) the label is only
            // stored; Config starts DtmMain and applies the stored value through SetDtmSystemGuiLabel.
            if (state == DtmState.Running)
            {
                return true;
            }

            // In every state other than Running, the stored value is pushed to DtmMain at once;
            // passing it as the label also makes it the fallback.
            SetDtmSystemGuiLabel(_Fdt121SystemGuiLabel, false);
            return true;
        }

        /// <summary>
        /// Chooses the label in this order: with force the given label replaces the stored one,
        /// otherwise a non-null stored label wins and the argument is only a fallback. For example,
        /// stored "Pump 1" with a call of "Tag7" yields "Pump 1", and stored null with a call of ""
        /// yields a single space. The result goes to DtmMain and to the GUI.
        /// </summary>
        public void SetDtmSystemGuiLabel(string label, bool force = false)
        {
            if (force)
            {
                _Fdt121SystemGuiLabel = label;
            }
            label = _Fdt121SystemGuiLabel ?? label;
            if (string.IsNullOrEmpty(label))
            {
                // DtmMain and the GUI never receive a null or empty label from this method.
                label = " ";
            }
            DtmMain.DtmSystemGuiLabel = label;
            GuiNotificationController.SendDtmSystemGuiLabelUpdate(label);
        }

        /// <summary>
        /// Load runs before the SetEnvironment transition, so CreationMode and the delayed errors
        /// are already set when EnvironmentAction reads them. A null persistentData skips Load, as
        /// for a new instance.
        /// </summary>
        public bool Environment(byte[] persistentData, string frameInfo)
        {
            bool success = false;
            if (persistentData != null)
            {
                Load(persistentData);
            }

            // success is written inside the transition action. It is forced to false if the
            // transition is rejected, and an exception thrown by the action is logged and also
            // yields false.
            if (!DtmStateMachine.TryDoTransition(DtmSignal.SetEnvironment, () =>
            {
                try
                {
                    success = EnvironmentAction();
                }
                catch (Exception ex)
                {
                    Logger.LogError(this, ex, "Error by calling Environment(2)()");
                    success = false;
                }
            }, null))
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Sends every queued Load error to the outgoing event manager first, then fails only for
        /// the two failed-load creation modes. CreatedNew, LoadedFromPersistence, or no Load at all
        /// return true.
        /// </summary>
        private bool EnvironmentAction()
        {
            if (_DelayedErrors.Count > 0)
            {
                foreach (string error in _DelayedErrors)
                {
                    OutgoingEventManager.OnErrorMessage(error);
                }
            }

            if (Env.CreationMode == CreationMode.LoadingFromPersistenceFailed)
            {
                return false;
            }
            if (Env.CreationMode == CreationMode.LoadedFromPersistenceNotFoundInCatalog)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the deviceType XML into an EddGuid, where Empty means the parse failed. That
        /// failure is logged, and false is returned even though the Initialize transition was
        /// accepted. On success, InitNew resolves the catalog configuration, sets up the protocol
        /// provider and creates a dataset; Config depends on the CreatedNew mode set here.
        /// </summary>
        public bool InitNew(string deviceType)
        {
            bool success = false;
            if (!DtmStateMachine.TryDoTransition(DtmSignal.Initialize, () =>
            {
                try
                {
                    string parseError;
                    EddGuid deviceTypeId = DtmDeviceTypeElement.Parse(deviceType, out parseError);
                    if (deviceTypeId != EddGuid.Empty)
                    {
                        // Assigned first because the next line reads the configuration's
                        // BusCategories back from Env.
                        Env.ActiveDeviceTypeConfiguration = CatalogManager.GetDeviceTypeConfiguration(deviceTypeId);
                        ((IServiceFactory)IoC).GetInstance<IDtmAdapterCommunicationProtocolProviderFactory>().InitializeProvider(Env.ActiveDeviceType.Protocol, ((TypeConfiguration)Env.ActiveDeviceTypeConfiguration).BusCategories, Logger);
                        // CreationMode is set before CreateDataset, so if CreateDataset throws,
                        // the mode stays CreatedNew while InitNew returns false.
                        Env.CreationMode = CreationMode.CreatedNew;
                        ParameterManager.CreateDataset(Env.ActiveDeviceType);
                        success = true;
                    }
                    else
                    {
                        Logger.LogError(this, "Error by calling InitNew(). The 'deviceType' XML document parsing failed: {0}", parseError);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(this, ex, "Error by calling InitNew()");
                }
            }, null))
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// The result is ConfigAction's value, or false if the Configure transition is rejected.
        /// </summary>
        public bool Config(string userInfo)
        {
            bool success = false;
            if (!DtmStateMachine.TryDoTransition(DtmSignal.Configure, () =>
            {
                success = ConfigAction(userInfo);
            }, null))
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// The init data is built from the DtmLanguage current at call time. An unreadable user
        /// information document falls back to UnknownObserver and makes the result false, yet
        /// initialisation still continues. Any CreationMode other than CreatedNew or
        /// LoadedFromPersistence, such as either failed load, returns false without touching
        /// DtmMain. Exceptions are logged and also reported through OnErrorMessage.
        /// </summary>
        private bool ConfigAction(string userInfo)
        {
            bool success = true;
            string initData = new DtmInitData { DtmLanguage = ((IDtmServiceEnvironment)Env).DtmLanguage }.SerializeDataContractToJson();
            try
            {
                string parseError;
                FdtUserInformation userInformation = FdtUserInformationDocument.FromXml(userInfo, out parseError);
                if (parseError != null)
                {
                    Logger.LogWarning(this, "Parsing of 'FDTUserInformation' document failed: {0}. Continue execution as Observer.", parseError);
                    userInformation = FdtUserInformation.UnknownObserver;
                    // Config can therefore return false while DtmMain has still been initialised
                    // and run.
                    success = false;
                }
                ((IDtmAdapterServiceEnvironment)Env).UserInformation = userInformation;

                if (Env.CreationMode == CreationMode.CreatedNew)
                {
                    DtmMain.Init(((IDtmServiceEnvironment)Env).DtmRootPath, initData, ((IDtmServiceEnvironment)Env).DtmSystemTag, userInformation.UserInfo, Frame);
                    DtmMain.InitData((Guid)Env.ActiveDeviceType, (IDataset)ParameterManager.Dataset.DatasetStore);
                    // A new dataset takes its tag from the device type's identity name, and that
                    // tag then serves as the fallback system GUI label.
                    ParameterManager.Dataset.Tag = ((TypeConfiguration)Env.ActiveDeviceTypeConfiguration).Identity.Name;
                    SetDtmSystemGuiLabel(ParameterManager.Dataset.Tag, false);
                    // Runs as a Startup operation and is waited on. Configuration must end before
                    // the configured flag is set and Run is called. The active protocols are then
                    // set and events are registered last.
                    Start("configureDataset", ExG.Core.Startup, (DtmOperationContext context, DtmOperationCancellationToken token) =>
                    {
                        IAsyncResult configurationHandle = DtmMain.BeginConfiguration(ProgressManager.ProgressCallback, null, null);
                        DtmMain.EndConfiguration(configurationHandle);
                        DtmStateMachine.IsFdt2StateConfiguredReached = true;
                        DtmMain.Run();
                        INetworkData networkData = DtmMain.NetworkData;
                        // The active protocol list always holds exactly one entry: the bus
                        // category of the provider's default protocol.
                        var activeProtocols = new FdtList<BusCategory>();
                        activeProtocols.Add(Env.ActiveProtocolProvider.ToBusCategory(Env.ActiveProtocolProvider.DefaultProtocolId));
                        networkData.ActiveProtocols = activeProtocols;
                        RegisterForDtmMainEvents();
                    }, (AsyncCallback)null, null, (Action<DtmOperation>)null, (DtmOperationThreadType?)null, (DtmOperationExecutionType?)null).Wait();
                }
                else if (Env.CreationMode == CreationMode.LoadedFromPersistence)
                {
                    DtmMain.Init(((IDtmServiceEnvironment)Env).DtmRootPath, initData, ((IDtmServiceEnvironment)Env).DtmSystemTag, userInformation.UserInfo, Frame);
                    DtmMain.LoadData((Guid)Env.ActiveDeviceType, (IDataset)ParameterManager.Dataset.DatasetStore);
                    SetDtmSystemGuiLabel(ParameterManager.Dataset.Tag, false);
                    DtmStateMachine.IsFdt2StateConfiguredReached = true;
                    RegisterForDtmMainEvents();
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, "Error by calling Config()");
                success = false;
                OutgoingEventManager.OnErrorMessage(ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Called only after DtmMain has been initialised, in ConfigAction and in the language
        /// restart.
        /// </summary>
        private void RegisterForDtmMainEvents()
        {
            FunctionManager.RegisterForDtmMainEvents();
            ParameterManager.RegisterForDtmMainEvents();
        }

        /// <summary>
        /// Used by the language restart before DtmMain is released.
        /// </summary>
        private void UnregisterForDtmMainEvents()
        {
            FunctionManager.UnregisterForDtmMainEvents();
            ParameterManager.UnregisterForDtmMainEvents();
        }

        /// <summary>
        /// Does no work besides the transition; returns true only if PrepareToDelete was accepted.
        /// </summary>
        public bool PrepareToDelete()
        {
            bool success = false;
            if (!DtmStateMachine.TryDoTransition(DtmSignal.PrepareToDelete, () =>
            {
                success = true;
            }, null))
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Inside the transition, a failure to close active functions ends the action with false.
        /// With a DtmMain, release happens in two ShutDown operations, and the result of the second
        /// becomes the return value. Without a DtmMain, there is nothing to release and the result
        /// is true. On success, OnPreparedToRelease is queued without waiting, so the event can
        /// arrive after this method returns.
        /// </summary>
        public bool PrepareToRelease()
        {
            Logger.LogInfo(this, "--> PrepareToRelease()");
            IAsyncResult handleReleaseDtm = null;
            bool result = false;

            if (!DtmStateMachine.TryDoTransition(DtmSignal.PrepareToRelease, () =>
            {
                if (!FunctionManager.CloseAllActiveFunctions())
                {
                    return;
                }

                if (Env.IsDtmMainCreated)
                {
                    // The manual operation completes only when DtmMain's release callback calls
                    // SetCompletedWithStateWorkaround, not when this delegate returns.
                    // handleReleaseDtm is set here and read by EndReleaseDtm.
                    StartManual("BeginReleaseDtm", ExG.Core.ShutDown, (ManualDtmOperation context, DtmOperationCancellationToken token) =>
                    {
                        FunctionManager.ReleaseBeforeDtmMain();
                        ParameterManager.ReleaseBeforeDtmMain();
                        handleReleaseDtm = DtmMain.BeginRelease(true, null, handle =>
                        {
                            context.SetCompletedWithStateWorkaround();
                        }, null);
                    }, (AsyncCallback)null, null, (Action<ManualDtmOperation>)null, (DtmOperationThreadType?)null, (DtmOperationExecutionType?)null, false);

                    // GetResult blocks for the boolean. The listed FDT and
                    // InvalidOperationException failures are logged and turned into false, and any
                    // other exception is logged and rethrown.
                    result = Start<bool>("EndReleaseDtm", ExG.Core.ShutDown, (DtmOperationContext operation, DtmOperationCancellationToken previousOperation) =>
                    {
                        try
                        {
                            DtmMain.EndRelease(handleReleaseDtm);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            if (ex is FdtOperationFailedException || ex is FdtInvalidStateException || ex is InvalidOperationException)
                            {
                                Logger.LogError(this, ex, ex.Message);
                            }
                            else if (ex is FdtInvalidReferenceException || ex is FdtCommitTransactionFailedException)
                            {
                                Logger.LogError(this, ex, ex.Message);
                            }
                            else
                            {
                                Logger.LogError(this, ex, "Unhandled exception about to rethrow");
                                throw;
                            }
                            return false;
                        }
                    }, (AsyncCallback)null, null, (Action<DtmOperation<bool>>)null, (DtmOperationThreadType?)null, (DtmOperationExecutionType?)null).GetResult();
                }
                else
                {
                    result = true;
                }

                if (result)
                {
                    // Waits for all operations whose group name is not ShutDown, so it does not
                    // wait for itself, then raises the prepared-to-release event.
                    Start("OnPreparedToRelease", ExG.Core.ShutDown, (DtmOperationContext context) =>
                    {
                        AsyncOperation.WaitAll(name => name != ExG.Core.ShutDown.Name);
                        OutgoingEventManager.OnPreparedToRelease();
                    }, (AsyncCallback)null, null, (Action<DtmOperation>)null, (DtmOperationThreadType?)null, (DtmOperationExecutionType?)null);
                }
            }, null))
            {
                result = false;
            }

            Logger.LogInfo(this, "<-- PrepareToRelease({0})", result);
            return result;
        }

        /// <summary>
        /// Errors are not returned here. They go into _DelayedErrors and CreationMode, and
        /// Environment reports them. An InvalidStateException is swallowed silently and other
        /// exceptions are logged. The transition's result is ignored.
        /// </summary>
        public void Load(byte[] bytes)
        {
            try
            {
                DtmStateMachine.TryDoTransition(DtmSignal.LoadPersistency, () =>
                {
                    DtmDataset dataset = LoadAction(bytes);
                    if (dataset == null)
                    {
                        _DelayedErrors.Add("Error loading persistency data.");
                        Env.CreationMode = CreationMode.LoadingFromPersistenceFailed;
                        return;
                    }

                    // The dataset is kept even if the catalog lookup below fails.
                    ParameterManager.SetDataset(dataset);
                    // A language already set by SetLanguage wins over the one stored in the
                    // dataset.
                    if (!Env.FrameLanguageId.HasValue)
                    {
                        ((IDtmServiceEnvironment)Env).DtmLanguage = DtmLocalization.DetectDtmLanguage(Env, ParameterManager.Dataset.LanguageId, false);
                        Logger.LogInfo(this, "Restored language from persistence {0}. Applied language {1}.", ParameterManager.Dataset.LanguageId, ((IDtmServiceEnvironment)Env).DtmLanguage);
                    }

                    // CatalogManager is resolved from the container here rather than through the
                    // CatalogManager property.
                    DeviceTypeConfiguration configuration = ((IServiceFactory)IoC).GetInstance<CatalogManager>().GetDeviceTypeConfiguration((EddGuid)dataset.DeviceTypeId);
                    if (configuration == null)
                    {
                        string message = string.Format("Device type with id '{0}' not found.", dataset.DeviceTypeId);
                        _DelayedErrors.Add(message);
                        Logger.LogError(this, message);
                        Env.CreationMode = CreationMode.LoadedFromPersistenceNotFoundInCatalog;
                        return;
                    }

                    Env.ActiveDeviceTypeConfiguration = configuration;
                    // The protocol provider is initialised only for a dataset whose device type
                    // was found.
                    Env.CreationMode = CreationMode.LoadedFromPersistence;
                    ((IServiceFactory)IoC).GetInstance<IDtmAdapterCommunicationProtocolProviderFactory>().InitializeProvider(Env.ActiveDeviceType.Protocol, ((TypeConfiguration)Env.ActiveDeviceTypeConfiguration).BusCategories, Logger);
                }, null);
            }
            catch (InvalidStateException)
            {
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, string.Format("Instance {0}, Error by calling Load()", ((IDtmServiceEnvironment)Env).InstanceId));
            }
        }

        /// <summary>
        /// Turns any deserialization failure into a logged null, which Load treats as failed
        /// persistency.
        /// </summary>
        private DtmDataset LoadAction(byte[] bytes)
        {
            try
            {
                return bytes.DataContractFromBytes<DtmDataset>();
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, "Error Loading persistency.");
            }
            return null;
        }

        /// <summary>
        /// Returns null if the SavePersistency transition is rejected or anything throws. Otherwise
        /// it writes the serialized dataset to the stream, announces the current parameters, and
        /// returns the bytes.
        /// </summary>
        public byte[] Save(UCOMIStream pStm)
        {
            if (!DtmStateMachine.TryDoTransition(DtmSignal.SavePersistency, (object)null))
            {
                return null;
            }

            try
            {
                byte[] data = ParameterManager.Dataset.DataContractToBytes();
                // The modification counter is reset before the stream write, so a failing write
                // still leaves it reset while Save returns null.
                ParameterManager.ResetModificationCounter();
                if (data != null)
                {
                    // IntPtr.Zero asks the COM stream not to report how many bytes it wrote; all
                    // data.Length bytes are requested.
                    pStm.Write(data, data.Length, IntPtr.Zero);
                    // Parameters are read with an empty string argument and are sent only when the
                    // result is non-null.
                    string parameters = ParameterManager.GetParameters(string.Empty);
                    if (parameters != null)
                    {
                        OutgoingEventManager.OnParameterChanged(parameters);
                    }
                }
                return data;
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, "Instance {0}, Error by calling Save()", ((IDtmServiceEnvironment)Env).InstanceId);
            }
            return null;
        }

        /// <summary>
        /// Each manager property evaluates its Lazy on first access, creating the manager at that
        /// point.
        /// </summary>
        public ProgressManager ProgressManager
        {
            get { return _ProgressManager.Value; }
        }

        public ParameterManager ParameterManager
        {
            get { return _ParameterManager.Value; }
        }

        public FunctionManager FunctionManager
        {
            get { return _FunctionManager.Value; }
        }

        public DocumentationManager DocumentationManager
        {
            get { return _DocumentationManager.Value; }
        }

        public CatalogManager CatalogManager
        {
            get { return _CatalogManager.Value; }
        }

        public ChannelManager ChannelManager
        {
            get { return _ChannelManager.Value; }
        }

        public CommunicationManager CommunicationManager
        {
            get { return _CommunicationManager.Value; }
        }

        public IOutgoingEventManager OutgoingEventManager
        {
            get { return _OutgoingEventManager.Value; }
        }

        public IOutgoingCallManager OutgoingCallManager
        {
            get { return _OutgoingCallManager.Value; }
        }

        public IGuiNotificationController GuiNotificationController
        {
            get { return _GuiNotificationController.Value; }
        }

        /// <summary>
        /// Returns a constant whatever the state; GetSizeMax and IsDirty below do the same.
        /// </summary>
        public Guid GetClassID()
        {
            return Guid.Empty;
        }

        public long GetSizeMax()
        {
            return 0L;
        }

        /// <summary>
        /// Only performs the CreatePersistency transition with an empty action, and its result is
        /// discarded.
        /// </summary>
        public void PersistStreamInitNew()
        {
            DtmStateMachine.TryDoTransition(DtmSignal.CreatePersistency, () => { }, null);
        }

        public int IsDirty()
        {
            return 0;
        }

        /// <summary>
        /// Releases only the managers whose Lazy was evaluated, so Release never constructs them.
        /// Reading OutgoingCallManager and OutgoingEventManager does create those two. The outgoing
        /// call and event managers may be one object, and the ReferenceEquals check then releases
        /// it once. An exception stops the remaining releases, but base.Release always runs.
        /// </summary>
        public override void Release()
        {
            try
            {
                if (_FunctionManager.IsValueCreated)
                {
                    ((DtmService)FunctionManager).Release();
                }
                if (_CatalogManager.IsValueCreated)
                {
                    ((DtmService)CatalogManager).Release();
                }
                if (_DocumentationManager.IsValueCreated)
                {
                    ((DtmService)DocumentationManager).Release();
                }
                if (_ParameterManager.IsValueCreated)
                {
                    ((DtmService)ParameterManager).Release();
                }
                if (_CommunicationManager.IsValueCreated)
                {
                    ((DtmService)CommunicationManager).Release();
                }
                if (_ProgressManager.IsValueCreated)
                {
                    ((DtmService)ProgressManager).Release();
                }
                if (!ReferenceEquals(OutgoingCallManager, OutgoingEventManager))
                {
                    OutgoingCallManager.ReleaseDtmService();
                }
                OutgoingEventManager.ReleaseDtmService();
            }
            catch (Exception ex)
            {
                Logger.LogError(this, "An exception occurred when releasing managers after DtmMain.", ex);
            }
            finally
            {
                base.Release();
            }
        }

        /// <summary>
        /// Resolves the "LazyProxy" registration from the container on every call.
        /// </summary>
        internal IGuiMessageConnector GetGuiConnector()
        {
            return ((IServiceFactory)IoC).GetInstance<IGuiMessageConnector>("LazyProxy");
        }
    }
}
