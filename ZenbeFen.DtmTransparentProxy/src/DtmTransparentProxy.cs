/*
 * Presents one COM-visible object that implements the full set of FDT DTM interfaces to a frame
 * application, and hands almost every call to an inner DTM that InterpreterDtmContainer holds
 * inside a RuntimeInformation. SetProxyFactoryInformation must run first, because it builds the
 * configuration and runtime state and creates the inner DTM; before that, every forwarder
 * dereferences a null _RuntimeInformation. A few members add logic of their own. Environment and
 * Environment2 record the frame and system tag before a two-step hand-over. PrepareToRelease
 * refuses repeats until InitNew or Load re-arms it, and those two calls also renumber the instance
 * label when the object is reused. GetChannels wraps the inner channels in proxies and caches the
 * result.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;

using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using ZenbeFen.DtmTransparentProxy.DynamicProxy;
using System.Threading;

namespace ZenbeFen.DtmTransparentProxy {
    [ComVisible(true)]
    public sealed partial class DTMTransparentProxy : 
        IDtm,
        IDtm2,
        IDtmInformation,
        IDtmInformation2,
        IDtmParameter,
        IDtmActiveXInformation,
        IDtmChannel,
        IFdtEvents,
        IFdtCommunicationEvents,
        IDtmDocumentation,
        IDtmOnlineParameter,
        IDtmApplication,
        UCOMIPersistStreamInit,
        UCOMIPersist,
        IGuiMessageConnectorProvider
    {

#region Default Constructor and destructor

        /// <summary>
        /// Shared by every proxy in the process. Each constructor takes the current value and then
        /// increments it, so the first proxy is number 0, the next 1, and so on.
        /// </summary>
        static private int _s_InstanceCounter = 0;
        /// <summary>
        /// Fixed for the object's whole life, even when it is re-initialized; reuse is counted
        /// separately in _ReusedAfterZombieCount.
        /// </summary>
        readonly private int _InstanceNumber;

        // Additionally to the instance counter this counter shows how often a proxy instance
        //has been reused in a pool.
        private int _ReusedAfterZombieCount;
        /// <summary>
        /// Set only after a forwarded PrepareToRelease succeeds; while true, further
        /// PrepareToRelease calls are not forwarded. InitNew and Load clear it again.
        /// </summary>
        private bool _WaitForOnPreparedToRelease;

	    /// <summary>
	    /// Label handed to channel proxies; UpdateInstanceInfo rebuilds it whenever the reuse count
	    /// changes.
	    /// </summary>
	    private string _Instance;

	    public string Instance
	    {
		    get { return _Instance; }
	    }
	
        /// <summary>
        /// Any count of 0 or below, including the -1 set by the constructor, gives the plain
        /// number; for example instance 3 gives "3", and with a count of 2 gives "3-reborn(2)".
        /// </summary>
        private void UpdateInstanceInfo()
        {
            if (_ReusedAfterZombieCount > 0)
            {
                _Instance = _InstanceNumber.ToString() + "-reborn(" + _ReusedAfterZombieCount.ToString() + ")";
            }
            else
            {
                _Instance = _InstanceNumber.ToString();
            }
        }


        /// <summary>
        /// Only numbers the instance. The inner DTM and runtime state are created later by
        /// SetProxyFactoryInformation.
        /// </summary>
        public DTMTransparentProxy()
		        {
            try {
                _InstanceNumber = _s_InstanceCounter++;
                // Starts at -1 because the first successful InitNew or Load increments it to 0,
                // which keeps the plain label; only later re-initializations add the reborn
                // suffix.
                _ReusedAfterZombieCount = -1;
                UpdateInstanceInfo();
                _WaitForOnPreparedToRelease = false;
            } catch (Exception ex) {
                // A fresh handler is used because _RuntimeInformation does not exist yet. Its
                // two-argument overload shows the message (in the event log, since it has no
                // frame) and rethrows, so a failure here escapes the constructor.
                ExceptionsHandler handlerLocalException = new ExceptionsHandler();

                handlerLocalException.ProcessExceptionHandling(System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

#endregion Default Constructor and destructor

#region Attributes

        /// <summary>
        /// Store runtime information.
        /// </summary>
        private RuntimeInformation _RuntimeInformation;

    public RuntimeInformation Runtime
    {
      get { return _RuntimeInformation; }
    }

    #endregion

    #region IDtmApplication Members
		/// <summary>
		/// Like the other forwarders, this reads a typed view of the inner DTM; if the inner DTM
		/// does not implement the interface, the view is null and the call throws
		/// NullReferenceException.
		/// </summary>
		bool IDtmApplication.StartApplication(string invokeId, string functionCall, string windowTitle )
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmApplication.StartApplication( invokeId, functionCall, windowTitle);
		}

		bool IDtmApplication.ExitApplication(string invokeId)
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmApplication.ExitApplication(invokeId);
		}
    #endregion

    #region IDTM Members
		string IDtm.GetFunctions(string operationState )
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.GetFunctions(operationState);
		}

		bool IDtm.SetLanguage( int languageId )
		{
			// The language is recorded in the runtime state before forwarding, so it is kept even
			// when the inner DTM returns false.
			_RuntimeInformation.LanguageIdentifier = languageId;
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.SetLanguage(languageId);
		}

		bool IDtm.Config( string userInfo )
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.Config(userInfo);
		}

		bool IDtm.ReleaseCommunication()
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.ReleaseCommunication();
		}

		bool IDtm.PrepareToDelete()
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.PrepareToDelete();
		}

		bool IDtm.InitNew(string deviceType)
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.InitNew(deviceType);
		}

		bool IDtm.PrepareToRelease()
		{
            // This function cannot be called more than once after a new environment was created.
            // The function is also called during a controlled dispose. I.e. after an reported crash.
            // The dispose should not lead to additional events.
            bool success = false;

            // A repeated request while a release is pending returns false without reaching the
            // inner DTM, so a dispose after a reported crash raises no second release.
            if (!_WaitForOnPreparedToRelease) {
                success = _RuntimeInformation.InterpreterDtmContainer.Dtm.PrepareToRelease();
            }

            // Only a successful request arms the flag; a failed one can be retried.
            if (success) {
                _WaitForOnPreparedToRelease = true;
            }

            return success;
		}

		bool IDtm.Environment(string systemTag, IFdtContainer container)
		{
            // Temporarily store the correct root path because the IDtm-Environment
            // method has only one predefined slot for the systemTag. We use the document 
            // root tag to transport additional information (proprietary) into the DTM
            // context. Use this as one time transfer.
            RuntimeConfiguration configuration = _RuntimeInformation.RuntimeConfiguration;

            // Stores tag and container for later callbacks; its boolean result is not checked
            // here.
            EnvironmentInternal(systemTag, container);

            IDtm dtmObject = _RuntimeInformation.InterpreterDtmContainer.Dtm;
            // The first call carries the installation root path in the system-tag slot, and its
            // result is discarded. It must come before the real tag, which follows and decides the
            // returned value.
            dtmObject.Environment(configuration.DtmRootPath, container);

            return dtmObject.Environment(systemTag, container);
		}

        /// <summary>
        /// Returns true only when the tag is non-empty and the container is non-null. A valid tag
        /// is stored even when the container is rejected.
        /// </summary>
        private bool EnvironmentInternal(string systemTag, IFdtContainer container)
        {
            bool bResult = false;

            if (!String.IsNullOrEmpty(systemTag)) {
                _RuntimeInformation.SystemTag = systemTag;

                if (container != null) {
                    bResult = true;
                    _RuntimeInformation.FrameApplication = container;
                } else {
                    // No explicit flags are passed, so the handler's two-argument defaults apply;
                    // the empty-tag branch below passes true, false instead.
                    _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                        System.Reflection.MethodBase.GetCurrentMethod(),
                        new InvalidOperationException("Frame application callback is null."));
                }
            } else {
                // Report the invalid system tag without propagating an exception.
                _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                    System.Reflection.MethodBase.GetCurrentMethod(),
                    new InvalidOperationException(string.Format("Invalid system tag found: {0}", systemTag)),
                    true,
                    false);
            }


            return bResult;
        }

		bool IDtm.PrepareToReleaseCommunication()
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.PrepareToReleaseCommunication();
		}

		bool IDtm.PrivateDialogEnabled(bool enabled)
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.PrivateDialogEnabled(enabled);
		}

		bool IDtm.SetCommunication(IFdtCommunication communication)
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.SetCommunication(communication);
		}

		bool IDtm.InvokeFunctionRequest(
			string invokeId, string functionCall)
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm.InvokeFunctionRequest(invokeId, functionCall);
		}
    #endregion

    #region Iidtm2 Members
		bool IDtm2.Environment2( string systemTag, IFdtContainer container, string frameInfo )
		{
            // Temporarily store the correct root path because the IDtm-Environment
            // method has only one predefined slot for the systemTag. We use the document 
            // root tag to transport additional information (proprietary) into the DTM
            // context. Use this as one time transfer.
            RuntimeConfiguration configuration = _RuntimeInformation.RuntimeConfiguration;

            // Same order as IDtm.Environment: record the tag and frame, pass the root path first
            // and discard that result, then pass the real tag and return its result.
            EnvironmentInternal(systemTag, container);

            IDtm2 dtm2Object = _RuntimeInformation.InterpreterDtmContainer.Dtm2;
            // Result discarded; only the second Environment2 call, with the real system tag,
            // decides the return value.
            dtm2Object.Environment2(configuration.DtmRootPath, container, frameInfo);

			return dtm2Object.Environment2(systemTag, container, frameInfo);
		}

		bool IDtm2.SetSystemGuiLabel( string systemGuiLabel )
		{
			return _RuntimeInformation.InterpreterDtmContainer.Dtm2.SetSystemGuiLabel(systemGuiLabel);
		}
    #endregion

    #region IDmtInformation Members
		/// <summary>
		/// Plain forwarders; a null typed view for an interface the inner DTM lacks ends in
		/// NullReferenceException.
		/// </summary>
		string IDtmInformation.GetInformation()
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmInformation.GetInformation();
		}

		string IDtmInformation2.GetDeviceIdentificationInformation( string request, string protocolId )
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmInformation2.GetDeviceIdentificationInformation(request, protocolId);
		}
    #endregion

    #region IDtmParameter Members
		bool IDtmParameter.SetParameters( string parameterPath, string FdtXmlDocument )
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmParameter.SetParameters(parameterPath, FdtXmlDocument);
		}

		string IDtmParameter.GetParameters( string parameterPath )
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmParameter.GetParameters(parameterPath);
		}

#endregion

#region IFdtEvents Members

		/// <summary>
		/// Frame events are relayed unchanged to the inner DTM's event interfaces.
		/// </summary>
		void IFdtEvents.OnLockDataSet(string systemTag, string userName)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtEvents.OnLockDataSet(systemTag, userName);
		}

		void IFdtEvents.OnParameterChanged(string systemTag, string parameter)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtEvents.OnParameterChanged(systemTag, parameter);
		}

		bool IFdtEvents.OnUnlockDataSet(string systemTag, string userName)
		{
			return _RuntimeInformation.InterpreterDtmContainer.FdtEvents.OnUnlockDataSet(systemTag, userName);
		}

		void IFdtEvents.OnChildParameterChanged(string systemTag)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtEvents.OnChildParameterChanged(systemTag);
		}

		void IFdtCommunicationEvents.OnAbort(string communicationReference)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtCommunicationEvents.OnAbort(communicationReference);
		}

		void IFdtCommunicationEvents.OnConnectResponse(string invokeId, string response)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtCommunicationEvents.OnConnectResponse(invokeId, response);
		}

		void IFdtCommunicationEvents.OnDisconnectResponse(string invokeId, string response)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtCommunicationEvents.OnDisconnectResponse(invokeId, response);
		}

		void IFdtCommunicationEvents.OnTransactionResponse(string invokeId, string response)
		{
			_RuntimeInformation.InterpreterDtmContainer.FdtCommunicationEvents.OnTransactionResponse(invokeId, response);
		}

#endregion

#region IDtmDocumentation Members

		string IDtmDocumentation.GetDocumentation(string functionCall)
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmDocumentation.GetDocumentation(functionCall);
		}

#endregion

#region IDtmOnlineParameter Members

		bool IDtmOnlineParameter.CancelAction(string invokeId)
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmOnlineParameter.CancelAction(invokeId);
		}

		bool IDtmOnlineParameter.DownloadRequest(string invokeId, string parameterPath)
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmOnlineParameter.DownloadRequest(invokeId, parameterPath);
		}

		bool IDtmOnlineParameter.UploadRequest(string invokeId, string parameterPath)
		{
			return _RuntimeInformation.InterpreterDtmContainer.DtmOnlineParameter.UploadRequest(invokeId, parameterPath);
		}

#endregion


#region UCOMIPersist Members

		void UCOMIPersist.GetClassID(out Guid pClassID)
		{
			// Answers with the proxy's own class id from the factory configuration, whereas
			// UCOMIPersistStreamInit.GetClassID asks the inner DTM.
			pClassID = _RuntimeInformation.RuntimeConfiguration.DTMProxyClassId;
		}

#endregion

#region UCOMIPersistStreamInit Members

		void UCOMIPersistStreamInit.InitNew()
		{
			try
			{
				// The inner DTM is initialized first, so the reuse count, label and release flag
				// change only if that succeeds. For example, instance 7 after construction becomes
				// "7" on its first InitNew and "7-reborn(1)" on the next.
				_RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.InitNew();
                _ReusedAfterZombieCount++;
                UpdateInstanceInfo();
                _WaitForOnPreparedToRelease = false;
			}
			catch (Exception ex)
			{
				// The error is handed to the handler with show=true, propagate=false, and this
				// method does not rethrow it itself, unlike Load.
				_RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                    System.Reflection.MethodBase.GetCurrentMethod(),
					ex, true, false);
			}
		}

		void UCOMIPersistStreamInit.GetSizeMax(out long pcbSize)
		{

            // Preset so that the out value is 0 unless the inner call assigns a size before any
            // failure.
            pcbSize = 0;

            try {
                _RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.GetSizeMax(out pcbSize);
            } catch(Exception ex) {
                _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                    System.Reflection.MethodBase.GetCurrentMethod(),
                    ex, true, false);
            }
		}

		void UCOMIPersistStreamInit.GetClassID(out Guid pClassID)
		{
            // Unlike UCOMIPersist.GetClassID, this reports the inner DTM's class id.
            _RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.GetClassID(out pClassID);
		}

		void UCOMIPersistStreamInit.Load(UCOMIStream pStm)
		{
            try {
                // As in InitNew, the reuse count, label and release flag update only after the
                // inner load succeeds.
                _RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.Load(pStm);
                _ReusedAfterZombieCount++;
                UpdateInstanceInfo();
                _WaitForOnPreparedToRelease = false;
            } catch (Exception ex) {
                _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                    System.Reflection.MethodBase.GetCurrentMethod(),
                    ex, true, false);
                // Rethrown with the original stack after reporting, so the caller sees that the
                // load failed.
                throw;
            }
		}

		int UCOMIPersistStreamInit.IsDirty()
		{
			return _RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.IsDirty();
		}

		void UCOMIPersistStreamInit.Save(UCOMIStream pStm, bool fClearDirty)
		{
			_RuntimeInformation.InterpreterDtmContainer.UcomiPersistStreamInit.Save(pStm, fClearDirty);
		}

        private DTMProxyPersistency _DTMProxyPersistency;

        /// <summary>
        /// Calls the named inner member by reflection and expects a byte array; any other result
        /// type throws InvalidCastException, which the catch turns into false.
        /// </summary>
        private bool Export( UCOMIStream pStm, string function )
		{
			MemoryStream msDtmData = null;
            bool bSuccess = false;
			try
			{
				byte [] dtmData = (byte [])_RuntimeInformation.InterpreterDtmContainer.Invoke(function);
                // Success needs non-null data, yet null data is still wrapped, serialized and
                // written to the stream.
                if(dtmData != null)
                    bSuccess = true;
				_DTMProxyPersistency.EmbeddedData = dtmData;
				_DTMProxyPersistency.Serialize(out msDtmData);
				DTMProxyPersistency.SaveToCOMStream(pStm, msDtmData);
			}
			catch(Exception ex)
			{
                bSuccess = false;
				_RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                    System.Reflection.MethodBase.GetCurrentMethod(),
					ex, true, false);
			}
			finally
			{
				// Runs on success and on failure, so the persistency object never keeps embedded
				// data between calls and the memory stream is always closed.
				_DTMProxyPersistency.Clear();

                if (msDtmData != null)
                {
                    msDtmData.Close();
                }
            }
            return bSuccess;
        }
#endregion UCOMIPersistStreamInit Members
        private void sendPreparedToRelease()
        {
            // Queues the event on the thread pool, so the caller returns before the frame receives
            // OnPreparedToRelease.
            ThreadPool.QueueUserWorkItem(sendPreparedToReleaseHandler);

        }

        private void sendPreparedToReleaseHandler(object obj)
        {
            // Frame and tag go into locals before ClearEnvironmentInformation runs, so the event
            // still carries the tag that was current. The cast throws if the frame does not
            // implement IDtmEvents.
            IDtmEvents dtmEventHandler = (IDtmEvents) _RuntimeInformation.FrameApplication;
            string instance = _RuntimeInformation.SystemTag;
            _RuntimeInformation.ClearEnvironmentInformation();
            dtmEventHandler.OnPreparedToRelease(instance);
        }

        /// <summary>
        /// Factory has to set class id and path.
        /// </summary>
        /// <param name="classId">Class id of this instance</param>
        /// <param name="rootPath">The dtm installation root path.</param>
        /// <remarks>
        /// Other COM interface functions cannot be invoked before this function has been invoked.
        /// </remarks>
        public void SetProxyFactoryInformation(string classId, string rootPath, string supFDT12OptionalInterfaces)
        {
            try
            {
                // Keep set information in project information object.
                RuntimeConfiguration configuration = new RuntimeConfiguration(
                    new Guid(classId),
                    rootPath,
                    supFDT12OptionalInterfaces);

                // Replaces any earlier runtime state. Every other member depends on this object,
                // so it must be set before any interface call.
                _RuntimeInformation = new RuntimeInformation(configuration);

                // Get latest version of DTM to support
                Version dtmVersion = typeof(DTMTransparentProxy).Assembly.GetName().Version;
                string iDtmFdiVersion = string.Format("iDTM.FDI.{0}", dtmVersion);

                _RuntimeInformation.InterpreterDtmContainer.Create(iDtmFdiVersion);
            }
            catch (Exception ex)
            {
                // Failures such as a classId that is not a valid Guid (FormatException) or an
                // unknown ProgID are reported through a fresh handler, whose two-argument overload
                // rethrows them.
                ExceptionsHandler handlerLocalException = new ExceptionsHandler();

                handlerLocalException.ProcessExceptionHandling(System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

#region IDtmChannel Members

        /// <summary>
        /// Builds the wrapped collection once and returns the cached object on later calls.
        /// </summary>
        public IFdtChannelCollection GetChannels()
		{

            // Return available collection.
            if( _ChannelCollectionProxy != null )
            {
                return _ChannelCollectionProxy;
            }

            // Request available channel
            IFdtChannelCollection realChannelCollection = (IFdtChannelCollection)_RuntimeInformation.InterpreterDtmContainer.Invoke("GetChannels");

            // Stamped with the instance label current at build time.
            _ChannelCollectionProxy = new ChannelCollectionProxy(_Instance, _RuntimeInformation);

            // Each entry is read as a DictionaryEntry with a string key and a channel value; other
            // shapes fail their casts.
            foreach( DictionaryEntry channelEntry in realChannelCollection )
            {
                IFdtChannel actualChannel = (IFdtChannel) channelEntry.Value;
                IFdtCommunication actualCommunicationChannel = actualChannel as IFdtCommunication;
                string key = ((string) channelEntry.Key);
                IFdtChannel channelProxy = null;

                // Channels that also implement IFdtCommunication get a dynamic proxy whose added
                // interfaces come from the configured optional-interfaces string; other non-null
                // channels get a ProcessChannelProxy.
                if( actualCommunicationChannel != null )
                {
                    // Get the con component and create a channel wrapper. Inform
                    // the proxy about the original source. This allows the proxy
                    // access to the complete interface.
                    IDynamicProxyCommunicationChannel communicationChannelProxy = 
                        DynamicProxyFactory.CreateChannelDynamicProxy(_RuntimeInformation.RuntimeConfiguration.DTMFDT12OptionalInterfaces);
                    communicationChannelProxy.Initialize(_Instance, actualChannel, _RuntimeInformation);

                    channelProxy = communicationChannelProxy as IFdtChannel;
                }
                else if( actualChannel != null )
                {
                    channelProxy = new ProcessChannelProxy(_Instance, actualChannel, _RuntimeInformation);
                }

                // A null channel value leaves channelProxy null, and it is still added under its
                // key.
                _ChannelCollectionProxy.Add(key, channelProxy);
            }

            return _ChannelCollectionProxy;
		}

        #endregion

#region IGuiMessageConnectorProvider Members

        public IGuiMessageConnector GetGuiMessageConnector()
        {
            // Forwards to the inner DTM's view, which is null if that interface is not
            // implemented.
            return _RuntimeInformation.InterpreterDtmContainer.GuiMessageConnectorProvider.GetGuiMessageConnector();
        }

#endregion        
        #region IDtmActiveXInformation Members

        string IDtmActiveXInformation.GetActiveXProgId(string functionCall)
        {
          // ActiveX lookups are answered by the inner DTM as they are.
          return _RuntimeInformation.InterpreterDtmContainer.DtmActiveXInformation.GetActiveXProgId(functionCall);
        }

        string IDtmActiveXInformation.GetActiveXGuid(string functionCall)
        {
          return _RuntimeInformation.InterpreterDtmContainer.DtmActiveXInformation.GetActiveXGuid(functionCall);
        }

        #endregion
	}
}
