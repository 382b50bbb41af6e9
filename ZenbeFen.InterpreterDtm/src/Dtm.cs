/*
 * Exposes a COM-visible DTM object whose interface members forward to a DtmFdt1Proxy, which wraps
 * a separately created COM DTM instance. Construction first sets DPI unawareness and builds the
 * proxy. It then builds a hidden dispatcher window that uses the proxy as its GUI-thread callback
 * and Dispose as its shutdown action, and finally creates the window handle. Containers and
 * communication objects given to Environment and SetCommunication are stored in wrapper proxies,
 * so the inner DTM sees the wrappers. Disposal tears down the window and switches the proxy to an
 * inert target, after which forwarded calls return default results.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Jigfdt;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using ZenbeFen.InterpreterDtm.GuiThreadProvider;
using ZenbeFen.InterpreterDtm.FdtProxy;


namespace ZenbeFen.InterpreterDtm
{
    /// <summary>
    /// Implements the <see cref="Jigfdt.Fdt100.IDtm"/> interface
    /// by using the Jigfdt library.
    /// </summary>
    [Guid("9B9110DE-8372-490F-80F8-496FF2C5ED5D")]
    [ProgId("iDTM.FDI.1.8.101.0")]
    [ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public sealed class Dtm : IDisposable,
                              IDtm, IDtm2,
                              IDtmInformation,  IDtmInformation2,
                              UCOMIPersistStreamInit, UCOMIPersist,
                              IDtmParameter,
                              IDtmOnlineParameter,
                              IDtmDocumentation,
                              IFdtEvents, IFdtCommunicationEvents,
                              IDtmActiveXInformation,
                              IGuiMessageConnectorProvider,
                              IDtmApplication
    {
        public Dtm()
        {
            DpiHelper.SetDpiUnaware();
            // The proxy is built before the window because HiddenDispatcherWindow calls the
            // proxy's GetClientIdentifier in its constructor.
            _Proxy = new DtmFdt1Proxy();
            // Passing Dispose lets the window tear down this whole object when its pipe client
            // stops.
            _ExecutionProvider = new HiddenDispatcherWindow( _Proxy, Dispose );
            // Until this runs the window has no handle, so messages posted to it cannot reach its
            // WndProc.
            _ExecutionProvider.CreateHandle();
            
            // Release is handed to the container proxy as a callback; when invoked, it drops both
            // wrapper proxies.
            _FdtContainerProxy = new FdtContainerProxy(Release);
            _FdtCommunicationProxy = new FdtCommunicationProxy();
        }

        /// <summary>
        /// The finalizer path touches no other managed objects and only clears the window
        /// reference.
        /// </summary>
        ~Dtm()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }


        private void Dispose( bool disposing )
        {
            // The window and its pipe receiver are disposed before the proxy is released. A second
            // Dispose finds _ExecutionProvider null and reaches Release again, where the proxy
            // sees its zombie and skips the COM release.
            if( disposing )
            {
                _ExecutionProvider?.Dispose();                
                _Proxy.Release();
            }

            _ExecutionProvider = null;
        }
        
        /// <summary>
        /// Release can run only once, because a second call dereferences the nulled communication
        /// proxy. Afterwards Environment and SetCommunication would also hit null references.
        /// </summary>
        private void Release()
        {
            _FdtCommunicationProxy.Release();
            _FdtCommunicationProxy = null;
            _FdtContainerProxy = null;
        }

        [Obfuscation(Exclude = true)]
        public bool Environment(String systemTag, IFdtContainer container)
        {
            // The caller's container is stored in the wrapper, and the inner DTM receives the
            // wrapper rather than the container itself.
            _FdtContainerProxy.FdtContainer = container;
            return _Proxy.Environment(systemTag, _FdtContainerProxy);
        }

        [Obfuscation(Exclude = true)]
        public bool InitNew(String deviceType)
        {
            return _Proxy.InitNew(deviceType);
        }

        [Obfuscation(Exclude = true)]
        public bool Config(String userInfo)
        {
            return _Proxy.Config(userInfo);
        }

        [Obfuscation(Exclude = true)]
        public bool SetCommunication(IFdtCommunication communication)
        {
            // As with Environment, the inner DTM gets the wrapper, which now holds the caller's
            // communication object.
            _FdtCommunicationProxy.FdtCommunication = communication;
            return _Proxy.SetCommunication( _FdtCommunicationProxy );
        }

        [Obfuscation(Exclude = true)]
        public bool PrepareToRelease()
        {
            return _Proxy.PrepareToRelease();
        }

        [Obfuscation(Exclude = true)]
        public bool PrepareToReleaseCommunication()
        {
            return _Proxy.PrepareToReleaseCommunication();
        }

        [Obfuscation(Exclude = true)]
        public bool ReleaseCommunication()
        {
            return _Proxy.ReleaseCommunication();
        }

        [Obfuscation(Exclude = true)]
        public bool PrepareToDelete()
        {
            return _Proxy.PrepareToDelete();
        }

        [Obfuscation(Exclude = true)]
        public bool SetLanguage(int languageId)
        {
            return _Proxy.SetLanguage( languageId );
        }

        [Obfuscation(Exclude = true)]
        public String GetFunctions(String operationState)
        {
            return _Proxy.GetFunctions(operationState);
        }

        [Obfuscation(Exclude = true)]
        public bool InvokeFunctionRequest(String invokeId, String functionCall)
        {
            return _Proxy.InvokeFunctionRequest(invokeId, functionCall);
        }

        [Obfuscation(Exclude = true)]
        public bool PrivateDialogEnabled(bool enabled)
        {
            return _Proxy.PrivateDialogEnabled( enabled );
        }

        public bool Environment2(String systemTag, IFdtContainer container, String frameInfo)
        {
            // Unlike Environment, the container goes straight to the proxy and is not stored in
            // the container wrapper.
            return _Proxy.Environment2(systemTag, container, frameInfo);
        }

        public bool SetSystemGuiLabel(String systemGuiLabel)
        {
            return _Proxy.SetSystemGuiLabel( systemGuiLabel );
        }

        [Obfuscation(Exclude = true)]
        public String GetInformation()
        {
            return _Proxy.GetInformation();
        }

        [Obfuscation(Exclude = true)]
        public String GetDeviceIdentificationInformation(String request, String protocolId)
        {
            return _Proxy.GetDeviceIdentificationInformation(request, protocolId);
        }

        /// <summary>
        /// Explicit implementation keeps this GetClassID apart from UCOMIPersist.GetClassID below,
        /// which the proxy exposes under a different name.
        /// </summary>
        [Obfuscation(Exclude = true)]
        void UCOMIPersistStreamInit.GetClassID(out Guid pClassId)
        {
            _Proxy.GetClassID(out pClassId);
        }

        [Obfuscation(Exclude = true)]
        void UCOMIPersistStreamInit.GetSizeMax(out Int64 pcbSize)
        {
            _Proxy.GetSizeMax(out pcbSize);
        }

        [Obfuscation(Exclude = true)]
        void UCOMIPersistStreamInit.InitNew()
        {
            _Proxy.InitNew();
        }

        [Obfuscation(Exclude = true)]
        int UCOMIPersistStreamInit.IsDirty()
        {
            return _Proxy.IsDirty();
        }

        [Obfuscation(Exclude = true)]
        void UCOMIPersistStreamInit.Load(UCOMIStream pStm)
        {
            _Proxy.Load( pStm );
        }

        [Obfuscation(Exclude = true)]
        void UCOMIPersistStreamInit.Save(UCOMIStream pStm, bool fClearDirty)
        {
            _Proxy.Save( pStm, fClearDirty );
        }

        /// <summary>
        /// Routed to UCOMIPersistGetClassID, so the proxy asks its UCOMIPersist view and not its
        /// stream-persistence view.
        /// </summary>
        [Obfuscation(Exclude = true)]
        void UCOMIPersist.GetClassID(out Guid pClassId)
        {
            _Proxy.UCOMIPersistGetClassID(out pClassId);
        }
        
        public String GetParameters(String parameterPath)
        {
            return _Proxy.GetParameters(parameterPath);
        }

        public bool SetParameters(String parameterPath, String fdtXmlDocument)
        {
            return _Proxy.SetParameters(parameterPath, fdtXmlDocument);
        }

        public IFdtChannelCollection GetChannels()
        {
            return _Proxy.GetChannels();
        }

        public bool CancelAction(String invokeId)
        {
            return _Proxy.CancelAction(invokeId);
        }

        public bool DownloadRequest(String invokeId, String parameterPath)
        {
            return _Proxy.DownloadRequest(invokeId, parameterPath);
        }

        public bool UploadRequest(String invokeId, String parameterPath)
        {
            return _Proxy.UploadRequest(invokeId, parameterPath);
        }

        public String GetDocumentation(String functionCall)
        {
            return _Proxy.GetDocumentation(functionCall);
        }

        public void OnChildParameterChanged(String systemTag)
        {
            _Proxy.OnChildParameterChanged(systemTag);
        }

        public void OnParameterChanged(String systemTag, String parameter)
        {
            _Proxy.OnParameterChanged(systemTag, parameter);
        }

        public void OnLockDataSet(String systemTag, String userName)
        {
            _Proxy.OnLockDataSet(systemTag, userName);
        }

        public bool OnUnlockDataSet(String systemTag, String userName)
        {
            return _Proxy.OnUnlockDataSet(systemTag, userName);
        }

        public void OnAbort(String communicationReference)
        {
            _Proxy.OnAbort(communicationReference);
        }

        public void OnConnectResponse(String invokeId, String response)
        {
            _Proxy.OnConnectResponse(invokeId, response);
        }

        public void OnDisconnectResponse(String invokeId, String response)
        {
            _Proxy.OnDisconnectResponse(invokeId, response);
        }

        public void OnTransactionResponse(String invokeId, String response)
        {
            _Proxy.OnTransactionResponse(invokeId, response);
        }

        public String GetActiveXGuid(String functionCall)
        {
            return _Proxy.GetActiveXGuid(functionCall);
        }

        public String GetActiveXProgId(String functionCall)
        {
            return _Proxy.GetActiveXProgId(functionCall);
        }

        /// <summary>
        /// The provider member maps onto the proxy's GetGuiConnector. After release, the zombie
        /// makes this return null.
        /// </summary>
        public IGuiMessageConnector GetGuiMessageConnector()
        {
            return _Proxy.GetGuiConnector();
        }

        /// <summary>
        /// Neither this method nor StartApplication reaches the proxy; both return true.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool ExitApplication(String invokeId)
        {
            return true;
        }

        [Obfuscation(Exclude = true)]
        public bool StartApplication(string invokeId, string functionCall, string windowTitle)
        {
            return true;
        }

        /// <summary>
        /// Set in the constructor. Dispose switches its target to the zombie instead of clearing
        /// the field.
        /// </summary>
        internal DtmFdt1Proxy                       _Proxy;
        /// <summary>
        /// Given to the inner DTM in place of the caller's container; null after Release.
        /// </summary>
        private FdtContainerProxy                   _FdtContainerProxy;
        /// <summary>
        /// Given to the inner DTM in place of the caller's communication object; released and set
        /// to null by Release.
        /// </summary>
        private FdtCommunicationProxy               _FdtCommunicationProxy;
        /// <summary>
        /// Hidden window that runs GUI-thread requests; null once disposed or finalized.
        /// </summary>
        private HiddenDispatcherWindow              _ExecutionProvider;
    }
}
