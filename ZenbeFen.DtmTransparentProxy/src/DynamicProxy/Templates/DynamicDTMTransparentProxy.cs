// Template compiled at run time by DynamicProxyFactory (embedded resource, not part of this assembly's build),
// together with the generated interface IFDT12Optional. Its public members implement the mandatory FDT 1.2 DTM
// interfaces and those optional ones that IFDT12Optional names (the DTM's registry value FDT12Supported), so a frame
// finds only those on the object; every call goes to a DTMTransparentProxy. Kept to C# 5 for the framework's CodeDom.
using System;
using System.Runtime.InteropServices;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;

namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    /// <summary>
    /// COM visibility lets a frame query the listed interfaces on this object; which optional ones
    /// it finds depends on IFDT12Optional, while the forwarding members for them exist here either
    /// way.
    /// </summary>
    [ComVisible(true)]
    public sealed class DynamicDTMTransparentProxy : IDynamicProxyInterface,
        IDtm,
        IDtmInformation,
        IFdtEvents,
        UCOMIPersistStreamInit,
        UCOMIPersist,
        IGuiMessageConnectorProvider,
        ZenbeFen.DtmTransparentProxy.IFDT12Optional
    {
        /// <summary>
        /// Null until Initialize; every forwarding member and SetProxyFactoryInformation
        /// dereference it, so Initialize has to come first.
        /// </summary>
        private DTMTransparentProxy _Proxy;

        /// <summary>
        /// Returns an uninitialized wrapper; Initialize must follow, and only then
        /// SetProxyFactoryInformation, because the latter uses the proxy that Initialize creates.
        /// </summary>
        public static DynamicDTMTransparentProxy Create()
        {
            return new DynamicDTMTransparentProxy();
        }

        // IDynamicProxyInterface
        public void Initialize()
        {
            // Creates a new DTMTransparentProxy on each call, so a repeated call drops the earlier
            // proxy and any state it held.
            _Proxy = new DTMTransparentProxy();
        }

        public void SetProxyFactoryInformation(string classId, string rootPath, string supFDT12OptionalInterfaces)
        {
            // Passes the class id, root path and list of supported optional interfaces through
            // unchanged; what they configure is decided inside DTMTransparentProxy.
            _Proxy.SetProxyFactoryInformation(classId, rootPath, supFDT12OptionalInterfaces);
        }

        // IDtm
        public bool Environment(string systemTag, IFdtContainer container) { return ((IDtm)_Proxy).Environment(systemTag, container); }
        /// <summary>
        /// IDtm.InitNew takes a device type; the parameterless InitNew further down belongs to
        /// UCOMIPersistStreamInit, and the two overloads forward to different interface
        /// implementations.
        /// </summary>
        public bool InitNew(string deviceType) { return ((IDtm)_Proxy).InitNew(deviceType); }
        /// <summary>
        /// Each IDtm member casts to IDtm so it reaches that interface's implementation on the
        /// proxy, explicit or not; the bool or string result comes back unchanged.
        /// </summary>
        public bool Config(string userInfo) { return ((IDtm)_Proxy).Config(userInfo); }
        public bool SetCommunication(IFdtCommunication communication) { return ((IDtm)_Proxy).SetCommunication(communication); }
        public bool PrepareToRelease() { return ((IDtm)_Proxy).PrepareToRelease(); }
        public bool PrepareToReleaseCommunication() { return ((IDtm)_Proxy).PrepareToReleaseCommunication(); }
        public bool ReleaseCommunication() { return ((IDtm)_Proxy).ReleaseCommunication(); }
        public bool PrepareToDelete() { return ((IDtm)_Proxy).PrepareToDelete(); }
        public bool SetLanguage(int languageId) { return ((IDtm)_Proxy).SetLanguage(languageId); }
        public string GetFunctions(string operationState) { return ((IDtm)_Proxy).GetFunctions(operationState); }
        public bool InvokeFunctionRequest(string invokeId, string functionCall) { return ((IDtm)_Proxy).InvokeFunctionRequest(invokeId, functionCall); }
        public bool PrivateDialogEnabled(bool enabled) { return ((IDtm)_Proxy).PrivateDialogEnabled(enabled); }

        // IDtm2 (optional)
        public bool Environment2(string systemTag, IFdtContainer container, string frameInfo) { return ((IDtm2)_Proxy).Environment2(systemTag, container, frameInfo); }
        /// <summary>
        /// These optional members cast to interfaces this class does not itself declare; each call
        /// throws InvalidCastException unless DTMTransparentProxy implements that interface.
        /// </summary>
        public bool SetSystemGuiLabel(string systemGuiLabel) { return ((IDtm2)_Proxy).SetSystemGuiLabel(systemGuiLabel); }

        // IDtmInformation, IDtmInformation2 (optional)
        public string GetInformation() { return ((IDtmInformation)_Proxy).GetInformation(); }
        /// <summary>
        /// GetInformation goes through IDtmInformation, while this member goes through
        /// IDtmInformation2, so the proxy must implement the second interface for it to work.
        /// </summary>
        public string GetDeviceIdentificationInformation(string request, string protocolId) { return ((IDtmInformation2)_Proxy).GetDeviceIdentificationInformation(request, protocolId); }

        // IDtmParameter (optional)
        public string GetParameters(string parameterPath) { return ((IDtmParameter)_Proxy).GetParameters(parameterPath); }
        public bool SetParameters(string parameterPath, string FdtXmlDocument) { return ((IDtmParameter)_Proxy).SetParameters(parameterPath, FdtXmlDocument); }

        // IDtmOnlineParameter (optional)
        public bool CancelAction(string invokeId) { return ((IDtmOnlineParameter)_Proxy).CancelAction(invokeId); }
        /// <summary>
        /// CancelAction above and the download and upload requests all go through
        /// IDtmOnlineParameter; the invoke id and parameter path are passed on untouched.
        /// </summary>
        public bool DownloadRequest(string invokeId, string parameterPath) { return ((IDtmOnlineParameter)_Proxy).DownloadRequest(invokeId, parameterPath); }
        public bool UploadRequest(string invokeId, string parameterPath) { return ((IDtmOnlineParameter)_Proxy).UploadRequest(invokeId, parameterPath); }

        // IDtmDocumentation (optional)
        public string GetDocumentation(string functionCall) { return ((IDtmDocumentation)_Proxy).GetDocumentation(functionCall); }

        // IDtmActiveXInformation (optional)
        public string GetActiveXGuid(string functionCall) { return ((IDtmActiveXInformation)_Proxy).GetActiveXGuid(functionCall); }
        public string GetActiveXProgId(string functionCall) { return ((IDtmActiveXInformation)_Proxy).GetActiveXProgId(functionCall); }

        // IDtmApplication (optional)
        public bool StartApplication(string invokeId, string functionCall, string windowTitle) { return ((IDtmApplication)_Proxy).StartApplication(invokeId, functionCall, windowTitle); }
        public bool ExitApplication(string invokeId) { return ((IDtmApplication)_Proxy).ExitApplication(invokeId); }

        // IDtmChannel (optional)
        public IFdtChannelCollection GetChannels() { return _Proxy.GetChannels(); }

        // IFdtEvents
        public void OnChildParameterChanged(string systemTag) { ((IFdtEvents)_Proxy).OnChildParameterChanged(systemTag); }
        /// <summary>
        /// Event notifications from the frame go to the proxy's IFdtEvents implementation; only
        /// OnUnlockDataSet returns a value.
        /// </summary>
        public void OnParameterChanged(string systemTag, string parameter) { ((IFdtEvents)_Proxy).OnParameterChanged(systemTag, parameter); }
        public void OnLockDataSet(string systemTag, string userName) { ((IFdtEvents)_Proxy).OnLockDataSet(systemTag, userName); }
        public bool OnUnlockDataSet(string systemTag, string userName) { return ((IFdtEvents)_Proxy).OnUnlockDataSet(systemTag, userName); }

        // IFdtCommunicationEvents (optional)
        public void OnAbort(string communicationReference) { ((IFdtCommunicationEvents)_Proxy).OnAbort(communicationReference); }
        /// <summary>
        /// Communication responses reach the proxy through IFdtCommunicationEvents, and the invoke
        /// id and response text pass unchanged.
        /// </summary>
        public void OnConnectResponse(string invokeId, string response) { ((IFdtCommunicationEvents)_Proxy).OnConnectResponse(invokeId, response); }
        public void OnDisconnectResponse(string invokeId, string response) { ((IFdtCommunicationEvents)_Proxy).OnDisconnectResponse(invokeId, response); }
        public void OnTransactionResponse(string invokeId, string response) { ((IFdtCommunicationEvents)_Proxy).OnTransactionResponse(invokeId, response); }

        // UCOMIPersistStreamInit
        public void GetClassID(out Guid pClassID) { ((UCOMIPersistStreamInit)_Proxy).GetClassID(out pClassID); }
        /// <summary>
        /// The public GetClassID above answers UCOMIPersistStreamInit; UCOMIPersist gets its own
        /// explicit implementation further down, so the two can report through different proxy
        /// implementations.
        /// </summary>
        public int IsDirty() { return ((UCOMIPersistStreamInit)_Proxy).IsDirty(); }
        /// <summary>
        /// Load and Save hand the same stream object to the proxy, so reading and writing the
        /// persisted state happen there.
        /// </summary>
        public void Load(UCOMIStream pStm) { ((UCOMIPersistStreamInit)_Proxy).Load(pStm); }
        /// <summary>
        /// fClearDirty is passed on unchanged; whether IsDirty changes afterwards depends on the
        /// proxy.
        /// </summary>
        public void Save(UCOMIStream pStm, bool fClearDirty) { ((UCOMIPersistStreamInit)_Proxy).Save(pStm, fClearDirty); }
        public void GetSizeMax(out long pcbSize) { ((UCOMIPersistStreamInit)_Proxy).GetSizeMax(out pcbSize); }
        /// <summary>
        /// This parameterless InitNew of UCOMIPersistStreamInit is separate from
        /// IDtm.InitNew(string) above.
        /// </summary>
        public void InitNew() { ((UCOMIPersistStreamInit)_Proxy).InitNew(); }

        // UCOMIPersist: the proxy's own class id
        void UCOMIPersist.GetClassID(out Guid pClassID) { ((UCOMIPersist)_Proxy).GetClassID(out pClassID); }

        // IGuiMessageConnectorProvider
        public IGuiMessageConnector GetGuiMessageConnector() { return _Proxy.GetGuiMessageConnector(); }
    }
}
