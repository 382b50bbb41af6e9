/*
 * Wraps a COM DTM object created from a ProgID and forwards each call to the interface view of
 * that object that declares the member. AssignImplementation casts one object to every interface
 * it may support and caches the results. Release points all of those cached views at a
 * DtmFdt1Zombie before releasing the COM object, so later calls land on inert stubs instead of a
 * released wrapper. DtmFdt1Zombie implements every forwarded interface with fixed results: false,
 * empty strings, zero, empty GUIDs, null, or an empty channel collection. No locking is done
 * anywhere in these classes.
 */
using System;
using System.Runtime.InteropServices;

using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Jigfdt.Fdt100;
using Jigfdt.COMInterop;


namespace ZenbeFen.InterpreterDtm
{
    //  ---------------------------------------------
    // //
    // ////   Non-Threadsafe (UI Thread only)
    // ////     FDI Conform DTM
    // //
    // /////////////////////////////////////////////
    
    internal sealed class DtmFdt1Proxy : IFdiDtmGuiThreadCallback
    {
        public DtmFdt1Proxy()
        {
            // If the ProgID is not registered, GetTypeFromProgID returns null and CreateInstance
            // throws, so neither the proxy nor Dtm can be constructed.
            var dtmType = Type.GetTypeFromProgID( "iDTM.FDICORE.1.8.101.0" );
            var instance = Activator.CreateInstance( dtmType );

            // After this, the instance is reachable only through the cached interface references.
            AssignImplementation(instance);
        }

        public void Release()
        {
            // Captured before the swap so the COM object can still be released once every view
            // points at the zombie.
            var toRelease = _AdapterIDtm;
            
            // Swapping first means a call arriving after this point finds the zombie rather than a
            // released object.
            AssignImplementation(new DtmFdt1Zombie());

            
            // A second Release finds the zombie here and does nothing more, so repeated calls are
            // harmless. One ReleaseComObject on the IDtm reference acts on the runtime callable
            // wrapper that all cached casts of the same object share.
            if( toRelease != null && !(toRelease is DtmFdt1Zombie ) )
            {
                try
                {
                    Marshal.ReleaseComObject(toRelease);
                }
                catch (InvalidCastException)
                {
                    // Marshal.ReleaseComObject will throw this exception
                    // if type is a .net type
                    // ignoring it is ok because the semantic of Marshal.ReleaseComObject
                    // is the same for .NET types
                }
                catch (ArgumentException)
                {
                    // Marshal.ReleaseComObject will throw this exception
                    // if type is a .net type and guest is already zombie
                    // ignoring it is ok because the semantic of Marshal.ReleaseComObject
                    // is the same for .NET types
                }
            }
        }
        
        private void AssignImplementation(Object obj)
        {
            // Each as-cast on a COM object queries for that interface and yields null when it is
            // not supported. Members that forward to a null view then throw
            // NullReferenceException, except GuiThreadCallback and GetClientIdentifier, which use
            // null-conditional calls. DtmFdt1Zombie implements all fifteen interfaces, so after
            // Release no view is null.
            _AdapterIDtm = obj as IDtm;
            _AdapterIDtm2 = obj as IDtm2;
            _AdapterIDtmInformation = obj as IDtmInformation;
            _AdapterIDtmInformation2 = obj as IDtmInformation2;
            _AdapterIPersistStreamInit = obj as UCOMIPersistStreamInit;
            _AdapterIPersist = obj as UCOMIPersist;
            _AdapterIDtmParameter = obj as IDtmParameter;
            _AdapterIDtmOnlineParameter = obj as IDtmOnlineParameter;
            _AdapterIDtmDocumentation = obj as IDtmDocumentation;
            _AdapterIDtmActiveXInformation = obj as IDtmActiveXInformation;
            _AdapterIGuiMessageConnectorProvider = obj as IGuiMessageConnectorProvider;
            _AdapterIFdtEvents = obj as IFdtEvents;
            _AdapterIFdtCommunicationEvents = obj as IFdtCommunicationEvents;
            _AdapterIFdiDtmGuiThreadCallback = obj as IFdiDtmGuiThreadCallback;
            _AdaperIDtmChannel = obj as IDtmChannel;
        }

        /// <summary>
        /// Members from here to PrivateDialogEnabled forward to the IDtm view. Results and
        /// exceptions from the inner object pass through unchanged, since nothing is caught.
        /// </summary>
        public bool Environment(String systemTag, IFdtContainer container)
        {
            return _AdapterIDtm.Environment(systemTag, container);
        }

        public bool InitNew(String deviceType)
        {
            return _AdapterIDtm.InitNew(deviceType);
        }

