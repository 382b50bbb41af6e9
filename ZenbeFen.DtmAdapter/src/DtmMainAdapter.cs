using System;
using System.Linq;
using Jigfdt.Fdt100;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Jigfdt.COMInterop;
using System.Runtime.InteropServices;
using FdiStandard;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
using Fdt.Dtm.CommonComponent.Contract.Threading;
using System.Windows.Forms;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.DtmAdapter.Infrastructure.Diagnostics;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.DtmAdapter.FdtLayer;
using System.IO;
using System.Security;
using Fdt.Dtm.CommonComponent.Infrastructure.SystemTags;
using Fdt.Frame;

namespace ZenbeFen.DtmAdapter
{
    /// <summary>
    /// Proxy using for the Fdi11Host dtm.
    /// </summary>
    [ComVisible(true)]
    [Guid("5D4FB0AC-B3DC-432B-A210-249B67308E08")]
    [ProgId("iDTM.FDICORE.1.8.101.0")]
	public sealed class DtmMainAdapter : IDtm,
                                          IDtm2,
                                          IDtmInformation,
                                          IDtmInformation2,
                                          IDtmParameter,
                                          IDtmOnlineParameter,
                                          IDtmDocumentation,
                                          IDtmActiveXInformation,
                                          IGuiMessageConnectorProvider,
                                          IFdtEvents,
                                          IFdtCommunicationEvents,
                                          IFdiDtmGuiThreadCallback,
                                          IDtmChannel,
                                          UCOMIPersistStreamInit, // Jigdfdt has no [ComVisible]-Attribut on this interface. Fdi11Host has only IDtm *directly*
                                          UCOMIPersist
	{
		#region private members
        /// <summary>
        /// All calls arrive from the frame through the older component interface and are handed on
        /// to this host; the adapter keeps no state of its own beyond environment setup.
        /// </summary>
        private readonly ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.IDtmCalls _Fdt12Host;
        /// <summary>
        /// Owns the GUI thread; Release shuts it down first, before any service that might still
        /// post work to it is torn down.
        /// </summary>
        private readonly GuiThreadExecutionManager _GuiThreadManager;
        /// <summary>
        /// Set to null at the end of Release, which is why the logging helpers and
        /// GuiThreadCallback check it for null.
        /// </summary>
        private IDtmAdapterEnvironment _Env;
        /// <summary>
        /// Read from the data folder during the first Environment call and registered in the
        /// container, so it is null until then.
        /// </summary>
        private ProductSettings _ProductSettings;
        
		#endregion private members

		#region properties
        /// <summary>
        /// The environment delegate function. 
        /// It changes after the first call of <see cref="IDtm.Environment"/>
        /// </summary>
        private Func<string, IFdtContainer, bool> _EnvironmentHandler { get; set; }

		#endregion properties
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DtmMainAdapter"/> class.
        /// </summary>
        public DtmMainAdapter()
        {
            // Init environment
            _Env = DtmAdapterEnvironment.NewInstance(this);

            //register the Dtm
            _Env.IoC.RegisterInstance<DtmMainAdapter>(this);

            //Init threads
            _GuiThreadManager = _Env.IoC.GetInstance<GuiThreadExecutionManager>();

            //Initialize Fdi12Host
            _Fdt12Host = _Env.IoC.GetInstance<IDtmCalls>();

            //Set IDtm and IDtmInformation delegates
            _EnvironmentHandler = EnvironmentDtmProxy;
        }

        #region Methodes

        /// <summary>
        /// Factory used by the container to build the host: the host gets the GUI thread's
        /// execution provider and thread id, so its calls can be marshalled to that thread.
        /// </summary>
        static internal ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.IDtmCalls Fdt12HostInitializer(global::LightInject.IServiceFactory ioc)
        {
            // The GUI thread manager must resolve before the host, because the host needs its
            // provider and thread id at construction.
            var guiThreadManager = ioc.GetInstance<GuiThreadExecutionManager>();

            return new ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.FDT12Host(ioc.GetInstance<IDtmAdapterEnvironment>(),
                                                guiThreadManager.ExecutionProvider,
                                                guiThreadManager.GUIThreadId);
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        public void  Release()
        {
            //shutdown the gui thread 
            _GuiThreadManager.Release();

            //release all services hosted by lifetime manager
            _Env?.IoC?.GetInstance<Managers.LifetimeManager>()?.Release();

            //Removing the Jigfdt.FDT12Host
            (_Fdt12Host as IDisposable)?.Dispose();

            //Stop the logger
            (_Env.Logger as DtmLogger)?.Close();

            //Shutdown the DtmAsyncOperation
            (_Env.AsyncOperation as IDisposable)?.Dispose();

            //Release the environment
            _Env.Release();
            // After this, LogEnter and LogExit skip logging, and GuiThreadCallback no longer calls
            // Release again; the other members still dereference _Env and would throw.
            _Env = null;
        }

        #endregion
        #region IDtm and IDtmInformation methodes

        /// <summary>
        /// Environment function to support old behaviour version Fdt-1000
        /// </summary>
        /// <param name="dtmRootPathOrSystemTag">in newer versions the subPath of the Dtm is added to this parameter,
        /// the old Fdt-1000 version expects at this point of the Dtm path.</param>
        /// <param name="container"></param>
        /// <returns></returns>
        public bool Environment(string dtmRootPathOrSystemTag, IFdtContainer container)
        {
            // Each forwarding method logs an entry, calls the host through the matching interface,
            // then logs the exit with the result. An exception from the host skips the exit log.
            LogEnter(nameof(IDtm) + "." + nameof(Environment));

            // The first call runs EnvironmentDtmProxy, which sets up paths, logger and settings;
            // every later call runs EnvironmentFdtFrame, which passes the system tag on to the
            // host.
            bool result = _EnvironmentHandler.Invoke(dtmRootPathOrSystemTag, container);
            //after first call switch the handler of this method
            _EnvironmentHandler = EnvironmentFdtFrame;

            // The handler is switched even when the first call returns false or throws before
            // reaching here; a throw leaves the proxy handler in place, so the next call runs the
            // setup again.
            LogExit(nameof(IDtm) + "." + nameof(Environment), result);

            // On the first call this is always true, because EnvironmentDtmProxy never returns
            // false.
            return result;
        }

        /// <summary>
        /// Manage the environment call
        /// </summary>
        /// <param name="dtmRootPathRelative"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public bool EnvironmentDtmProxy(string dtmRootPathRelative, IFdtContainer container)
        {
            // A test root path for this instance takes precedence; otherwise the relative argument
            // is joined to the common DTM root path. Path.Combine returns the argument alone if it
            // is rooted.
            _Env.DtmRootPath = DtmAdapterTestEnvironment.GetDtmRootPath(_Env.InstanceId) ?? Path.Combine(KnownPath.DtmRootPathCommonPart, dtmRootPathRelative);

            // The data path is derived from the root path unless the test environment supplies
            // one, so the root path must be set first.
            _Env.DtmDataPath = DtmAdapterTestEnvironment.GetDtmDataPath(_Env.InstanceId) ?? _Env.DtmRootPath.ToDtmDataPath();

            ((DtmLogger)_Env.Logger).Initialize(DtmLoggerInstanceType.FdtDtm, _Env.InstanceId.GlobalId, _Env.DtmRootPath, new FrameTraceStub());

            // Needs DtmDataPath, so it must come after the path is set; the logger is initialized
            // just before so that problems while loading can be logged.
            _ProductSettings = ProductSettings.FromFolder(_Env.DtmDataPath);

            // Registered so that later resolutions from the container receive the settings read
            // here.
            _Env.IoC.RegisterInstance(_ProductSettings);

            // The language starts from the default culture; a later SetLanguage call is passed to
            // the host, not applied here.
            _Env.DtmLanguage = Managers.DtmLocalization.DefaultCulture.Name;

            // The argument is used only as a relative path here; the container is not passed to
            // the host on this first call.
            return true;
        }

        /// <summary>
        /// Call the original DTM environment method.
        /// </summary>
        /// <param name="systemTag">system tag</param>
        /// <param name="container">ifdtcontainer</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool EnvironmentFdtFrame(string systemTag, IFdtContainer container)
        {
            // The adapter's own copy of the tag is updated before the host runs, so code reading
            // the environment during the host's Environment call already sees the new tag.
            UpdateSystemTag(systemTag);
            // From the second Environment call on, the argument is treated as a system tag rather
            // than a path.
            return ((IDtm)_Fdt12Host).Environment(systemTag, container);
        }

        private void UpdateSystemTag(string systemTag)
        {
            // Guards against calls that arrive after Release has cleared the environment.
            if (_Env != null)
            {
                _Env.DtmAdapterSystemTag = systemTag;
            }
        }

        /// <summary>
        /// Initializes a new configuration.
        /// The individual initialization steps can be invoked by user interactions.
        /// </summary>
        /// <param name="deviceType">an optional device type</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool InitNew(string deviceType)
        {
            // The host alone decides whether a new configuration may start; the adapter adds only
            // logging.
            LogEnter(nameof(IDtm) + "." + nameof(InitNew));

            // Forwarded unchanged; a null device type is passed on as is.
            bool result = ((IDtm)_Fdt12Host).InitNew(deviceType);

            // A false result is only logged here and is not turned into an exception.
            LogExit(nameof(IDtm) + "." + nameof(InitNew), result);

            // The frame receives the host's result directly.
            return result;        
        }

        /// <summary>
        /// Initializes an existing configuration.
        /// The individual initialization steps can be invoked by user interactions.
        /// </summary>
        /// <param name="userInfo">
        /// Arbitrary string. The meaning has to be defined by the caller and the DTM.
        /// </param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool Config(string userInfo)
        {
            // The user info string is opaque to the adapter and is forwarded unchanged.
            LogEnter(nameof(IDtm) + "." + nameof(Config));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).Config(userInfo);

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(Config), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Sets the communication service provider which can be used by the DTM
        /// to send and/or receive data from a field device.
        /// <param name="communication">The communication service provider</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool SetCommunication(IFdtCommunication communication)
        {

            // The communication object is handed to the host; the adapter keeps no reference to
            // it.
            LogEnter(nameof(IDtm) + "." + nameof(SetCommunication));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).SetCommunication(communication);

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(SetCommunication), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// First call to stop all activities of the DTM, e.g. stop invokes
        /// or communication to the gateway or device.
        /// The param changes should be handed over in the method with the suffix "Async".
        /// </summary>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool PrepareToRelease()
        {
            // Only the host is prepared for release here; the adapter's own teardown happens in
            // Release.
            LogEnter(nameof(IDtm) + "." + nameof(PrepareToRelease));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).PrepareToRelease();

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(PrepareToRelease), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Disconnects the DTM from the communication link. All parameter settings remain in the DTM.
        /// This method is suitable to integrate a DTM in the online mode or to
        /// prepare the DTM to go offline manually.
        ///  /// </summary>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool PrepareToReleaseCommunication()
        {
            // Forwarded to the host; the adapter keeps no communication state of its own.
            LogEnter(nameof(IDtm) + "." + nameof(PrepareToReleaseCommunication));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).PrepareToReleaseCommunication();

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(PrepareToReleaseCommunication), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Puts the DTM in a state to select another communication link (e.g. gateway or device).
        /// All parameter data will be lost!
        /// If there is an active communication, it is disconnected.
        /// </summary>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool ReleaseCommunication()
        {
            // Forwarded to the host; the adapter keeps no communication state of its own.
            LogEnter(nameof(IDtm) + "." + nameof(ReleaseCommunication));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).ReleaseCommunication();

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(ReleaseCommunication), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// The gateway has to be deleted in the editor; after this "PrepareToDelete"-method, the DTM is no longer connected to the gateway.
        /// After the following "ReleaseComponent"-method, the config man will clean up and reset the DTM interface.
        /// </summary>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool PrepareToDelete()
        {
            // Forwarded to the host; the adapter keeps no gateway state of its own.
            LogEnter(nameof(IDtm) + "." + nameof(PrepareToDelete));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).PrepareToDelete();

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(PrepareToDelete), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Sets the languageId for the whole IDtm-Interface. Suported in the toolcontrol and gets the language from naviagatorinfo.
        /// </summary>
        /// <param name="languageId">New language</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool SetLanguage(int languageId)
        {
            // Passed to the host only; DtmLanguage in the environment keeps the value set during
            // the first Environment call.
            LogEnter(nameof(IDtm) + "." + nameof(SetLanguage));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).SetLanguage(languageId);

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(SetLanguage), result);

            // The host's result is returned unchanged.
            return result;
        }


