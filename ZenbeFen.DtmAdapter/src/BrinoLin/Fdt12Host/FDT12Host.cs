namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.InteropServices;

    using Jigfdt.Fdt100;

    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.OutputTypes;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Validator;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents;
    using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters;
    using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
    using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread;
    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
    using ZenbeFen.InterpreterDtm.UserInterface.Interop;
    using ZenbeFen.DtmAdapter.Managers;
    using System.Diagnostics;
    using System.Windows.Forms;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.DtmAdapter.BrinoLin.FDT12Host;

    using FDTSignals = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals;
    using InternalSignals = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.InternalSignals;
    using DocumentationData = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IDtmDocumentationDataContainer;
    using CommunicationEventsData = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Incoming;
    using ISyncCallExecution = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry.ISyncCallExecution;

    /// <summary>
    /// FDT12Host
    /// </summary>
    [Host]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "Is necessary for COM-Communication.")]
    [ComVisible(false)]
    [ExcludeFromCodeCoverage]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Used interfaces are necessary.")]
    internal sealed class FDT12Host : IDisposable,
                               IDtmCalls,
                               IDtm,
                               IDtm2,
                               IDtmInformation,
                               IDtmInformation2,
                               IDtmParameter,
                               IDtmOnlineParameter,
                               IDtmDocumentation,
                               IDtmActiveXInformation,
                               IFdtEvents,
                               IFdtCommunicationEvents,
                               IDtmChannel,
                               IFDTXmlValidator,
                               IGuiMessageConnectorProvider
    {
        /// <summary>
        /// This is the environment given at construction. The constructors and PrepareToRelease
        /// cast it to IDtmServiceEnvironment for its container and async operations, so it must
        /// implement that interface too.
        /// </summary>
        private readonly IDtmAdapterEnvironment _Env;

        #region Execution Engine

        /// <summary>
        /// The Host Execution Engine
        /// </summary>
        private ExecutionEngine _ExecutionEngine;

        /// <summary>
        /// ExecutionEngine
        /// </summary>
        private ISyncCallExecution ExecutionEngine
        {
            get
            {
                // Incoming calls go through the filter supervisor when one exists, otherwise through
                // the raw engine. The supervisor was given the raw engine in its Initialize call in
                // the constructor.
                // Besides the fallback, _ExecutionEngine is used directly only for the IsStarted and
                // WasStarted checks, for the wiring in the constructor, for StartSystem's server
                // initialization and for StopExecutionEngine.
                return this._FilterSupervisor != null ? (ISyncCallExecution)this._FilterSupervisor : (ISyncCallExecution)this._ExecutionEngine;
            }
        }

        #endregion

        #region Fdt Host Components

        /// <summary>
        /// Application Lifetime Manager
        /// </summary>
        private ApplicationLifetimeManager _ApplicationLifetimeManager;

        /// <summary>
        /// Host Runtimeinformation
        /// </summary>
        private HostRuntimeInformation _HostRuntimeInformation;

        /// <summary>
        /// Set by SetPersistentData. Its presence decides whether Environment starts with Load, and
        /// it is passed to the DTM in the Environment request. Dispose clears it.
        /// </summary>
        private object _PersistentData;

        /// <summary>
        /// The requested language id. This value is stored if a language i set before the host was in started state.
        /// </summary>
        private int? _LanguageId;

        /// <summary>
        /// Null until Environment runs. StartSystem, IsValid and the never-started path of
        /// PrepareToRelease read it.
        /// </summary>
        private FrameApplicationReference _FrameApplicationReference;

        /// <summary>
        /// The outgoing scheduler.
        /// </summary>
        private Scheduler _OutgoingScheduler;

        /// <summary>
        /// Resolved from the container in the three-argument constructor and wired to the engine in
        /// both directions.
        /// </summary>
        private FDT12HostConnector _HostConnector;

        /// <summary>
        /// The filter supervisor.
        /// It is used, if a frame application is present with an Information object.
        /// </summary>
        private FilterSupervisor _FilterSupervisor;

        /// <summary>
        /// The last non-empty response of GetParameters.
        /// </summary>
        private string _LastValidGetParametersResponse;

        /// <summary>
        /// The localizer of env; used only for the default documentation text.
        /// </summary>
        private ILocalizer _Localizer
        {
            get
            {
                return this._Env.Localizer;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FDT12Host" /> class for execution from Common Component (fdt2.0) with outgoing ExecutionEngine.
        /// </summary>
        /// <param name="env">The <see cref="IDtmAdapterEnvironment"/>.</param>
        /// <param name="guiThreadExecutionProvider">The ISynchronizeInvoke Object of the GUI thread.</param>
        /// <param name="GUIThreadId">The GUI Thread Id.</param>
        public FDT12Host(IDtmAdapterEnvironment env, ISynchronizeInvoke guiThreadExecutionProvider, int GUIThreadId)
            : this(env, GUIThreadId)
        {
            // The chained constructor has already stored env, registered the GUI thread, and
            // created the runtime information and the lifetime manager. The steps below read them.
            ExecutionEngineLog.ExplicitlyEnabled = true;
            DbC.RequireParameterNotNull(this, guiThreadExecutionProvider);

            // The scheduler is created before the engine because the engine takes it as its
            // outgoing side. The scheduler also receives this host.
            this._OutgoingScheduler = new Scheduler(env, this);

            // Start the ExecutionEngine
            this._ExecutionEngine = new ExecutionEngine(
                _HostRuntimeInformation.GUIThreadId,
                guiThreadExecutionProvider,
                this._OutgoingScheduler,    // The ExecutionEngine die outgoing exection engine
                this._HostRuntimeInformation.ExceptionsHandler.ProcessExceptionHandling,
                env);

            // This is the lifetime manager created by the chained constructor. StartSystem later
            // uses the same instance to initialize the server.
            this._OutgoingScheduler.SetApplicationLifetimeManager(_ApplicationLifetimeManager);

            // The connector is resolved from the container of env. env must therefore also
            // implement IDtmServiceEnvironment; otherwise the cast throws.
            this._HostConnector = ((IDtmServiceEnvironment)env).IoC.GetInstance<FDT12HostConnector>();

            this._FilterSupervisor = null;
            this._LastValidGetParametersResponse = "";

            // With a known frame version, the filter supervisor sits between the connector and the
            // engine. The connector's required service is the supervisor's provided server, and
            // the supervisor's required client is served by the engine.
            if (this._HostRuntimeInformation.FrameApplicationInformation.Version != null)
            {
                // The supervisor starts with an empty table. StartSystem loads the application
                // information into it later.
                var hashtable = new Hashtable();
                this._FilterSupervisor = new FilterSupervisor(this._Env, _HostRuntimeInformation.FrameApplicationInformation, hashtable);

                IHostFilterConfiguration hostConfiguration = this._FilterSupervisor;
                var hostClient = this._HostConnector.GetServiceClient();
                this._HostConnector.InitializeRequiredService(hostConfiguration.GetProvidedServer());
                var filterSupervisorServer = this._ExecutionEngine.GetServiceServer(hostConfiguration.GetRequiredClient());
                // The supervisor gets the raw engine, the server the engine built for it, and the
                // connector's client. From then on the ExecutionEngine property routes through it.
                hostConfiguration.Initialize(this._ExecutionEngine, filterSupervisorServer, hostClient);
            }
            else
            {
                // No Filter is configured
                var hostClient = this._HostConnector.GetServiceClient();
                // Without a frame version, the connector's client is served by the engine
                // directly.
                var hostServer = this._ExecutionEngine.GetServiceServer(hostClient);
                this._HostConnector.InitializeRequiredService(hostServer);
            }

            // The reverse direction is wired the same way in both branches. The engine's client is
            // served by the connector, and that server becomes the engine's required service.
            var engineClient = this._ExecutionEngine.GetServiceClient();
            var connectorServer = this._HostConnector.GetServiceServer(engineClient);
            this._ExecutionEngine.InitializeRequiredService(connectorServer);
            Log.Info(_Env.Logger, this, "Initialization successfully finished.");
        }

        /// <summary>
        /// This is the cache of channel wrappers keyed by channel identifier. Only GetChannels
        /// fills and prunes it.
        /// </summary>
        private FDTChannelCollection _channel = new FDTChannelCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="FDT12Host"/> class for execution from Common Component (fdt2.0) with ParkedThread.
        /// </summary>
        /// <param name="env">The <see cref="IDtmAdapterEnvironment"/></param>
        /// <param name="GUIThreadId">The GUI Thread Id.</param>
        public FDT12Host(IDtmAdapterEnvironment env, int GUIThreadId)
        {            
            this._Env = env;

            // The GUI thread id is registered before the runtime information that carries it is
            // created.
            UIThreadInformation.AddUIThread(env.Logger, GUIThreadId);

            this._HostRuntimeInformation = new HostRuntimeInformation(env, GUIThreadId);
            // The lifetime manager is resolved against the container of env, which again requires
            // env to implement IDtmServiceEnvironment.
            this._ApplicationLifetimeManager = new ApplicationLifetimeManager(((IDtmServiceEnvironment)env).IoC);
        }

        #region IDisposable

        /// <summary>
        /// Finalizes an instance of the <see cref="FDT12Host"/> class.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2215:Dispose methods should call base class dispose",
            Justification = "Finalizer.")]
        ~FDT12Host()
        {
            // The finalizer only drops references. The scheduler and the engine are never released
            // from the finalizer thread.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // This keeps the finalizer from running Dispose(false) again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing">Whether to release managed resources.</param>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA1816:CallGCSuppressFinalizeCorrectly",
            Justification = "Dispose overload")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "result", Justification = "Until now not used.")]
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2213:DisposableFieldsShouldBeDisposed",
            MessageId = "_OutgoingScheduler",
            Justification = "It is disposed after DTM Service is released.")]
        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the scheduler and disposes the engine. On the
            // finalizer path those objects may already have been finalized, so only the references
            // are dropped.
            if (disposing)
            {
                ((DtmService)this._OutgoingScheduler)?.Release();
                // The scheduler is released as a DtmService, not disposed, and this happens before
                // the engine is disposed. A second Dispose finds both fields null, so the ?. calls
                // do nothing.
                this._ExecutionEngine?.Dispose();
            }

            // References are cleared on both paths. Afterwards interface calls that reach the
            // engine, the scheduler or the connector throw NullReferenceException.
            this._PersistentData = null;
            this._OutgoingScheduler = null;
            this._ApplicationLifetimeManager = null;
            this._ExecutionEngine = null;
            this._FrameApplicationReference = null;
            this._HostConnector = null;
        }

        #endregion

        #region IDtm Implementation

        /// <summary >
        /// Gets a list of supported functions of the DTM.</summary>
        /// <param name="operationState">
        /// operation state of the function call.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>The returned function list.
        /// May be NULL in the case of the passed DTM do not support any function call at all.
        /// </returns>
        [Synchronous(rank: 1)]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.String)", Justification = "The call is used only for temporary tracing.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.Boolean)", Justification = "The call is used only for temporary tracing.")]
        public string GetFunctions(string operationState)
        {
            return (string)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    DefaultReturnValues.IDtm.GetFunctions,
                    DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals.IDtm.GetFunctions.Request,
                    operationState));
        }

        /// <summary>
        /// Sets the language of engineering station.
        /// </summary>
        /// <description>
        /// The Engineer may set the language in the host and maybe in the frame application.
        /// The language is stored in global values within the local COM-Layer.
        /// When the language is changed in the GUI, the SetLanguage method is called in all connected DTMs.
        /// The following rules apply to the application:
        /// (a) The FDT application has no multi language support.
        ///     The FDT application returns only OK or not OK. The FDT application returns not OK, when an other language than English is set.
        ///     For the error reporting use only IDtmEvents.OnErrorMessage notification.
        /// (b) The FDT application has multi language support.
        ///     The language of the application is one of the language, which is supported by the application and the language of the frame application is equal to the language of the FDT application.
        ///     If an invalid language is set, the FDT application sets the own language to the language, which the application supports if the application has no multi language capability.
        ///     If the application has multi language capability, it sets the language requested from the application.
        ///     The DTM application returns true, when it supports multi language capability or it returns false in the other case.
        /// Only (a) and (b) are allowed.
        /// </description>
        /// <param name="languageId">
        /// engineering station language.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true on success or false on failure.
        /// </returns>
        public bool SetLanguage(int languageId)
        {
            bool result = true;
            // The language is always remembered, even before the engine runs, so that StartSystem
            // can replay it after start. Before start the method answers true without asking the
            // DTM, so a language the DTM later refuses only shows up as a failed start.
            _LanguageId = languageId;
            if (this._ExecutionEngine.IsStarted)
            {
                // After start the language goes straight to the DTM, and the DTM's answer replaces
                // the default true.
                result = (bool)this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager, false, FDTSignals.IDtm.SetLanguage.Request, languageId));
            }

            return result;
        }

        /// <summary>
        /// Shows the DTM properties configuration dialog.
        /// </summary>
        /// <description>
        /// The Engineer may set the configuration properties of the DTM. The configuration is typically an administrative task.
        /// </description>
        /// <param name="userInfo">
        /// Description of the user set in the Frame-Application. For example:administrator
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true when the related nested dialog was successfully shown and confirmed (means "Okay" or "OK" event), or else false.
        /// A "true"-return value only indicates the successfully calling of the configuration dialog. It has no information of whether the configuration data were modified or not.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.String)", Justification = "The call is used only for temporary tracing.")]
        public bool Config(string userInfo)
        {
            // These are the topology and container signals the DTM may raise back to the frame
            // while this synchronous call is still pending. They are given to the engine as
            // allowed nested calls.
            var nestedSignals = new NestedSynchronousAttribute(
                    FDTSignals.IFdtTopology.GetDtmForSystemTag,
                    FDTSignals.IFdtTopology.ReleaseDtmForSystemTag,
                    FDTSignals.IFdtTopology.GetChildNodes,
                    FDTSignals.IFdtTopology.GetDtmInfoList,
                    FDTSignals.IFdtTopology.GetParentNodes,
                    FDTSignals.IFdtTopology.CreateChild,
                    FDTSignals.IFdtTopology.DeleteChild,
                    FDTSignals.IFdtTopology.MoveChild,
                    FDTSignals.IFdtContainer.LockDataSet,
                    FDTSignals.IFdtContainer.UnlockDataSet,
                    FDTSignals.IFdtContainer.SaveRequest);
            return (bool)this.ExecutionEngine.Execute(CallRuntimeInformation.CreateNestedSynchronousIncoming(ExecutionModes.IncomingUsedParkedThreadManager, FDTSignals.IDtm.Config.Request, false, nestedSignals, userInfo));
        }

        /// <summary>
        /// Release the communication. All communication members has to be released. This method is called by the Frame on the DTM in root node.
        /// </summary>
        /// <description>
        /// The Frame Application invokes the release communication method when it closes or if a new network topology is defined.
        /// The method releases all open communication connections in all DTMs that are directly or not directly reside below this method in the
        /// hierarchy of the network topology.
        /// The DTMs which are not directly addressed do not receive a separate call. They have to evaluate the call of the addressed DTM.
        /// The frame call sequence for release communication:
        /// 1. call release communication in root node
        /// 2. if node is DTM, wait for a call of itself
        /// 3. if node is simple node, call release communication in each direct child
        /// 4. go to 2.
        /// </description>
        /// <returns>true when this method succeeded or false in any other case.
        /// This method should always try to avoid an execution error and return true, because the called host is provided for openness purpose.
        /// The FDT application returns false, when no DTM is connected or ReleaseCommunication method is called on the wrong node.</returns>
        [Synchronous(rank: 2)]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.String)", Justification = "The call is used only for temporary tracing.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.Boolean)", Justification = "The call is used only for temporary tracing.")]

        public bool ReleaseCommunication()
        {
            // Function-change events may come back while the DTM releases its communication.
            var nestedSignals = new NestedSynchronousAttribute(FDTSignals.IDtmEvents.OnFunctionChanged, FDTSignals.IDtmEvents.OnChannelFunctionChanged);
            // The scheduler drops its side of the communication before the DTM handles the
            // request.
            this._OutgoingScheduler.ReleaseCommunication();
            return (bool)this.ExecutionEngine.Execute(CallRuntimeInformation.CreateNestedSynchronousIncoming(ExecutionModes.IncomingUsedParkedThreadManager, FDTSignals.IDtm.ReleaseCommunication.Request, false, nestedSignals));
        }

        /// <summary>
        /// Prepare to delete the DTM by closing all dialogs the DTM may have opened. The DTM releases "by its own decision" all dynamic allocated resources, which are assigned to the destination object.
        /// </summary>
        /// <description>
        /// This method is used especially by FDT 2.0 frame applications. FDT 1.2 frame applications do not need to call this method.
        /// Please refer the description "Destruction of a DTM instance" (fdt 2.0) in order to understand more about sending the signal "PrepareToDelete".
        /// It should be called from the frame application when it wants to release the DTM, e.g. when the user deletes a device fron the network topology.
        /// When the method PrepareToDelete is called the DTM must be able to answer the topology calls.
        /// The response of the method PrepareToDelete is true when the DTM is able to delete itself, and false when the DTM cannot delete itself anymore.
        /// When the response is negative the Frame Application cannot delete the DTM otherwise the Frame Application can delete the DTM.
        /// Frame Application API 1.2 and earlier versions supports only the synchronous execution. As a consequence the host realizes the DTM-API always synchronously.
        /// </description>
        /// <returns>true if the DTM is ready to be deleted, otherwise false.</returns>
        public bool PrepareToDelete()
        {
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    false,
                    FDTSignals.IDtm.PrepareToDelete.Request));
        }

        /// <summary>
        /// Init the DTM with an existing device application.
        /// </summary>
        /// <param name="deviceApplicationFolder">
        /// path name where the device application is stored.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true, if method succeeds, false if method fails.
        /// </returns>
        [Synchronous(rank: 3)]
        public bool InitNew(string deviceApplicationFolder)
        {
            // This method is not required. Its use should be avoided. It exists only for backward compatibility.
            DbC.RequireParameterNotNull(this, deviceApplicationFolder);
            // The folder must be non-null and non-empty.
            DbC.Require(this, deviceApplicationFolder != string.Empty, "Value cannot be empty.");

            // StartSystem brings the engine up with InitNew as the state-up signal. The folder is
            // handed to the DTM only after a successful start. StartSystem reads the frame
            // reference, so Environment must have run before this.
            bool result = this.StartSystem(FDTSignals.IPersistXXX.InitNew.Request);

            if (result)
            {
                result = (bool)this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager, false, FDTSignals.IDtm.InitNew.Request, deviceApplicationFolder));
            }

            return result;
        }

        /// <summary >
        /// Prepares the DTM (stored in the focussed node) for the shutdown of the frame application
        /// by closing all not needed environments this DTM is connected to.
        /// </summary>
        /// <description>
        /// <para>
        /// The frame application invokes this call by sending the signal "PrepareToRelease" according to the hierarchy of the network tree. 
        /// <list type="">
        /// <item>Invoke PrepareToRelease on all parent nodes of the current node.</item>
        /// <item>Invoke PrepareToRelease on the current node (the focussed node).</item>
        /// <item>Invoke PrepareToRelease on all child nodes of the current node.</item>
        /// </list>
        /// </para>
        /// <para>
        /// The method Prepare to release is initiated from frame application to cause the server to close all open environments by destroying them. Environments are the connecting point to GUI resources at the clint side.
        /// Nested dialogues are environments. All environments might be referenced in methods of the DTM-API.
        /// The frame application invokes the method Prepare to release before it cares about releasing the DTM.
        /// The method prepare to release ist to cause all open environments to be closed and destroyed. The destruction should result in releasing all referenced call backs. 
        /// The next released is the communication (if there is one) and finally the frame application destroys the DTM.
        /// </para>
        /// <para>
        /// Attention! This method must always return true - even if the frame application was unable to assign its container object.
        /// This method finishes FDT 1.2 operations: the DTM should shutdowns all communications and nested dialogues, releasing all locks.
        /// A "false" return value indicates e.g. not-saved data, network access problems, insufficient rights to write a file.
        /// In such a case the central FDT frame application might execute a roll back.
        /// An FDT 1.2 frame application may invoke this method "PrepareToRelease", if an "empty container object" was sent by SetContainer method.
        /// Even if a DTM can not connect to its host, this method must return a "true"-value.
        /// </para>
        /// </description>
        /// <returns >
        /// true when preparation was successful and a release can be done, otherwise false.
        /// </returns> <!-- out --><!-- mandatory --><!-- %Boolean --><!-- %1 --><!-- [CDATA[<li>type="Boolean" default="true" </li> ]]-->
        /// <remarks >
        /// FDT 2.0 and later versions of FDT technology use this sequence
        /// 1. SetCommunication (FDT communication object),
        /// 2. SetContainer (FDT2.0 container object),
        /// 3. SetTopologyInterface / setCommunicationData, setDataProviderManager, setPersistentManager (FDT 1.2 only),
        /// 4. ... various methods of IPersistXXX to initialize new configuration...  or ... configure IDtm, and finally
        /// 5. ... various methods of IDtm to manipulate DTM... and ... various methods of IFdtParameter, IFdtOnlineParameter, etc to assign data...,
        /// 6. ... various methods of IPersistXXX to store the new configuration...,
        /// 7. PrepareToRelease  The frame application invokes this method before it cares about releasing the DTM. It activates the server to close all environments (by destroying them) and release all call backs too.
        /// 8. Then the Frame Application can call any time ReleaseCommunication releasing the communications.
        /// 
        /// Do not rely on any sequence! The DTM server must obtain the same results in any configured sequence.
        /// 
        /// An FDT 1.2 frame application must call always the interface "SetPersistentManager" (step 3) before
        /// invoking method "PrepareToRelease" (step 7).
        /// </remarks>
        public bool PrepareToRelease()
        {
            bool result = false;
            if (this._ExecutionEngine.IsStarted)
            {
                // The scheduler must accept the auto-progress first. If it refuses, nothing is
                // sent to the DTM and the method returns false.
                if (this._OutgoingScheduler.StartPrepareToReleaseAutoProgress())
                {
                    result = (bool)this.ExecutionEngine.Execute(
                            CallRuntimeInformation.CreateAsynchronousIncoming(
                                ExecutionModes.IncomingUsedParkedThreadManager,
                                FDTSignals.IDtm.PrepareToRelease.Request,
                                false,
                                AsynchronousCallType.AsynchronousRequest,
                                true));
                    // When the DTM refuses the request, the auto-progress is stopped again, so the
                    // scheduler does not keep it running after the frame was told false.
                    if (!result)
                    {
                        _OutgoingScheduler.StopPrepareToReleaseAutoProgress(false);
                    }
                }
            }
            else if (!this._ExecutionEngine.WasStarted)
            {
                // Both references are set only by Environment. Without them there is no frame to
                // notify and no system tag to report, and the answer stays false.
                if (this._FrameApplicationReference != null && this._HostRuntimeInformation != null && this._HostRuntimeInformation.DtmReference != null)
                {
                    {
                        IDtmAdapterEnvironment dtmEnvironment = this._Env;
                        var dtmOperation = new DtmOperation(
                            "Name",
                            (context) =>
                            {
                                // The frame is told the DTM is prepared before the main adapter is
                                // released.
                                this._FrameApplicationReference.DtmEvents.OnPreparedToRelease(this._HostRuntimeInformation.DtmReference.SystemTag);
                                var dtmMainAdapter = ((IDtmServiceEnvironment)dtmEnvironment).IoC.GetInstance<DtmMainAdapter>();
                                // Release runs on a thread-pool task, so this operation does not
                                // wait for it.
                                System.Threading.Tasks.Task.Run(() =>
                                {
                                    dtmMainAdapter.Release();
                                    return;
                                });
                            });
                        ((IDtmServiceEnvironment)dtmEnvironment).AsyncOperation.Start(dtmOperation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.NoInformationFlow);
                        // true means the operation was handed to the async runner, not that the
                        // frame has already been notified or the adapter released.
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Connects the DTM with the frame application (FDT 1.2).
        /// </summary>
        /// <param name="systemTag">
        /// System tag which is unique within the whole network topology.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="container">
        /// Container object implemented by the frame application.
        /// </param> <!-- in --><!-- mandatory --><!-- %IFdtContainer --><!-- %1 --> 
        /// <returns>
        /// true, if the environment could be set, otherwise false.
        /// </returns>
        public bool Environment(string systemTag, IFdtContainer container)
        {
            // systemTag must be non-null and non-empty, and container must be non-null.
            DbC.RequireParameterNotNull(this, systemTag);
            DbC.Require(this, systemTag != string.Empty, "Value cannot be empty.");
            DbC.RequireParameterNotNull(this, container);

            // The DTM and frame references must be set before StartSystem, which reads both.
            this._HostRuntimeInformation.DtmReference = new HostDtmReference(systemTag);
            this._FrameApplicationReference = new FrameApplicationReference(container, this._Env.FrameInfo);
            // The scheduler and the exception handler first get the frame container here.
            this._OutgoingScheduler.SetFrameApplicationReference(this._FrameApplicationReference);
            this._HostRuntimeInformation.ExceptionsHandler._FrameApplication = container;
            // This schema path is read once here. IsValid uses it for every later validation.
            this._HostRuntimeInformation.XmlSchemaPath = (this._FrameApplicationReference.FrameApplication as IFdtContainer).GetXmlSchemaPath();

            bool result;
            // Load is started only when SetPersistentData ran before this call. Without stored
            // data the engine stays unstarted and this returns true; InitNew then starts it
            // instead. This order matters: calling SetPersistentData after Environment does not
            // trigger a load.
            if (this._PersistentData != null)
            {
                result = this.StartSystem(FDTSignals.IPersistXXX.Load.Request);
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Prepares the DTM for the release of the communication.
        /// </summary>
        /// <returns>true if the request was accepted, otherwise false.</returns>
        public bool PrepareToReleaseCommunication()
        {
            // Unlike PrepareToRelease, no scheduler step comes first; the request goes straight to
            // the engine.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtm.PrepareToReleaseCommunication.Request,
                    false,
                    AsynchronousCallType.AsynchronousRequest,
                    true));
        }

        /// <summary>
        /// Enables or disables private dialogs of the DTM.
        /// </summary>
        /// <param name="enabled">
        /// true to enable private dialogs, otherwise false.
        /// </param>
        /// <returns>true on success, otherwise false.</returns>
        public bool PrivateDialogEnabled(bool enabled)
        {
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    false,
                    FDTSignals.IDtm.PrivateDialogEnabled.Request,
                    enabled));
        }

        /// <summary>
        /// Sets the communication object of the frame application.
        /// </summary>
        /// <param name="communication">
        /// The communication object. May be null.
        /// </param>
        /// <returns>true on success, otherwise false.</returns>
        public bool SetCommunication(IFdtCommunication communication)
        {
            // Protocol queries and function-change events may come back while the DTM takes on the
            // new communication.
            var nestedSignals = new NestedSynchronousAttribute(
                    FDTSignals.IFdtCommunication.Outgoing.GetSupportedProtocols,
                    FDTSignals.IDtmEvents.OnFunctionChanged,
                    FDTSignals.IDtmEvents.OnChannelFunctionChanged);
            // The scheduler keeps the communication object itself. The DTM side only learns
            // whether one is present: true for an object, null when the frame passes null to
            // remove communication. The object reference never travels through the engine.
            this._OutgoingScheduler.SetCommunication(communication);
            var request = CallRuntimeInformation.CreateNestedSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtm.SetCommunication.Request,
                    false,
                    nestedSignals,
                    communication == null ? null : (object)true);
            return (bool)this.ExecutionEngine.Execute(request);
        }

        /// <summary>
        /// Requests the execution of a function of the DTM.
        /// </summary>
        /// <param name="invokeId">
        /// The unique identifier of the call.
        /// </param>
        /// <param name="functionCall">
        /// XML structure defined by specific function set.
        /// </param>
        /// <returns>true if the request was accepted, otherwise false.</returns>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            // The invoke id is normalized here, so later responses for this request carry the same
            // lowercase id.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtm.InvokeFunctionRequest.Request,
                    false,
                    AsynchronousCallType.AsynchronousRequest,
                    true,
                    NormalizeInvokeId(invokeId),
                    functionCall));
        }

        #endregion

        #region IDtm2 Implementation

        /// <summary >
        /// Connection of DTM-API server /and DTMenvironment at FDT 1.2
        /// </summary>
        /// <description>
        /// <para>
        /// This default method connects DTM-API and DTMenvironment at the start time of the DTM.
        /// </para>
        /// <para>
        /// This method connects the DTM-API server to the DTMenvironment. It is always called first after instantiation of the DTMenvironment.
        /// The method is used to create a working connection between the DTsMenvironment which often runs in the same thread as the GUI and
        /// the DTM-API server which runs in an own instance of the DTM-channel. The method returns the specific information that describes
        /// the DTMenvironment. The returned parameters allow an easy analysis of the relevant client informations like
        /// the version of the client, the version of the DTMenvironment, the version of the FDT server and so on.
        /// </para>
        /// <para>
        /// In both cases - full and delta update - any call of method "Environment" interrupts the the event communication
        /// and applies all changes to the host application. With the next event invoking the DTM sends all events in one block.
        /// Any call of method "Environment" interrupts the event communication and applies all changes to the host application.
        /// With the next event invoking the DTM sends all events (the general method or FdtCommunication method) in one block.
        /// In general the frame application only sends environments events to the DTM with force = false!!
        /// In an FDT Control/COM Server environment the DTM invokes method "Environment" only after receiving the "OnFunctionChanged" event,
        /// when the frame application interrupted the communication, because the DTM received an OnBusy event.
        /// The frame application should call method "Environment" each time, when the FDT function type is changed.
        /// </para>
        /// <para>
        /// The OnFunctionChanged event must inform the DTM of any changes and changeable host parameters as defined in this method.
        /// The effect of this event to the DTM is subject to specification.
        /// The OnFunctionChanged event is not valid, when the DTM is in the state "wait for FDT function call".
        /// If some DTM implementations mix the effect of the method "Environment" with the OnFunctionChanged event,
        /// the OnFunctionChanged event should only be sent when handling with FDT 2.0.
        /// This implies that the FDT server is only able to affect those DTMs, which are able to handle FDT 2.0 !)
        /// Two different GUI components of a Frame Application with one environment and two different
        /// windows handles  (not multi language capable) the DTM does not need to be restarted.
        /// The communication may be interrupted and restarted with a new window handle, but the DTM must obtain the same configuration.
        /// Two different GUIs are connected with an instance of the DTM.
        /// If the environment of one of the connected GUIs is changed, the change is valid for all others too.
        /// </para>
        /// <para>
        /// Attention !!!!
        /// This method connects DTM-API and DTMenvironment at the start time of the DTM, e.g. after a call of IDtm.configure method.
        /// Environement is split in four values.
        /// 1. The DTM runs in server mode, e.g. for services without any GUI or a GUI is not supported by the DTM.
        /// 1. The DTM runs in client mode, e.g. with an OLE based GUI. Only the systemTag is used (the container = NULL).
        /// 2. The DTM runs in client GUI mode with a container object. As a result the default GUI of the DTM has to be shown in a window within the frame application window.
        ///     As a result This property "GuiHasOwnRoot" = false (also default value) (see 1.2 method "SetParent").
        /// 3. The DTM runs in client GUI mode with a container object. As a result the default GUI of the DTM has to be shown in a window in a separate window (if so then, "GuiHasOwnRoot" = true) (see 1.2 method "SetParent").
        ///     Then the DTM provides an own application window.
        /// 4. Other modes are either used for real client DTMs with functionality and/or additional utility Gui's with application functionality are not allowed.
        /// 
        /// The frame application can call the methods ReleaseCommunication, ReleaseEnvironments or PrepareToRelease to find out
        /// if the host-server application is able to relase the provided environment.
        /// 
        /// An FDT 1.2 frame application invokes always the method Environment ...
        /// ... before SetContainer
        /// ... before PersistencyInterface
        /// 
        /// The response of the method Environment is at 'true' if both conditions are fulfilled:
        /// 1. if the host environment allows the communication the asks for
        /// 2. if the passed environment interface has implemented all predefined methods for GUI and OLE client interaction.
        ///     The host only calls methods, which belong to the passed environment (predefined method for GUI and OLE client interaction.
        /// </para>
        /// </description>
        /// <param name="systemTag">
        /// System tag which is unique within the whole network system tag which is unique within the whole network topology.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <param name="container">
        /// Container object must be implemented by the frame application. The default GUI does only use the frame environment defined in the specification (deviceContainer is null, guiType is object)
        /// </param> <!-- in --><!-- optional --><!-- %IFdtContainer --><!-- %1 --> 
        /// <param name="frameInfo">
        /// Application specific text information. Built as an XML structure to provide information about the starting frame application. The XML information depends on the frame application and should contain name, version number, supplier, absolute path to the executed FDT client and other select information fields
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true, when the host-server application is able to remotely handle the passed environment from the passed frame
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No rework planned.")]
        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo)
        {
            // Unlike Environment, this only forwards the arguments. It sets no local DTM or frame
            // reference, starts nothing and passes nothing to the scheduler.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                        false,
                        FDTSignals.IDtm2.Environment2.Request,
                        systemTag,
                        container,
                        frameInfo));
        }

        /// <summary>
        /// Set the string on which the element that sets this string is located.
        /// </summary>
        /// <param name="systemGuiLabel">
        /// Label describing the mount point
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// returns true if the method succeeded, false if it failed
        /// </returns>
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    false,
                    FDTSignals.IDtm2.SetSystemGuiLabel.Request,
                    systemGuiLabel));
        }
        #endregion
        #region IDtmApplication Implementation

        /// <summary>
        /// Starts an application in FDT 1.2
        /// </summary>
        /// <description>
        /// <para>
        /// Tells an DTM application to start the application with the specified name.
        /// </para>
        /// </description>
        /// <param name="invokeId">
        /// The unique identifier of the call.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="functionCall">
        /// Command which identifies the application and is a tag of the XML parameter set example
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="windowTitle">
        /// Window title of the requested Application. If the window title is empty the Applications window title tag in the XML-configuration is set to empty.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// false: if no application is coupled with the DTM or a DTM does not support applications, otherwise true
        /// </returns>
        public bool StartApplication(string invokeId, string functionCall, string windowTitle)
        {
            // The invoke id is lowercased so that ExitApplication with the same id in another case
            // refers to this application.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                        false,
                        FDTSignals.IDtmApplication.StartApplication.Request,
                        NormalizeInvokeId(invokeId),
                        functionCall,
                        windowTitle));
        }

        /// <summary>
        /// Tells an DTM application to exit.
        /// </summary>
        /// <description>
        /// <para>
        /// An DTM application must exit in a case of invoking this method even if no application is set by "StartApplication", in this case the DTM need to also exit in this situation.
        /// </para>
        /// </description>
        /// <param name="invokeId">
        /// The unique identifier of the call.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true: if operation has successful finished, false if operation failed.
        /// </returns>
        [Synchronous(rank: 9)]
        public bool ExitApplication(string invokeId)
        {
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                        false,
                        FDTSignals.IDtmApplication.ExitApplication.Request,
                        NormalizeInvokeId(invokeId)));
        }

        /// <summary>
        /// Verifies that the command identifies an DTM application that can be invoked directly.
        /// </summary>
        /// <description>
        /// <para>
        /// A synchronous call to the DTM
        /// </para>
        /// <para>
        /// Returns 1 if the DTM recognizes the syntax of the string as a valid command to start an DTM application.Otherwise it returns 0.
        /// If the DTM is not able to process IsApplication commands within this method it must return true if the command has a valid XML structure!
        ///  This method is only valid when called after Environment method.
        /// </para>
        /// </description>
        /// <param name="functionCall">
        /// Command which identifies the application and is a tag of the XML parameter set
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true: if the function call is an application, otherwise false.
        /// </returns>
        public bool IsApplication(string functionCall)
        {
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                        false,
                        InternalSignals.Function.IsApplication.Request,
                        functionCall));
        }

        #endregion
        #region IDtmInformation Members

        /// <summary >
        /// Gets the device identification information.
        /// </summary>
        /// <description>
        /// <para >
        /// Retrieve device specific identification information like device type and manufacturer.
        /// This method is a separate interface and can only be called, after frame supplied connection.
        /// Additional if it is a comm. DTM the method can only be called after a succesful request.
        /// This method is a synchronous call and can also be used in a FDT Control/COM Server environment, because with the
        /// initial connection supported protocol (the directly after the creation of the communication object by frame application).
        /// </para>
        /// <example>
        /// <code language="XML">
        /// <HartDeviceCurrentIdentification>  <!-- see HART Application ID to get the Tag of the Request -->
        ///    <TransaktionState/>
        ///      <Communication xmlns="http://www.hcfcode.org/schema/COMMUNICATION/3.0">
        ///        <Item ID="0" reference="CommReference">&lt;?XmlVersion="1.0"encoding="utf-16"?>
        ///        <Communication xmlns="http://www.hcfcode.org/schema/COMMUNICATION/3.0" ProtocolId="HART">
        ///          <Request Protocol="HART">
        ///            <![CDATA[<HART>
        ///            <Request>
        ///            <HideTransactionDialog>true</HideTransactionDialog>
        ///            <Link ID=”AutoAddressDetection”><AutoAddressDetection address-min=”0” address-max=”50” /></Link>
        ///            </Request>
        ///            </HART>]]>
        ///          </Request>
        ///          <Response xmlns="http://www.hcfcode.org/schema/COMMUNICATION/3.0">
        ///            <![CDATA[<HART xsi:noNamespaceSchemaLocation="HART.xsd" xmlns:xsi="/www.w3.org/2001/XMLSchema/instance">
        ///               <Response></Response>
        ///              2</HART>]]>
        ///          </Response>
        ///        </Communication></Item>
        ///      </Communication>
        ///    <DeviceTypeCommunication>
        ///      <Item ID=”0” reference=”DeviceTypeReference&lt;?XmlVersion="1.0"encoding="utf-16"?>
        ///      <DeviceType xmlns="http://www.name_of_profile.org/schema/DD/1.0">
        ///        <Name GUID="1cec4130-bd5f-480b-964d-4c8a0846efbe" Version="1.0" MajorVersionNumber="255">Temperature Indicator</Name>
        ///      </DeviceType>
        ///      <StandardTagHA> 
        ///        <StandardTag>DataAccess code with ‘Comm’ as a name an ‘2’ as a ParameterSetValue</StandardTag>
        ///      </StandardTagHA>
        ///      </Item>
        ///  </HartDeviceCurrentIdentification>
        /// </code>
        /// </example>
        /// </description>
        /// <returns>
        /// information of the device as a string
        /// </returns>
        [Synchronous(rank: 6)]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not a good method. Rework object in future.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.String)", Justification = "The call is used only for temporary tracing.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2",
            Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2",
            Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        public string GetInformation()
        {
            string result = string.Empty;
            // Before the engine is started, the catalog manager answers directly, so device
            // information is available before Environment or InitNew has run. Any exception is
            // logged and turned into an empty string, so nothing propagates to the COM caller.
            if (!this._ExecutionEngine.IsStarted)
            {
                Log.Trace(_Env.Logger, this, "-> GetInformation\r\nNot executed over FDT12Host Execution Engine.");
                
                try
                {
                    result = ((IDtmInformation)this._Env.IoC.GetInstance<CatalogManager>()).GetInformation();
                }
                catch (Exception ex)
                {
                    result = string.Empty;
                    Log.Error(_Env.Logger, this, "<- GetInformation resulted in exception.", ex);
                }

                Log.Trace(_Env.Logger, this, "<- GetInformation \r\n" + result);
            }
            else
            {
                // Once the engine is started, the DTM answers. Progress events it raises while the
                // call is pending pass as nested calls.
                var nestedSignals = new NestedSynchronousAttribute(FDTSignals.IDtmEvents.OnProgress.Request);
                result = (string)this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateNestedSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager,
                        FDTSignals.IDtmInformation.GetInformation.Request,
                        string.Empty,
                        nestedSignals));
            }

            return result;
        }
        #endregion

        #region IDtmInformation2 Members

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            var result = string.Empty;
            // This is the same split as GetInformation: the catalog manager answers before start,
            // and the DTM answers through the engine afterwards. An exception before start also
            // yields an empty string.
            if (!this._ExecutionEngine.IsStarted)
            {
                Log.Trace(_Env.Logger, this, "-> GetDeviceIdentificationInformation\r\nNot executed over FDT12Host Execution Engine.");

                try
                {
                    result = ((IDtmInformation2)this._Env.IoC.GetInstance<CatalogManager>()).GetDeviceIdentificationInformation(request, protocolId);
                }
                catch (Exception ex)
                {
                    result = string.Empty;
                    Log.Error(_Env.Logger, this, "<- GetDeviceIdentificationInformation resulted in exception.", ex);
                }

                Log.Trace(_Env.Logger, this, "<- GetDeviceIdentificationInformation \r\n" + result);
            }
            else
            {
                var nestedSignals = new NestedSynchronousAttribute(FDTSignals.IDtmEvents.OnProgress.Request);
                result = (string)this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateNestedSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager,
                        FDTSignals.IDtmInformation2.GetDeviceIdentificationInformation.Request,
                        string.Empty,
                        nestedSignals,
                        request,
                        protocolId));
            }

            return result;
        }

        #endregion

        #region IDtmParameter Members

        /// <summary >
        /// Sets the XML parameter data of the DTM.
        /// </summary>
        /// <description>
        /// <para >
        /// If parameterPath is empty then the whole data structure of the DTM is returned
        /// Allows setting XML parameter data to a DTM (full or parts of data set).
        /// If path is empty full set, otherwise only transfer of the addressed data part in the complete dataset
        /// The DTM response is positive when it was able to accept the complete change. The application may only accept the parameter change if all interdependent parameters could be changed, too !! In other words if data transfer was not completely successful, then the application should not change any data in memory. (parameter inconsistency !!) For the error reporting use only
        /// IDtmEvents.OnErrorMessage method.
        /// </para>
        /// </description>
        /// <param name="parameterPath">
        /// Parameter Path allows to access individual parameters of the XML configuration structure. If the path is empty the whole data structure is used.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <param name="fdtXmlDocument">
        /// fdtXmlDocument is needed for parameters and identification and is defined in DTM specification.
        /// fdtXmlDocument stores specific data block which were transferred from host to the FDT14DtmHost server.
        /// Frame application always forces "",
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true, if successful , false if failed
        /// </returns>
        [Synchronous(rank: 7)]
        public bool SetParameters(string parameterPath, string fdtXmlDocument)
        {
            // Besides the topology calls, a parameter change may raise OnParameterChanged and
            // save, lock or unlock requests while the call is pending. All of them are listed as
            // nested.
            var nestedSignals = new NestedSynchronousAttribute(
                    FDTSignals.IFdtEvents.OnParameterChanged,
                    FDTSignals.IFdtContainer.SaveRequest,
                    FDTSignals.IFdtContainer.LockDataSet,
                    FDTSignals.IFdtContainer.UnlockDataSet,
                    FDTSignals.IFdtTopology.GetDtmForSystemTag,
                    FDTSignals.IFdtTopology.ReleaseDtmForSystemTag,
                    FDTSignals.IFdtTopology.GetChildNodes,
                    FDTSignals.IFdtTopology.GetDtmInfoList,
                    FDTSignals.IFdtTopology.GetParentNodes,
                    FDTSignals.IFdtTopology.CreateChild,
                    FDTSignals.IFdtTopology.DeleteChild,
                    FDTSignals.IFdtTopology.MoveChild);
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateNestedSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmParameter.Incoming.SetParameters.Request,
                    false,
                    nestedSignals,
                    parameterPath,
                    fdtXmlDocument));
        }

        /// <summary>
        /// Allows the access to the XML parameter data structure of the DTM (full or parts of data set)
        /// If path is empty the whole data structure is returned
        /// </summary>
        /// <param name="parameterPath">
        /// Parameter Path allows to access individual parameters of the XML configuration structure. If the path is empty the whole data structure is used.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// XML document with parameter information.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0",
            Justification = "Validation of incoming arguments ensured via validationconstraints attribute.")]
        [Synchronous(
            forcedType: ExecutionType.Synchronous,
            rank: 8)]
        public string GetParameters(string parameterPath)
        {
            // This is the same topology list as in Config, without the container calls.
            var nestedSignals = new NestedSynchronousAttribute(
                    FDTSignals.IFdtTopology.GetDtmForSystemTag,
                    FDTSignals.IFdtTopology.ReleaseDtmForSystemTag,
                    FDTSignals.IFdtTopology.GetChildNodes,
                    FDTSignals.IFdtTopology.GetDtmInfoList,
                    FDTSignals.IFdtTopology.GetParentNodes,
                    FDTSignals.IFdtTopology.CreateChild,
                    FDTSignals.IFdtTopology.DeleteChild,
                    FDTSignals.IFdtTopology.MoveChild);
            string result = (string)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateNestedSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmParameter.Incoming.GetParameters.Request,
                    string.Empty,
                    nestedSignals,
                    parameterPath));
            // An empty answer, which includes the string.Empty default, is replaced by the last
            // non-empty answer. The cache holds one value for all parameter paths, so the
            // replacement may have been fetched for a different path. Before the first non-empty
            // answer the replacement is the initial value. A null answer does not count as empty
            // here: it is returned and also overwrites the cache.
            if (result == "")
            {
                result = this._LastValidGetParametersResponse;
            }
            else
            {
                this._LastValidGetParametersResponse = result;
            }

            return result;
        }

        #endregion

        #region IDtmChannel Members

        /// <summary>
        /// Gets the addressable children of the current DTM node. When the node is not a DTM node an empty array is returned.
        /// </summary>
        /// <returns>The channel collection.</returns>
        public IFdtChannelCollection GetChannels()
        {
            var fdtChannels = new FDTChannelCollection();
            var channelsStructured = new FDTChannelCollection();
            var channels = (DtmChannelCollection)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    DefaultReturnValues.IDtmChannel.GetChannels,
                    FDTSignals.IDtmChannel.Incoming.GetChannels.Request));
            // With a null answer the cache stays as it was. Both the returned collection and the
            // scheduler's set are then empty.
            if (channels != null)
            {
                foreach (DtmChannel channel in channels.Values)
                {
                    FDTChannel fdtChannel = null;
                    // Channel wrappers are kept across calls by identifier and updated in place. A
                    // channel that is reported again keeps the same wrapper object.
                    if (this._channel.ContainsKey(channel.Identifier))
                    {
                        fdtChannel = this._channel.GetChannel(channel.Identifier);
                        fdtChannel.Update(channel);
                    }
                    else
                    {
                        // Only process channels get a new wrapper; any other channel type goes to
                        // DbC.Fail.
                        if (channel.ChannelType == DtmChannelType.Process)
                        {
                            // New process channel wrappers get the routed engine and this host,
                            // not the raw engine.
                            fdtChannel = new FDTProcessChannel(channel, this.ExecutionEngine, this);
                        }
                        else
                        {
                            DbC.Fail(this, "Invalid channel type");
                        }

                        this._channel.Add(channel.Identifier, fdtChannel);
                    }

                    // The returned collection is keyed by channel identifier. The collection given
                    // to the scheduler is keyed by channel path.
                    fdtChannels.Add(channel.Identifier, fdtChannel);

                    channelsStructured.Add(channel.ChannelPath, fdtChannel);
                }

                // Wrappers for channels the DTM no longer reports are dropped from the cache.
                foreach (FDTChannel fdtChannel in this._channel.Values)
                {
                    if (!channels.ContainsKey(fdtChannel.Identifier))
                    {
                        this._channel.Remove(fdtChannel.Identifier);
                    }
                }
            }

            // The scheduler's channel set is replaced on every call, also with an empty
            // collection.
            this._OutgoingScheduler.SetChannels(channelsStructured);

            return fdtChannels;
        }

        #endregion

        #region IDtmActiveXInformation Members


        /// <summary>
        /// Gets the ActiveX Program Id of the function.
        /// </summary>
        /// <description>
        /// This method must return the ProgId of the GuiProgId of the function specified by the FunctionCall using the host API. If the information is not stored within the host then the method must return the last value stored at the device specific function name, maybe just statically stored in the DTM.
        /// </description>
        /// <param name="functionCall">
        /// XML structure defined by specific function set.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>the ActiveX Program Id of the corresponding ActiveX
        /// </returns>
        public string GetActiveXProgId(string functionCall)
        {
            return (string)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    string.Empty,
                    FDTSignals.IDtmActiveXInformation.GetActiveXProgId.Request,
                    functionCall));
        }

        /// <summary>
        /// Gets the ActiveX GUID of the function.
        /// </summary>
        /// <description>
        /// This method must return the GUID of the GuiGuId of the function specified by the FunctionCall using the host API. If the information is not stored within the host then the method must return the last value stored at the device specific function name, maybe just statically stored in the DTM.
        /// </description>
        /// <param name="functionCall">
        /// XML structure defined by specific function set.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>the ActiveX GUID of the corresponding ActiveX
        /// </returns>
        public string GetActiveXGuid(string functionCall)
        {
            return (string)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    string.Empty,
                    FDTSignals.IDtmActiveXInformation.GetActiveXGuid.Request,
                    functionCall));
        }

        #endregion

        #region IFdtEvents Members

        /// <summary >
        /// Notifies that "a lock" was performed on a data set somewhere in the network topology tree.
        /// </summary>
        /// <description>
        /// This notification event is sent, when one of the DTMs lock some/one DataSet. The DTM is automatically locked via the DTM-API, too.
        /// </description>
        /// <param name="systemTag">
        /// Identifier (class or instance):specifies the systemTag of the corresponding lock or unlock() operation.
        /// Its content must be used, if the DTM has stored more than one systemTag.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="userName">
        /// Informs that lock or unlock event happened, also which user or service application is responsible for the lock or unlock event.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 -->
        public void OnLockDataSet(string systemTag, string userName)
        {
            // The frame's systemTag is not forwarded. The request carries the user name and this
            // DTM's own reference, which stays null until Environment.
            this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateAsynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager,
                        FDTSignals.IFdtEvents.OnLockDataSet.Request,
                        null,
                        AsynchronousCallType.AsynchronousNotification,
                        false,
                        userName,
                        this._HostRuntimeInformation.DtmReference));
        }

        /// <summary>
        /// Notifies the DTM that some data has changed in the FDT Frame or in some other DTM
        /// </summary>
        /// <param name="systemTag">
        /// Identifier (class or instance): specifies the systemTag of the corresponding lock or unlock() operation.
        /// Its content must be used, if the DTM has stored more than one systemTag.
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="fdtXmlDocument">
        /// fdtXmlDocument is needed for parameters and identification and is defined in DTM specification.
        /// fdtXmlDocument stores specific data block
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        public void OnParameterChanged(string systemTag, string fdtXmlDocument)
        {
            // As with the lock event, the frame's systemTag is not forwarded; this DTM's own
            // reference is sent with the document.
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtEvents.OnParameterChanged.Request,
                    null,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    fdtXmlDocument,
                    this._HostRuntimeInformation.DtmReference));
        }

        /// <summary >
        /// Notifies that on one of the data sets was "an unlock" performed somewhere in the topology containing this DTM.
        /// </summary>
        /// <description>
        /// This notification event is sent, when one of the DTMs succeeded in unlock some/one/all data set(s).
        /// </description>
        /// <param name="systemTag">
        /// Identifies the systemTag of the corresponding lock or unlock() operation.
        /// Its content must be used, if the object external to the DTM has stored more than one systemTag.
        /// Identifier which object will be locked (class or instance):systemtag of the DTM, systemTag of other targets by the used provider...
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="userName">
        /// Informs that "a lock" or "an unlock" event happened, also which user or service application is responsible for this "unlock" event.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true: if unlock action is allowed and should be performed by the DTM, false: the DTM remains locked/unlocked. See IFdtContainer and
        /// IPersistencyServices interfaces for more details.
        /// </returns>
        public bool OnUnlockDataSet(string systemTag, string userName)
        {
            // This is sent as a notification, yet the result is cast to bool; false is the default
            // answer.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtEvents.OnUnlockDataSet.Request,
                    false,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    userName,
                    this._HostRuntimeInformation.DtmReference));
        }

        /// <summary >
        /// Event Notification, that a parameter of a child DTM node has changed.
        /// </summary>
        /// <description>
        /// When the one child DTM changes some parameters the DTM is informed about that. Additional to that, the DTM can ask for "that changed parameter" using the IFdtTopology interface, methods GetDtmInfoList, GetParentNodes or GetChildNodes
        /// </description>
        /// <param name="systemTag">
        /// Identifies the changed node inside the local data structure
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        public void OnChildParameterChanged(string systemTag)
        {
            // Only this DTM's reference is sent; the changed child's systemTag is not forwarded.
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                                ExecutionModes.IncomingUsedParkedThreadManager,
                                FDTSignals.IFdtEvents.OnChildParameterChanged.Request,
                                null,
                                AsynchronousCallType.AsynchronousNotification,
                                false,
                                this._HostRuntimeInformation.DtmReference));
        }

        #endregion

        #region IFdtCommunicationEvents

        /// <summary>
        /// Gets the information from the host with a communication abort.
        /// </summary>
        /// <param name="communicationReference">
        /// The communication reference.
        /// </param>
        public void OnAbort(string communicationReference)
        {
            // The communication reference is passed as given. Unlike the invoke ids in the other
            // events, it is not lowercased.
            var request = new CommunicationEventsData.OnAbort.Request(communicationReference);
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtCommunicationEvents.Incoming.OnAbort.Request,
                    null,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    request));
        }

        /// <summary>
        /// Gets the information from the host with a communication request response.
        /// </summary>
        /// <param name="invokeId">
        /// The invoke ID.
        /// </param>
        /// <param name="response">
        /// The response.
        /// </param>
        public void OnConnectResponse(string invokeId, string response)
        {
            var request = new CommunicationEventsData.OnConnectResponse.Request(NormalizeInvokeId(invokeId), response);
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtCommunicationEvents.Incoming.OnConnectResponse.Request,
                    null,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    request));
        }

        /// <summary>
        /// Gets the information from the host with a communication disconnect response.
        /// </summary>
        /// <param name="invokeId">
        /// The invoke id.
        /// </param>
        /// <param name="response">
        /// The response.
        /// </param>
        public void OnDisconnectResponse(string invokeId, string response)
        {
            var request = new CommunicationEventsData.OnDisconnectResponse.Request(NormalizeInvokeId(invokeId), response);
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtCommunicationEvents.Incoming.OnDisconnectResponse.Request,
                    null,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    request));
        }

        /// <summary>
        /// Gets the information from the host with a communication transaction response.
        /// </summary>
        /// <param name="invokeId">
        /// The invoke id.
        /// </param>
        /// <param name="response">
        /// The response.
        /// </param>
        public void OnTransactionResponse(string invokeId, string response)
        {
            var request = new CommunicationEventsData.OnTransactionResponse.Request(NormalizeInvokeId(invokeId), response);
            this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IFdtCommunicationEvents.Incoming.OnTransactionResponse.Request,
                    null,
                    AsynchronousCallType.AsynchronousNotification,
                    false,
                    request));
        }
        #endregion

        #region IPersistXXX Implementation

        /// <summary>
        /// The Frame Application invokes at this point the DTM to save all its persistent data.
        /// This method is present in both V1.2 and V2.0 of FDT 
        /// </summary>
        /// <param name="pStm">
        /// Memory stream. For example: (MemoryStream)
        /// </param> <!-- in --><!-- mandatory --><!-- @ref --><!-- %Contract-attribute-value --> 
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2202:Do not dispose objects multiple times",
            Justification = "DTMs disposes the pStm object and the memory stream is knows this.")]
        [Synchronous(rank: 12)]
        public void Save(UCOMIStream pStm)
        {
            // The empty byte array is only the default answer. The result of the call is not used,
            // and the stream goes to the DTM unchanged.
            var request = CallRuntimeInformation.CreateSynchronousIncoming(
                ExecutionModes.IncomingUsedParkedThreadManager,
                new byte[0],
                FDTSignals.IPersistXXX.Save.Request,
                pStm);

            this.ExecutionEngine.Execute(request);
        }

        /// <summary>
        /// This method is present in both V1.2 and V2.0 of FDT 
        /// </summary>
        /// <returns>
        /// The max size
        /// </returns>
        [Synchronous(rank: 13)]
        public long GetSizeMax()
        {
            // The default must stay a long literal. The result is unboxed with (long), and if the
            // default is ever returned, a boxed int 0 would throw InvalidCastException.
            return (long)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    0L,
                    FDTSignals.IPersistXXX.GetSizeMax.Request));
        }

        #endregion

        #region IDtmImportExport Implementation

        /// <summary>
        /// Exports all existing data. Supports encryption of the exported data. The encryption provider must be loaded into the DTM by using the IObject mechanism on the interface from local COM object with FdtV12_DataProvider.FdtV12_DataProvider.FdtV12_DataProvider interface.
        /// </summary>
        /// <returns>
        /// The return value must contain the encrypted exported data. It is recommended to store the information in XML format, because the common intension of the exported information is to be processed in any kind of tool.
        /// </returns>
        public byte[] Export()
        {
            return (byte[])this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmImportExport.Export.Request));
        }

        #endregion

        #region IDtmDocumentation Implementation

        /// <summary >
        /// Retrieves the documentation or help for the specified command of the DTM.
        /// </summary>
        /// <description>
        /// <para>
        /// When a frame application invokes this method we expects that the DTM does not change it's
        /// operating state.
        /// Only the DTM application function state may change behind the scene.
        /// </para>
        /// </description>
        /// <param name="functionCall">
        /// Defines the concrete function out of the function set. It is the XML structure specified by function set.
        /// DTM in function call state: XML tree defines function call.
        /// DTM in configuration state: responds function call of main data structure.
        /// DTM in application state: XML tree defines application call.
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// returns the documentation information as string. When refer to HTML content - (e.g. content of first documentation group) - the email address must be in the files.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not a good method. Rework object in future.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.TraceHelper.WriteLine(System.String)", Justification = "The call is used only for temporary tracing.")]
        public string GetDocumentation(string functionCall)
        {
            var request = new DocumentationData.GetDocumentation.Request(functionCall);

            ExecutionModes executionModes = ExecutionModes.IncomingUsedParkedThreadManager;
            // AppDomain.GetCurrentThreadId returns the operating-system thread id, not the managed
            // thread id, so GUIThreadId must be of the same kind or this test never holds. When
            // the call arrives on the GUI thread, the wait runs in DoEvents mode instead of
            // through the parked thread manager.
            if (AppDomain.GetCurrentThreadId() == this._HostRuntimeInformation.GUIThreadId)
            {
                //// Execution of a call out of the GUI Thread.
                executionModes = ExecutionModes.IncomingUsedDoEvents;
            }

            // The localized default is used twice: as the engine's default response, and when the
            // response carries null documentation.
            string defaultResult = DefaultReturnValues.IDtmDocumentation.GetDefaultDocumentation(this._Localizer);
            var response = (DocumentationData.GetDocumentation.Response)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateSynchronousIncoming(
                    executionModes,
                    new DocumentationData.GetDocumentation.Response(defaultResult),
                    FDTSignals.IDtmDocumentation.GetDocumentation.Request,
                    request));

            // The default applies only when the response object exists but its documentation is
            // null.
            return response.Documentation ?? defaultResult;
        }

        #endregion
        #region IDtmOnlineParameter Members


        /// <summary >
        /// Cancels the a formerly started DownloadRequest or UploadRequeststarted action by sending the signal IDtmOnlineParameter.CancelAction.request to a DTM.
        /// </summary>
        /// <description>
        /// <para >
        /// A running download or upload process must be stopped by invoking the DTM. The operation and transaction must be finished, its connection closed, and it may involve an acknowledge. It might be possible that a DTM typically sends an internal message to release the "cancelAction" method immediately. It is responsibility of the DTM to acknowledge the host with an "irregularDownloadFinished" or "irregularUploadFinished" event notification.
        /// </para>
        /// </description>
        /// <param name="invokeId">
        /// Correlation ID that identifies the operation
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <returns>
        /// true: if the DTM accepts to cancel the procedure, false if the DTM is not able cancel the procedure.
        /// </returns>
        public bool CancelAction(string invokeId)
        {
            // CancelAction must use the id of the running upload or download; case differences do
            // not matter after normalization.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmOnlineParameter.CancelAction.Request,
                    false,
                    AsynchronousCallType.AsynchronousRequest,
                    true,
                    NormalizeInvokeId(invokeId)));
        }

        /// <summary>
        /// This method is called to download the parameters of the specified data block ("download") to the device.
        /// </summary>
        /// <description>
        /// The DTM starts to read of a parameter set of the device specified within the work flow.
        /// Five parameters are transferred at the same time: channelName, channelType, communicationReference, targetAddress, referenceType.
        /// These parameters are required depending on the communication protocol used to create a communication channel.
        /// These parameters are for example provided by an open communication interface from Microsoft in the IOPC_EU_AddressSpace and various IOPC_EU_communication objects If the communication interface does not provide all parameters than setPropertyValue has to be used before calling connectResponse! (e.g. ExtensionProperties).
        /// Frame Application   "r  r DTM
        /// X.setParameterInformation(...); // Frame Application server runs with Microsoft limitations in Release 3.0
        /// X.downloadRequest(parameterPath, invokeId) ----------->
        /// (...)";
        /// Profibus DTM: lock parameterized devices if ([ParameterSetConfigurationMsg.Lock] and ChangeDeviceAddress == false)
        /// "(...)_Server.dtmIdentification.getDeviceInformation(0,0x0202,1)
        /// <---------- ()
        /// (...)
        /// "(...)_Server.dtmIdentification.getIdentification(0)
        /// <---------- ()
        /// (...)
        /// "(...)_Server.provider.lock(lockedSystemTags);
        /// <---------- ()
        /// IDtmOnlineParameter.onDownloadProgressInfo <---------- ()
        /// communication.connect (connectReference, false, 1000) ------->
        /// IFdtCommunicationEvents.onConnectResponse xxx<---------- ()
        /// IDtmOnlineParameter.onDownloadProgressInfo <---------- ()
        /// communication.abort ("", 1000)
        /// IFdtCommunicationEvents.onAbort <---------- ()
        /// communication.connect (connectReference, false, 1000) ---------->
        /// IFdtCommunicationEvents.onConnectResponse xxx<---------- ()
        /// IDtmOnlineParameter.onDownloadProgressInfo <---------- ()
        /// IDtmOnlineParameter.onDownloadFinished<---------- ()
        /// "(...)_Server.provider.unlock(lockedSystemTags); // The application only unlock the previously locked nodes but it is not possible to unlock one node of more than the complete tree
        /// <---------- ()
        /// the application locks "all devices of the bus segment that access to the the address of the device to be configured" - all devices of selected network with lock in configuration data
        /// </description>
        /// <param name="invokeId">
        /// Correlation ID that identifies the operation
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="parameterPath">
        /// Path to the structure if the optional path was set by the DTM
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>True, the DTM accepts to perform a downloadRequest, otherwise false.</returns>
        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            // The invoke id is lowercased like all others, so a later CancelAction with the same
            // id in any case refers to this download.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmOnlineParameter.DownloadRequest.Request,
                    false,
                    AsynchronousCallType.AsynchronousRequest,
                    true,
                    NormalizeInvokeId(invokeId),
                    parameterPath));
        }

        /// <summary >
        /// This function is called for getting the parameters ("upload") of the specified data block from the device.
        /// </summary>
        /// <description>
        /// <list type="">
        /// <item>
        /// Frame Application   "r  r DTM
        /// X.setParameterInformation(...); // Frame Application server runs with Microsoft limitations in Release 3.0
        /// X.uploadRequest(parameterPath, invokeId) ----------->
        /// (...)_Server.dtmIdentification.getDeviceInformation(0,0x0202,1)
        /// <---------- ()
        /// (...)_Server.dtmIdentification.getIdentification(0)
        /// <---------- ()
        /// (...)_Server.provider.lock(lockedSystemTags);
        /// <---------- ()
        /// IDtmOnlineParameter.onUploadProgressInfo <---------- ()
        /// communication.connect (connectReference, false, 1000) ------->
        /// IFdtCommunicationEvents.onConnectResponse xxx<---------- ()
        /// IDtmOnlineParameter.onUploadProgressInfo <---------- ()
        /// communication.abort ("", 1000)
        /// IFdtCommunicationEvents.onAbort <---------- ()
        /// communication.connect (connectReference, false, 1000) ---------->
        /// IFdtCommunicationEvents.onConnectResponse xxx<---------- ()
        /// IDtmOnlineParameter.onUploadProgressInfo <---------- ()
        /// IDtmOnlineParameter.onUploadFinished<---------- ()
        /// (...)_Server.provider.unlock(lockedSystemTags); // The application only unlock the previously locked nodes but it is not possible to unlock one node of more than the complete tree
        /// <---------- ()
        /// the application locks "all devices of the bus segment that access to the the address of the device to be configured" - all devices of selected network with lock in configuration data
        /// </item>
        /// </list>
        /// </description>
        /// <param name="invokeId">
        /// Correlation ID that identifies the operation
        /// </param> <!-- in --><!-- mandatory --><!-- %String --><!-- %1 --> 
        /// <param name="parameterPath">
        /// Path to the structure if the optional path was set by the DTM
        /// </param> <!-- in --><!-- optional --><!-- %String --><!-- %1 --> 
        /// <returns>True, the DTM accepts to perform a uploadRequest, otherwise false.</returns>
        public bool UploadRequest(string invokeId, string parameterPath)
        {
            // The upload is correlated the same way as the download: by the lowercased invoke id.
            return (bool)this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateAsynchronousIncoming(
                ExecutionModes.IncomingUsedParkedThreadManager,
                    FDTSignals.IDtmOnlineParameter.UploadRequest.Request,
                    false,
                    AsynchronousCallType.AsynchronousRequest,
                    true,
                    NormalizeInvokeId(invokeId),
                    parameterPath));
        }

        #endregion
        public IGuiMessageConnector GetGuiMessageConnector()
        {
            // Besides the topology calls, the GUI connector request lets channel and parameter
            // calls through while it is pending.
            var nestedSignals = new NestedSynchronousAttribute(
                    FDTSignals.IFdtTopology.GetDtmForSystemTag,
                    FDTSignals.IFdtTopology.ReleaseDtmForSystemTag,
                    FDTSignals.IFdtTopology.CreateChild,
                    FDTSignals.IFdtTopology.GetChildNodes,
                    FDTSignals.IFdtTopology.GetParentNodes,
                    FDTSignals.IDtmChannel.Outgoing.GetChannels,
                    FDTSignals.IDtmParameter.Outgoing.GetParameters,
                    FDTSignals.IDtmParameter.Outgoing.SetParameters);

            // The as-cast turns the null default and any result that is not a connector into null.
            return this.ExecutionEngine.Execute(
                CallRuntimeInformation.CreateNestedSynchronousIncoming(
                    ExecutionModes.IncomingUsedParkedThreadManager,
                    InternalSignals.GetGuiConnector.Incoming.GetGuiConnector.Request,
                    null,
                    nestedSignals)) as IGuiMessageConnector;
        }

        /// <summary>
        /// The persistence data handled by the COM server.
        /// </summary>
        /// <param name="data">
        /// The data to be handle by reference.
        /// </param>
        /// <param name="deviceApplicationFolder">
        /// The device application folder.
        /// </param>
        public void SetPersistentData(object data, string deviceApplicationFolder)
        {
            DbC.RequireParameterNotNull(this, data);
            DbC.RequireParameterNotNull(this, deviceApplicationFolder);

            // Only the data is kept; the folder is checked for null but not stored. This must run
            // before Environment for Environment to start with Load.
            this._PersistentData = data;
        }

        /// <summary>
        /// The default comparison is ordinal and case-insensitive. For example, "Frame.exe" matches
        /// "FRAME.EXE". Equality means Compare returns 0.
        /// </summary>
        public bool IsFrameApplicationProcessNameEquals(string desiredProcessName, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            return string.Compare(this._HostRuntimeInformation.FrameApplicationInformation.ProcessName, desiredProcessName, stringComparison) == 0;
        }

        /// <summary>
        /// This stops the raw engine directly, not through the filter supervisor. The shutdown call
        /// is passed on unchanged.
        /// </summary>
        public void StopExecutionEngine(Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer shutdownCall)
        {
            this._ExecutionEngine.Stop(shutdownCall);
        }
        #region Auxiliaries

        /// <summary>
        /// The start system.
        /// </summary>
        /// <param name="requestFromStateUp">
        /// The request from state up.
        /// </param>
        /// <returns>
        /// True, if startup was successful otherwise false.
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1300:SpecifyMessageBoxOptions", Justification = "Not used here.")]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Catch all exceptions because this method is not allowed to throw any exception over COM-Interface.")]
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", MessageId = "ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.ExecutionEngine.ICallContainer.InformFaultHandler(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException,System.Boolean,System.Type)", Justification = "Should be handled at this place.")]
        private bool StartSystem(RequestSignal requestFromStateUp)
        {
            bool result;

            // The application information is read once and given to the filter supervisor before
            // the server is initialized. The filters are therefore loaded before the first signal
            // of the start sequence passes through them.
            Hashtable applicationInformation = this._ApplicationLifetimeManager.GetApplicationInformation();
            if (this._FilterSupervisor != null)
            {
                this._FilterSupervisor.Load(applicationInformation);
            }

            // Every later step runs only while result stays true. A failed server initialization
            // leaves the engine unstarted, and the caller returns false.
            // _FrameApplicationReference and the DTM reference must already be set by Environment;
            // below, the frame info is read from the former without a null check.
            result = this._ApplicationLifetimeManager.InitializeDASServer(this._FrameApplicationReference, this._HostConnector, this._ExecutionEngine, applicationInformation, this._HostRuntimeInformation.DtmReference);

            if (result)
            {
                // The state-up signal carries no arguments, and its return value is not checked.
                // The caller chooses it: InitNew for a new configuration, Load for stored data.
                // Only the following Environment request decides the result.
                this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager,
                        requestFromStateUp));
            }

            if (result)
            {
                // On the Load path this is the object stored by SetPersistentData. On the InitNew
                // path it is null unless SetPersistentData ran earlier.
                result = (bool)this.ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateSynchronousIncoming(
                        ExecutionModes.IncomingUsedParkedThreadManager,
                        false,
                        FDTSignals.IDtm.Environment.Request,
                        this._PersistentData,
                        this._FrameApplicationReference.FrameInfo));
            }

            // A language set through SetLanguage is replayed once the engine is up. If the DTM
            // refuses it, the whole start reports false, and InitNew or Environment then return
            // false to the frame.
            if (result && _LanguageId != null)
            {
                // The stored nullable language id is boxed with its value; this branch runs only
                // when it holds one.
                result = (bool)this.ExecutionEngine.Execute(
                        CallRuntimeInformation.CreateSynchronousIncoming(
                                ExecutionModes.IncomingUsedParkedThreadManager,
                                false,
                                FDTSignals.IDtm.SetLanguage.Request,
                                _LanguageId));
            }

            return result;
        }

        /// <summary>
        /// Every invoke id from the frame is lowercased with the invariant culture before it enters
        /// the engine. A request and the responses that refer to it therefore match whatever case
        /// the frame used, and two ids that differ only in case count as one id. For example,
        /// "Inv-7A" and "INV-7a" both become "inv-7a". A null id fails the contract check instead
        /// of being passed on.
        /// </summary>
        private string NormalizeInvokeId(string invokeId)
        {
            DbC.RequireParameterNotNull(this, invokeId);

            return invokeId.ToLowerInvariant();
        }
        #endregion
        #region IFDTXmlValidator Members
        /// <summary>
        /// Determines whether the specified namespace is valid.
        /// </summary>
        /// <param name="fdtNamespaceNode">The <see cref="FDTNamespaceNode"/>.</param>
        /// <param name="document">The xml document.</param>
        /// <returns>True if the document is valid, otherwise false.</returns>
        public bool IsValid(FDTNamespaceNode fdtNamespaceNode, string document)
        {
            bool result = true;
            string[] schemas = fdtNamespaceNode.GetSchemas();

            // A namespace node without schemas counts as valid without any check.
            if (schemas != null)
            {
                // Schemas are resolved against the path read from the container in Environment.
                var xmlValidator = new XmlValidator(document, this._HostRuntimeInformation.XmlSchemaPath, schemas);
                BrinoLinException xmlException = xmlValidator.Validate();

                if (!xmlException.IsSuccess())
                {
                    // A failure is reported to the frame through OnErrorMessage with this DTM's
                    // system tag. Both references come from Environment.
                    this._FrameApplicationReference.DtmEvents.OnErrorMessage(
                       this._HostRuntimeInformation.DtmReference.SystemTag, 
                       "XML Document validation error: " + xmlException.ToString());
                    result = false;
                }
            }

            return result;

        }

        #endregion

    }
}