        public bool Config(String userInfo)
        {
            return _AdapterIDtm.Config(userInfo);
        }

        public bool SetCommunication(IFdtCommunication communication)
        {
            return _AdapterIDtm.SetCommunication(communication);
        }

        public bool PrepareToRelease()
        {
            return _AdapterIDtm.PrepareToRelease();
        }

        public bool PrepareToReleaseCommunication()
        {
            return _AdapterIDtm.PrepareToReleaseCommunication();
        }

        public bool ReleaseCommunication()
        {
            return _AdapterIDtm.ReleaseCommunication();
        }

        public bool PrepareToDelete()
        {
            return _AdapterIDtm.PrepareToDelete();
        }
        
        public bool SetLanguage(int languageId)
        {
            return _AdapterIDtm.SetLanguage(languageId);
        }

        public String GetFunctions(String operationState)
        {
            return _AdapterIDtm.GetFunctions(operationState);
        }

        public bool InvokeFunctionRequest(String invokeId, String functionCall)
        {
            return _AdapterIDtm.InvokeFunctionRequest(invokeId, functionCall);
        }

        public bool PrivateDialogEnabled(bool enabled)
        {
            return _AdapterIDtm.PrivateDialogEnabled(enabled);
        }

        /// <summary>
        /// The IDtm2 members use their own view, which is null if the inner object lacks IDtm2.
        /// </summary>
        public bool Environment2(String systemTag, IFdtContainer container, String frameInfo)
        {
            return _AdapterIDtm2.Environment2(systemTag, container, frameInfo);
        }

        public bool SetSystemGuiLabel(String systemGuiLabel)
        {
            return _AdapterIDtm2.SetSystemGuiLabel( systemGuiLabel );
        }

        public String GetInformation()
        {
            return _AdapterIDtmInformation.GetInformation();
        }

        public String GetDeviceIdentificationInformation(String request, String protocolId)
        {
            return _AdapterIDtmInformation2.GetDeviceIdentificationInformation(request, protocolId);
        }

        /// <summary>
        /// GetClassID and the stream members that follow use the UCOMIPersistStreamInit view. The
        /// plain UCOMIPersist GetClassID is exposed as UCOMIPersistGetClassID because both
        /// interfaces declare a member with that name.
        /// </summary>
        public void GetClassID(out Guid pClassID)
        {
            _AdapterIPersistStreamInit.GetClassID(out pClassID);
        }

        public void GetSizeMax(out long pcbSize)
        {
            _AdapterIPersistStreamInit.GetSizeMax(out pcbSize);
        }

        public void InitNew()
        {
            _AdapterIPersistStreamInit.InitNew();
        }

        public int IsDirty()
        {
            return _AdapterIPersistStreamInit.IsDirty();
        }

        public void Load(UCOMIStream pStm)
        {
            _AdapterIPersistStreamInit.Load(pStm);
        }

        public void Save(UCOMIStream pStm, bool fClearDirty)
        {
            _AdapterIPersistStreamInit.Save(pStm, fClearDirty);
        }

        public void UCOMIPersistGetClassID(out Guid pClassID)
        {
            _AdapterIPersist.GetClassID(out pClassID);
        }

        public String GetParameters(String parameterPath)
        {
            return _AdapterIDtmParameter.GetParameters(parameterPath);
        }

        public bool SetParameters(String parameterPath, String FdtXmlDocument)
        {
            return _AdapterIDtmParameter.SetParameters(parameterPath, FdtXmlDocument);
        }

        /// <summary>
        /// Channels come from the IDtmChannel cast, even though Dtm does not list IDtmChannel among
        /// its own interfaces.
        /// </summary>
        public IFdtChannelCollection GetChannels()
        {
            return _AdaperIDtmChannel.GetChannels();
        }

        public bool CancelAction(String invokeId)
        {
            return _AdapterIDtmOnlineParameter.CancelAction(invokeId);
        }

        public bool DownloadRequest(String invokeId, String parameterPath)
        {
            return _AdapterIDtmOnlineParameter.DownloadRequest(invokeId, parameterPath);
        }

        public bool UploadRequest(String invokeId, String parameterPath)
        {
            return _AdapterIDtmOnlineParameter.UploadRequest(invokeId, parameterPath);
        }

        public String GetDocumentation(String functionCall)
        {
            return _AdapterIDtmDocumentation.GetDocumentation(functionCall);
        }

        /// <summary>
        /// Container notifications go to the inner object's IFdtEvents view; the communication
        /// responses below use its IFdtCommunicationEvents view.
        /// </summary>
        public void OnChildParameterChanged(String systemTag)
        {
            _AdapterIFdtEvents.OnChildParameterChanged(systemTag);
        }