        /// <summary>
        /// Returns the available functions of the DTM.
        /// </summary>
        /// <param name="operationState">Operation state "online"/"offline".</param>
        /// <returns>
        /// Returns an XML document with a list of methods and their call syntax.
        /// </returns>
        public string GetFunctions(string operationState)
        {
            // The exit log below records the whole returned XML document.
            LogEnter(nameof(IDtm) + "." + nameof(GetFunctions));

            // Forwarded unchanged to the host.
            string result = ((IDtm)_Fdt12Host).GetFunctions(operationState);

            // The full result string is logged.
            LogExit(nameof(IDtm) + "." + nameof(GetFunctions), result);

            // The host's result is returned unchanged.
            return result;
        }


        /// <summary>
        /// This method execute a function call, parameter up load or and parameter down load.
        /// </summary>
        /// <param name="invokeId">Unique identifier (GUID) to confirm the invoke request.</param>
        /// <param name="functionCall">The function call as an XML document.</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            // The invoke id and the XML call are forwarded unchanged; any response is produced by
            // the host.
            LogEnter(nameof(IDtm) + "." + nameof(InvokeFunctionRequest));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).InvokeFunctionRequest(invokeId, functionCall);

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(InvokeFunctionRequest), result);
                                                               
            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Disable all DTM private dialogs if set to false
        /// </summary>
        /// <param name="enabled">Enable or not the dialogs</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool PrivateDialogEnabled(bool enabled)
        {
            // Forwarded to the host; the adapter itself keeps no dialog state.
            LogEnter(nameof(IDtm) + "." + nameof(PrivateDialogEnabled));

            // Forwarded unchanged to the host.
            bool result = ((IDtm)_Fdt12Host).PrivateDialogEnabled(enabled);

            // The exit log records the result.
            LogExit(nameof(IDtm) + "." + nameof(PrivateDialogEnabled), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// With Environment2 frame info (xml) is able to transfer
        /// to the dtm (no systemTag as in environment and no frame support here!)
        /// </summary>
        /// <param name="dtmRootPathOrSystemTag">root path of the dtm</param>
        /// <param name="container">the IFdtContainer from the app</param>
        /// <param name="frameInfo">frame specific informations for the dtm</param>
        /// <returns>True if success</returns>
        public bool Environment2(string dtmRootPathOrSystemTag, IFdtContainer container, string frameInfo)
        {
            // Shares the one-shot handler switch with Environment, so whichever of the two runs
            // first performs the setup.
            LogEnter(nameof(IDtm2) + "." + nameof(Environment2));

            //save the frameInfo property into the environment obj
            _Env.FrameInfo = frameInfo;
            // The frame info is stored before the handler runs, so the setup path can already read
            // it.
            bool result = _EnvironmentHandler.Invoke(dtmRootPathOrSystemTag, container);

            //after first call switch the handler of this method
            _EnvironmentHandler = EnvironmentFdtFrame;

            // The handler switch above happens whatever the result was.
            LogExit(nameof(IDtm2) + "." + nameof(Environment2), result);

            // The handler's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// The system label of the specific frame which uses the IDtm2 interface.
        /// Only one label is allowed. This label will be used in the frame
        /// specific methods and parameters inside the DTM.
        /// </summary>
        /// <param name="systemGuiLabel">The system label. In addition to the name, the version
        /// of the frame is also available.</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtm2) + "." + nameof(SetSystemGuiLabel));

            // Forwarded through the IDtm2 interface of the host.
            bool result = ((IDtm2)_Fdt12Host).SetSystemGuiLabel(systemGuiLabel);

            // The exit log records the result.
            LogExit(nameof(IDtm2) + "." + nameof(SetSystemGuiLabel), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Returns an XML document with default information about the DTM abilities.
        /// </summary>
        /// <returns>Returns an XML document with DTM abilities.</returns>
        public string GetInformation()
        {
            // The whole XML result is logged on exit.
            LogEnter(nameof(IDtmInformation) + "." + nameof(GetInformation));

            // Forwarded unchanged to the host.
            string result = ((IDtmInformation)_Fdt12Host).GetInformation();

            // The full result string is logged.
            LogExit(nameof(IDtmInformation) + "." + nameof(GetInformation), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// To get further informations for the specified protocol. 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="protocolId"></param>
        /// <returns></returns>
        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // The request and protocol id are forwarded unchanged.
            LogEnter(nameof(IDtmInformation2) + "." + nameof(GetDeviceIdentificationInformation));

            // Forwarded through the IDtmInformation2 interface of the host.
            string result = ((IDtmInformation2)_Fdt12Host).GetDeviceIdentificationInformation(request, protocolId);

            // The full result string is logged.
            LogExit(nameof(IDtmInformation2) + "." + nameof(GetDeviceIdentificationInformation), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion
        #region IPersistStreamInit implementation

        /// <summary>
        /// Must match the Guid attribute on the class, or the frame would restore the persisted
        /// data into a different class.
        /// </summary>
        public void GetClassID(out Guid classId)
        {
            // Parsed on every call; keep it in step with the Guid attribute.
            classId = Guid.Parse("5D4FB0AC-B3DC-432B-A210-249B67308E08");
        }

        /// <summary>
        /// Casts to the concrete host type, so _Fdt12Host must be an FDT12Host here.
        /// </summary>
        void UCOMIPersistStreamInit.GetSizeMax(out long pcbSize)
        {
            // The size comes from the host, so it covers whatever the host writes when saving.
            pcbSize = ((FDT12Host)_Fdt12Host).GetSizeMax();
        }

        /// <summary>
        /// Intentionally empty: a new configuration starts through IDtm.InitNew instead.
        /// </summary>
        void UCOMIPersistStreamInit.InitNew()
        {
        }

        /// <summary>
        /// Always returns 0, which COM reads as S_OK, meaning "dirty", so the frame always saves.
        /// </summary>
        int UCOMIPersistStreamInit.IsDirty()
        {
            // 0 is S_OK, meaning the object reports itself as changed.
            return 0;
        }

        /// <summary>
        /// Delegates to LoadAction, which tolerates streams that cannot be read.
        /// </summary>
        void UCOMIPersistStreamInit.Load(UCOMIStream pStm)
        {
            // Load errors are logged inside LoadAction and not passed back to the frame.
            LoadAction(pStm);
        }

        /// <summary>
        /// The fClearDirty flag is ignored because no dirty state is tracked.
        /// </summary>
        void UCOMIPersistStreamInit.Save(UCOMIStream pStm, bool fClearDirty)
        {
            // The save is performed by the host.
            SaveAction(pStm);
        }
        #endregion
        #region IDtmParameter-Interface
        /// <summary>
        /// Returns all device parameters.
        /// </summary>
        /// <param name="parameterPath">
        /// XPath to a device parameter within the Parameter chunk including comm. reference in device parameters.
        /// The parameter on the first level below the root element is in the first
        /// position.
        /// Ex (remote access):
        /// "/Parameter/../../Level1/Level3[@CommRef=KW.Channel122] and
        /// "/Parameter/Level2[@DtmRef=KW.Channel122]" for a local DTM.
        /// in the HART-DTM is also a subparameter possible!
        /// Empty parameterPath will return the full tree from root.    /// </param>
        /// <returns>
        /// A string with an Xml Document which contains the parameters.
        /// </returns>
        public string GetParameters(string parameterPath)
        {
            // An empty path asks for the whole tree, so the exit log may record a large document.
            LogEnter(nameof(IDtmParameter) + "." + nameof(GetParameters));

            // Forwarded unchanged to the host.
            string result = ((IDtmParameter)_Fdt12Host).GetParameters(parameterPath);

            // The full result string is logged.
            LogExit(nameof(IDtmParameter) + "." + nameof(GetParameters), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Sets device parameters.
        /// </summary>
        /// <param name="parameterPath">
        /// XPath to the device value within the Parameter chunk.
        /// The devive is on the first level below the root element is in the first
        /// position.
        /// Ex (remote access):
        /// "/Parameter/../../Level1/Level3[@CommRef=KW.Channel122] and
        /// /Parameter/Level2[@SUBTag=”KW.Channel122”]" -for a local DTM.
        /// </param>
        /// <param name="fdtXmlDocument">The parameters.</param>
        /// <returns>
        /// Returns true if the call is successful    /// </returns>
        public bool SetParameters(string parameterPath, string fdtXmlDocument)
        {
            // The XML document is forwarded unchanged; the adapter does not validate the path or
            // its content.
            LogEnter(nameof(IDtmParameter) + "." + nameof(SetParameters));

            // Forwarded unchanged to the host.
            bool result = ((IDtmParameter)_Fdt12Host).SetParameters(parameterPath, fdtXmlDocument);

            // The exit log records the result.
            LogExit(nameof(IDtmParameter) + "." + nameof(SetParameters), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion

        #region IDtmChannel-Interface
        /// <summary>
        /// Gets the device supported channels collection
        /// </summary>
        /// <returns>Collection of channels</returns>
        public IFdtChannelCollection GetChannels()
        {
            // The channel collection object comes from the host.
            LogEnter(nameof(IDtmChannel) + "." + nameof(GetChannels));

            // Forwarded unchanged to the host.
            var result = ((IDtmChannel)_Fdt12Host).GetChannels();

            // The collection object itself is logged, not its contents.
            LogExit(nameof(IDtmChannel) + "." + nameof(GetChannels), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion

        #region IDtmOnlineParameter-Interface
        /// <summary>
        /// Stops activities that were waiting for a response from the communication.
        /// The response methods will not be called afterwards.
        /// </summary>
        /// <param name="invokeId">The Unique identifier (GUID) to confirm the cancel action request.</param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool CancelAction(string invokeId)
        {
            // Cancellation is forwarded unchanged; the adapter holds no pending requests of its
            // own.
            LogEnter(nameof(IDtmOnlineParameter) + "." + nameof(CancelAction));

            // Forwarded unchanged to the host.
            bool result = ((IDtmOnlineParameter)_Fdt12Host).CancelAction(invokeId);

            // The exit log records the result.
            LogExit(nameof(IDtmOnlineParameter) + "." + nameof(CancelAction), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Starts the loading process from the top node of the parameter
        /// path to the entire device.
        /// </summary>
        /// <param name="invokeId">The id for the invoke request.</param>
        /// <param name="parameterPath">
        /// XPath to a device parameter within the Parameter chunk - see SetParameter
        /// </param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtmOnlineParameter) + "." + nameof(DownloadRequest));

            // The invoke id and path go to the host unchanged.
            bool result = ((IDtmOnlineParameter)_Fdt12Host).DownloadRequest(invokeId, parameterPath);

            // The exit log records the result.
            LogExit(nameof(IDtmOnlineParameter) + "." + nameof(DownloadRequest), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Polling means ”one shot”
        /// If further values are available, a 2nd response, e.g. for indexed
        /// structures, should include index-context information (lower/upper index), so
        /// the Host-PC knows when all informations for the current response are transferred.
        /// </summary>
        /// <param name="invokeId">The id of the invoke request.</param>
        /// <param name="parameterPath">
        /// XPath to a device parameter within the Parameter chunk - see SetParameters
        /// </param>
        /// <returns>
        /// Returns true if the call is successful
        /// </returns>
        public bool UploadRequest(string invokeId, string parameterPath)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtmOnlineParameter) + "." + nameof(UploadRequest));

            // The invoke id and path go to the host unchanged.
            bool result = ((IDtmOnlineParameter)_Fdt12Host).UploadRequest(invokeId, parameterPath);

            // The exit log records the result.
            LogExit(nameof(IDtmOnlineParameter) + "." + nameof(UploadRequest), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion
        #region IDtmDocumentation methodes

        /// <summary>
        /// Provides requested Documentation for a specific request or method.
        /// </summary>
        /// <param name="functionCall">Xml information of a Document.</param>
        /// <returns>Documentation.</returns>
        public string GetDocumentation(string functionCall)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtmDocumentation) + "." + nameof(GetDocumentation));

            // The XML request goes to the host unchanged.
            string result = ((IDtmDocumentation)_Fdt12Host).GetDocumentation(functionCall);

            // The full result string is logged.
            LogExit(nameof(IDtmDocumentation) + "." + nameof(GetDocumentation), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion
        #region IDtmActiveXInformation methodes

        /// <summary>
        /// Returns the GUID of the required ActiveX form specified in the functionCall.
        /// </summary>
        /// <param name="functionCall">Xml description which form is required</param>
        /// <returns>The GUID of the required form</returns>
        public string GetActiveXGuid(string functionCall)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtmActiveXInformation) + "." + nameof(GetActiveXGuid));

            // The XML request goes to the host unchanged.
            string result = ((IDtmActiveXInformation)_Fdt12Host).GetActiveXGuid(functionCall);

            // The result is logged.
            LogExit(nameof(IDtmActiveXInformation) + "." + nameof(GetActiveXGuid), result);

            // The host's result is returned unchanged.
            return result;
        }

        /// <summary>
        /// Returns the ProgID of the required ActiveX form specified in the functionCall.
        /// </summary>
        /// <param name="functionCall">Xml description which form is required</param>
        /// <returns>The ProgID of the required form</returns>
        public string GetActiveXProgId(string functionCall)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IDtmActiveXInformation) + "." + nameof(GetActiveXProgId));

            // The XML request goes to the host unchanged.
            string result = ((IDtmActiveXInformation)_Fdt12Host).GetActiveXProgId(functionCall);

            // The result is logged.
            LogExit(nameof(IDtmActiveXInformation) + "." + nameof(GetActiveXProgId), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion

        #region IFdtEvents-Interface
        /// <summary>
        /// The application programm should send this event to the DTM to inform that
        /// the system tag reference position in the parameter tree changed.
        /// The DTM should check the refernced parameter in the device or gateway.
        /// </summary>
        /// <param name="systemTag">Old system tag of the device or gateway.</param>
        public void OnChildParameterChanged(string systemTag)
        {
            // This is a void event, so the exit is logged with a null result.
            LogEnter(nameof(IFdtEvents) + "." + nameof(OnChildParameterChanged));

            ((IFdtEvents)_Fdt12Host).OnChildParameterChanged(systemTag);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtEvents) + "." + nameof(OnChildParameterChanged), null);

        }

        /// <summary>
        /// Indicates that a device parameter has changed, e.g. in local PC or gateway.
        /// If values are changed by the local Dtm, this method must be called after
        /// the changed values are written to the device. Remote Dtms will be informed
        /// automatically by using the FDT 1.1 mechanics.
        /// </summary>
        /// <param name="systemTag">Name tag of all remote Dtms. Local Dtms will
        /// get an empty string.</param>
        /// <param name="parameter">The path and the root node of the to received
        /// parameter chunk.</param>
        public void OnParameterChanged(string systemTag, string parameter)
        {
            // Forwarded unchanged; an empty system tag comes from a local caller.
            LogEnter(nameof(IFdtEvents) + "." + nameof(OnParameterChanged));

            ((IFdtEvents)_Fdt12Host).OnParameterChanged(systemTag, parameter);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtEvents) + "." + nameof(OnParameterChanged), null);

        }

        /// <summary>
        /// The frame application must invoke this method to transmit
        /// the attempt to lock the specified dataset.
        /// </summary>
        /// <param name="systemTag">name of the affected device</param>
        /// <param name="userName">lock owner</param>
        public void OnLockDataSet(string systemTag, string userName)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IFdtEvents) + "." + nameof(OnLockDataSet));

            ((IFdtEvents)_Fdt12Host).OnLockDataSet(systemTag, userName);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtEvents) + "." + nameof(OnLockDataSet), null);
        }

        /// <summary>
        /// The frame application must invoke this method to transmit
        /// the attempt to unlock the specified dataset.
        /// </summary>
        /// <param name="systemTag">name of the affected device</param>
        /// <param name="userName">name of the actual user</param>
        /// <returns></returns>
        public bool OnUnlockDataSet(string systemTag, string userName)
        {
            // Unlike the lock event, this one returns the host's result.
            LogEnter(nameof(IFdtEvents) + "." + nameof(OnUnlockDataSet));

            // Forwarded unchanged to the host.
            bool result = ((IFdtEvents)_Fdt12Host).OnUnlockDataSet(systemTag, userName);

            // The exit log records the result.
            LogExit(nameof(IFdtEvents) + "." + nameof(OnUnlockDataSet), result);

            // The host's result is returned unchanged.
            return result;
        }
        #endregion
        #region IFdtCommunicationEvents-Interface

        /// <summary>
        /// FDT 1.2: OnAbort must work concurrently with all other methods from bordering services.
        /// </summary>
        /// <param name="communicationReference">The Communication reference for abort request.</param>
        public void OnAbort(string communicationReference)
        {
            // No locking here, so concurrency with other calls depends on the host and the logger.
            LogEnter(nameof(IFdtCommunicationEvents) + "." + nameof(OnAbort));

            ((IFdtCommunicationEvents)_Fdt12Host).OnAbort(communicationReference);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtCommunicationEvents) + "." + nameof(OnAbort), null);
        }

        /// <summary>
        /// Response from a call to IFdtCommunication.BeginConnect
        /// </summary>
        /// <param name="invokeId">Invoke ID passed in from BeginConnect</param>
        /// <param name="response">Xml-Document containing all connection
        /// specific communication information passed on from BeginConnect</param>
        public void OnConnectResponse(string invokeId, string response)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IFdtCommunicationEvents) + "." + nameof(OnConnectResponse));

            ((IFdtCommunicationEvents)_Fdt12Host).OnConnectResponse(invokeId, response);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtCommunicationEvents) + "." + nameof(OnConnectResponse), null);
        }

        /// <summary>
        /// Response from a call to IFdtCommunication.BeginDisconnect
        /// </summary>
        /// <param name="invokeId">Invoke ID passed in from BeginDisconnect</param>
        /// <param name="response">Xml-Document containing all disconnection
        /// specific communication information passed on from BeginDisconnect</param>
        public void OnDisconnectResponse(string invokeId, string response)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IFdtCommunicationEvents) + "." + nameof(OnDisconnectResponse));

            ((IFdtCommunicationEvents)_Fdt12Host).OnDisconnectResponse(invokeId, response);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtCommunicationEvents) + "." + nameof(OnDisconnectResponse), null);
        }

        /// <summary>
        /// Response from a call to IFdtCommunication.BeginTransaction
        /// </summary>
        /// <param name="invokeId">Invoke ID passed in from BeginTransaction</param>
        /// <param name="response">Xml-Document containing the transaction response</param>
        public void OnTransactionResponse(string invokeId, string response)
        {
            // Forwarded unchanged to the host.
            LogEnter(nameof(IFdtCommunicationEvents) + "." + nameof(OnTransactionResponse));

            ((IFdtCommunicationEvents)_Fdt12Host).OnTransactionResponse(invokeId, response);

            // A null result marks a method with no return value.
            LogExit(nameof(IFdtCommunicationEvents) + "." + nameof(OnTransactionResponse), null);
        }

        #endregion

        #region IGuiMessageConnectorProvider-Interface

        /// <summary>
        /// Not logged, unlike the frame calls; it is passed straight to the host.
        /// </summary>
        public IGuiMessageConnector GetGuiMessageConnector()
        {
            // Casts the host to the provider interface; this throws if the host does not implement
            // it.
            return ((IGuiMessageConnectorProvider)_Fdt12Host).GetGuiMessageConnector();
        }

        #endregion
        #region IFdiDtmGuiThreadCallback-Interface

        /// <summary>
        /// Return the gui client identifier (LightInject)
        /// </summary>
        /// <returns></returns>
        public string GetClientIdentifier()
        {
            // Delegated to the GUI thread manager's callback.
            return _GuiThreadManager.GuiThreadCallback.GetClientIdentifier();
        }

        /// <summary>
        /// Callback for Windows.Forms.Message handling
        /// </summary>
        public void GuiThreadCallback()
        {
            // Message handling runs first, so a termination it triggers is seen by the check below
            // within the same callback.
            _GuiThreadManager.GuiThreadCallback.GuiThreadCallback();

            // Once the host has terminated, the adapter releases itself; after that _Env is null,
            // so later callbacks do not release it again.
            if (_Env?.Fdt12HostTerminated??false)
            {
                // Release also shuts down the GUI thread that is running this callback.
                Release();
            }
        }

        #endregion
        #region Logging

        /// <summary>
        /// Do an log entry for the incomming Fdt method calls.
        /// </summary>
        /// <param name="callName"></param>
        private void LogEnter(string callName)
        {
            // Skipped after Release, when the environment is gone.
            if (_Env != null)
            {
                // The "Fdt1Calls." prefix groups all calls that arrive through the older component
                // interface in the log.
                Log.Function.Incomming.Enter(_Env.Logger, "Fdt1Calls." + callName, callName);
            }
        }

        /// <summary>
        /// Pairs with LogEnter. The result is any object, and null is used for methods with no
        /// return value.
        /// </summary>
        private void LogExit(string callName, object result)
        {
            // Skipped after Release, when the environment is gone.
            if (_Env != null)
            {
                // The result object is passed on to the logger as is.
                Log.Function.Incomming.Exit(_Env.Logger, "Fdt1Calls." + callName, callName, result);
            }
        }


        #endregion
        #region IPersist methodes

        /// <summary>
        /// SaveAction
        /// </summary>
        /// <param name="pStm"></param>
        private void SaveAction(UCOMIStream pStm)
        {
            ((FDT12Host)_Fdt12Host).Save(pStm);
        }

        /// <summary>
        /// Read and handover are split so that a failed read still reaches the host, which then
        /// receives null data.
        /// </summary>
        private void LoadAction(UCOMIStream pStm)
        { 
            // Stays null if Stat or Read throws, and is then passed on as null.
            byte[] data = null;
            // A read failure is logged rather than thrown, so the frame's load call still
            // succeeds.
            try
            {
                // An empty project should have at least one byte stored
                // A load without stored data is valid in FDT
                pStm.Stat(out System.Runtime.InteropServices.STATSTG statstg, 1); // STATFLAG_NONAME
                // The cast to int assumes the stream is under 2 GB; a larger size would overflow.
                var read = (int)statstg.cbSize;
                // An empty stream gives a zero-length array, not null.
                data = new Byte[read];

                // The Read call is not checked for a short read; the whole buffer is assumed to be
                // filled.
                pStm.Read(data, read, IntPtr.Zero);
            }
            catch(Exception e)
            {
                // The environment can be null here if the load arrives after Release.
                if (_Env != null)
                {
                    // The exception is swallowed after logging.
                    _Env.Logger.LogError(nameof(DtmMainAdapter), e, "Error Loading persistence."); 
                }
            }

            //recreate the data, empty string results ot no data saved in fdi12host
            ((FDT12Host)_Fdt12Host).SetPersistentData(data, string.Empty);
        }
        #endregion
    }
}