        public void OnParameterChanged(String systemTag, String parameter)
        {
            _AdapterIFdtEvents.OnParameterChanged(systemTag, parameter);
        }

        public void OnLockDataSet(String systemTag, String userName)
        {
            _AdapterIFdtEvents.OnLockDataSet(systemTag, userName);
        }

        public bool OnUnlockDataSet(String systemTag, String userName)
        {
            return _AdapterIFdtEvents.OnUnlockDataSet(systemTag, userName);
        }

        public void OnAbort(String communicationReference)
        {
            _AdapterIFdtCommunicationEvents.OnAbort(communicationReference);
        }

        public void OnConnectResponse(String invokeId, String response)
        {
            _AdapterIFdtCommunicationEvents.OnConnectResponse(invokeId, response);
        }

        public void OnDisconnectResponse(String invokeId, String response)
        {
             _AdapterIFdtCommunicationEvents.OnDisconnectResponse(invokeId, response);
        }

        public void OnTransactionResponse(String invokeId, String response)
        {
            _AdapterIFdtCommunicationEvents.OnTransactionResponse(invokeId, response);
        }

        public String GetActiveXGuid(String functionCall)
        {
            return _AdapterIDtmActiveXInformation.GetActiveXGuid(functionCall);
        }

        public String GetActiveXProgId(String functionCall)
        {
            return _AdapterIDtmActiveXInformation.GetActiveXProgId(functionCall);
        }

        /// <summary>
        /// Named GetGuiConnector here, but it forwards to GetGuiMessageConnector.
        /// </summary>
        public IGuiMessageConnector GetGuiConnector()
        {
            return _AdapterIGuiMessageConnectorProvider.GetGuiMessageConnector();
        }

        /// <summary>
        /// HiddenDispatcherWindow calls this from its WndProc on the window's thread. If the inner
        /// object lacks the callback interface, the call does nothing.
        /// </summary>
        public void GuiThreadCallback()
        {
            _AdapterIFdiDtmGuiThreadCallback?.GuiThreadCallback();
        }

        /// <summary>
        /// Returns null instead of throwing when the inner object lacks the callback interface.
        /// HiddenDispatcherWindow passes this value to its pipe receiver during construction.
        /// </summary>
        public string GetClientIdentifier()
        {
            return _AdapterIFdiDtmGuiThreadCallback?.GetClientIdentifier();
        }

        /// <summary>
        /// Each view is the same inner object seen through one interface, or the zombie after
        /// Release.
        /// </summary>
        private IDtm                                _AdapterIDtm;
        private IDtm2                               _AdapterIDtm2;
        private IDtmInformation                     _AdapterIDtmInformation;
        private IDtmInformation2                    _AdapterIDtmInformation2;
        private UCOMIPersistStreamInit              _AdapterIPersistStreamInit;
        private UCOMIPersist                        _AdapterIPersist;
        private IDtmParameter                       _AdapterIDtmParameter;
        private IDtmOnlineParameter                 _AdapterIDtmOnlineParameter;
        private IDtmDocumentation                   _AdapterIDtmDocumentation;
        private IDtmActiveXInformation              _AdapterIDtmActiveXInformation;
        private IGuiMessageConnectorProvider        _AdapterIGuiMessageConnectorProvider;
        private IFdtEvents                          _AdapterIFdtEvents;
        private IFdtCommunicationEvents             _AdapterIFdtCommunicationEvents;
        private IFdiDtmGuiThreadCallback            _AdapterIFdiDtmGuiThreadCallback;
        /// <summary>
        /// Used only by GetChannels.
        /// </summary>
        private IDtmChannel                         _AdaperIDtmChannel;
    }


    //  ---------------------------------------------
    // //
    // ////   Non-Threadsafe (UI Thread only)
    // ////     Zombie
    // //
    // /////////////////////////////////////////////
    internal sealed class DtmFdt1Zombie : IDtm,
                                          IDtm2,
                                          IDtmInformation,  IDtmInformation2,
                                          UCOMIPersistStreamInit, UCOMIPersist,
                                          IDtmParameter,
                                          IDtmOnlineParameter,
                                          IDtmDocumentation,
                                          IDtmActiveXInformation,
                                          IGuiMessageConnectorProvider,
                                          IFdtEvents, IFdtCommunicationEvents,
                                          IFdiDtmGuiThreadCallback,
                                          IDtmChannel
    {
        /// <summary>
        /// Every bool member of the zombie returns false, so a caller sees each request made after
        /// release as refused.
        /// </summary>
        public bool Environment(String systemTag, IFdtContainer container)
        {
            return false;
        }

        public bool InitNew(String deviceType)
        {
            return false;
        }

        public bool Config(String userInfo)
        {
            return false;
        }

        public bool SetCommunication(IFdtCommunication communication)
        {
            return false;
        }

        public bool PrepareToRelease()
        {
            return false;
        }

        public bool PrepareToReleaseCommunication()
        {
            return false;
        }

        public bool ReleaseCommunication()
        {
            return false;
        }

        public bool PrepareToDelete()
        {
            return false;
        }

        public bool SetLanguage(int languageId)
        {
            return false;
        }

        /// <summary>
        /// Text results come back as String.Empty, not null.
        /// </summary>
        public String GetFunctions(String operationState)
        {
            return String.Empty;
        }

        public bool InvokeFunctionRequest(String invokeId, String functionCall)
        {
            return false;
        }

        public bool PrivateDialogEnabled(bool enabled)
        {
            return false;
        }

        public bool Environment2(String systemTag, IFdtContainer container, String frameInfo)
        {
            return false;
        }

        public bool SetSystemGuiLabel(String systemGuiLabel)
        {
            return false;
        }

        public String GetInformation()
        {
            return String.Empty;
        }

        public String GetDeviceIdentificationInformation(String request, String protocolId)
        {
            return String.Empty;
        }

        /// <summary>
        /// Both class-ID queries report Guid.Empty, and the size query reports 0.
        /// </summary>
        public void GetClassID(out Guid pClassID)
        {
            pClassID = Guid.Empty;
        }

        public void GetSizeMax(out long pcbSize)
        {
            pcbSize = 0;
        }

        /// <summary>
        /// Persistence calls after release do nothing; the stream is neither read nor written.
        /// </summary>
        public void InitNew()
        {
        }

        public int IsDirty()
        {
            return 0;
        }

        public void Load(UCOMIStream pStm)
        {
        }

        public void Save(UCOMIStream pStm, bool fClearDirty)
        {
        }

        public void UCOMIPersistGetClassID(out Guid pClassID)
        {
            pClassID = Guid.Empty;
        }

        public String GetParameters(String parameterPath)
        {
            return String.Empty;
        }

        public bool SetParameters(String parameterPath, String FdtXmlDocument)
        {
            return false;
        }

        public bool CancelAction(String invokeId)
        {
            return false;
        }

        public bool DownloadRequest(String invokeId, String parameterPath)
        {
            return false;
        }

        public bool UploadRequest(String invokeId, String parameterPath)
        {
            return false;
        }

        public String GetDocumentation(String functionCall)
        {
            return String.Empty;
        }

        /// <summary>
        /// Container and communication notifications are dropped.
        /// </summary>
        public void OnChildParameterChanged(String systemTag)
        {
        }

        public void OnParameterChanged(String systemTag, String parameter)
        {
        }

        public void OnLockDataSet(String systemTag, String userName)
        {
        }

        public bool OnUnlockDataSet(String systemTag, String userName)
        {
            return false;
        }

        public void OnAbort(String communicationReference)
        {
        }

        public void OnConnectResponse(String invokeId, String response)
        {
        }

        public void OnDisconnectResponse(String invokeId, String response)
        {
        }

        public void OnTransactionResponse(String invokeId, String response)
        {
        }

        public String GetActiveXGuid(String functionCall)
        {
            return String.Empty;
        }

        public String GetActiveXProgId(String functionCall)
        {
            return String.Empty;
        }

        /// <summary>
        /// Unlike GetChannels, this yields null, and Dtm.GetGuiMessageConnector passes that null on
        /// to its caller.
        /// </summary>
        public IGuiMessageConnector GetGuiMessageConnector()
        {
            return null;
        }

        public void GuiThreadCallback()
        {
        }

        public string GetClientIdentifier()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns a fresh empty collection on each call, so callers get a non-null object they can
        /// count and enumerate.
        /// </summary>
        public IFdtChannelCollection GetChannels()
        {
            return new EmptyChannelCollection();
        }

        /// <summary>
        /// The channel collection of a released DTM; it holds no channels.
        /// </summary>
        private sealed class EmptyChannelCollection : IFdtChannelCollection
        {
            public int Count => 0;

            /// <summary>
            /// No key finds a channel.
            /// </summary>
            public IFdtChannel get_Item(ref object key) => null;

            /// <summary>
            /// Enumeration ends at once.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator() => System.Linq.Enumerable.Empty<object>().GetEnumerator();
        }
    }
}
