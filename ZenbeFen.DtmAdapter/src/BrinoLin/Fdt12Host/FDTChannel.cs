/*
 * Exposes a business-object DtmChannel to an FDT frame as a COM channel. Incoming frame calls that
 * read or write channel parameters or ask for channel functions are wrapped as requests and run
 * through the synchronous execution engine. Plain queries read the DtmChannel directly, and XML
 * input is first checked against the host's schemas. Outgoing communication events go the other
 * way through Execute, which routes each response to the frame callback stored under its invoke id
 * or communication reference and updates those two maps as connections open and close.
 */
using System;
using System.Xml.Schema;
using System.Collections;
using ZenbeFen.DtmAdapter;
using ZenbeFen.DtmAdapter.BrinoLin.FDT12Host;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using static ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser;
using GetChannelParameters = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtChannelDataContainer.GetChannelParameters;
using SetChannelParameters = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtChannelDataContainer.SetChannelParameters;
using OnAbort = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Outgoing.OnAbort;
using OnConnectResponse = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Outgoing.OnConnectResponse;
using OnDisconnectResponse = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Outgoing.OnDisconnectResponse;
using OnTransactionResponse = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.SignalParameter.FDTSignals.IFdtCommunicationEventsDataContainer.Outgoing.OnTransactionResponse;

namespace ZenbeFen.DtmAdapter.BrinoLin.FDT12Host 
{
    class FDTChannel : Jigfdt.Fdt100.IFdtChannel, Jigfdt.Fdt100.IFdtChannelActiveXInformation
	{
		protected DtmChannel _InternalChannel;
		/// <summary>
		/// Callbacks awaiting a connect response, keyed by invoke id; an entry is removed when its
		/// OnConnectResponse arrives.
		/// </summary>
		protected StringToCallback _InvokeIdToCallback;
        /// <summary>
        /// Callbacks of open connections, keyed by communication reference; filled on a created
        /// connection, emptied on abort or on a released disconnect.
        /// </summary>
        protected StringToCallback _CommRefToCallback;
		internal ISyncCallExecution _ExecutionEngine;
        internal IFDTXmlValidator _Host;


        /// <summary>
        /// Upper-cases every key on add, remove and lookup, so keys match regardless of case:
        /// Add("ref1", cb) stores "REF1" and this["Ref1"] finds it. A second Add whose key is equal
        /// after upper-casing throws ArgumentException, a null key throws at ToUpper, and a missing
        /// key reads as null.
        /// </summary>
        protected class StringToCallback
		{
            private Hashtable _Content;
            public StringToCallback()
            {
                this._Content = new Hashtable();
            }

            public void Add(string key, Jigfdt.Fdt100.IFdtCommunicationEvents callback)
            {
                this._Content.Add(key.ToUpper(), callback);
            }
            public void Remove(string key)
            {
                this._Content.Remove(key.ToUpper());
            }
            public Jigfdt.Fdt100.IFdtCommunicationEvents this[string key]
            {
                get { return this._Content[key.ToUpper()] as Jigfdt.Fdt100.IFdtCommunicationEvents; }
            }
            /// <summary>
            /// Yields the upper-cased keys, not the strings originally passed.
            /// </summary>
            public System.Collections.ICollection Keys
            {
                get { return this._Content.Keys; }
            }
            public override string ToString()
            {
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                s.Append("StringToCallback(");
                foreach (string key in this._Content.Keys)
                {
                    s.Append(Environment.NewLine);
                    s.Append(key);
                    s.Append("=");
                    s.Append(this._Content[key]);
                }
                s.Append(")");
                return s.ToString();
            }
        } 


	

		#region Constructors 
        public FDTChannel(DtmChannel channel, ISyncCallExecution executionEngine, IFDTXmlValidator host)
		{
            this._InternalChannel = channel;
            this._ExecutionEngine = executionEngine;
            this._Host = host;
            this._InvokeIdToCallback = new StringToCallback();
            this._CommRefToCallback = new StringToCallback();
		}
		#endregion Constructors 


		#region IFdtChannel

		#region IFdtChannel.GetChannelParameters
		public string GetChannelParameters( string parameterPath, string protocolId)
		{
			// The host signals that may be issued nested while this synchronous request is still
			// running; the list must not be empty.
			NestedSynchronousAttribute nestedSynchronetAttribute = new NestedSynchronousAttribute(IFdtTopology.GetDtmForSystemTag, IFdtTopology.ReleaseDtmForSystemTag,IFdtTopology.GetChildNodes, IFdtTopology.GetDtmInfoList, IFdtTopology.GetParentNodes, IFdtTopology.CreateChild, IFdtTopology.DeleteChild, IFdtTopology.MoveChild);

            GetChannelParameters.Request request = new GetChannelParameters.Request(_InternalChannel, parameterPath, protocolId);

            // The engine runs the request in IncomingUsedParkedThreadManager mode with
            // DefaultReturnValues.IFdtChannel.GetChannelParameters as the call's default; the cast
            // throws if the result is not a GetChannelParameters.Response.
            GetChannelParameters.Response response = (GetChannelParameters.Response)ExecutionEngine.Execute
                (
                CallRuntimeInformation.CreateNestedSynchronousIncoming
                (
                    Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager,
                    IFdtChannel.Incoming.GetChannelParameters.Request,
                    DefaultReturnValues.IFdtChannel.GetChannelParameters,
                    nestedSynchronetAttribute,
                    request
                )
                );
                    return response.Parameters;
        }
		#endregion IFdtChannel.GetChannelParameters

		#region IFdtChannel.SetChannelParameters
		public bool SetChannelParameters( string parameterPath, string protocolId, string xmlDocument)
		{

            // Beyond the topology calls allowed during a read, a write also permits a
            // parameter-changed event and save, lock and unlock requests to the container while it
            // runs.
            NestedSynchronousAttribute nestedSynchronetAttribute =
                new NestedSynchronousAttribute(
                    IFdtEvents.OnParameterChanged,
                    IFdtContainer.SaveRequest,
                    IFdtContainer.LockDataSet,
                    IFdtContainer.UnlockDataSet,

                    IFdtTopology.GetDtmForSystemTag,
                    IFdtTopology.ReleaseDtmForSystemTag, 
                    IFdtTopology.GetChildNodes, 
                    IFdtTopology.GetDtmInfoList, 
                    IFdtTopology.GetParentNodes, 
                    IFdtTopology.CreateChild, 
                    IFdtTopology.DeleteChild, 
                    IFdtTopology.MoveChild
                    );


            SetChannelParameters.Request request = 
                new SetChannelParameters.Request(_InternalChannel, parameterPath, protocolId, xmlDocument);

            // Returns the Ok flag; the cast throws if the engine's result is not a
            // SetChannelParameters.Response.
            return ((SetChannelParameters.Response)ExecutionEngine.Execute(
                    CallRuntimeInformation.CreateNestedSynchronousIncoming(
                        Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager,
                        IFdtChannel.Incoming.SetChannelParameters.Request,
                        DefaultReturnValues.IFdtChannel.SetChannelParameters,
                        nestedSynchronetAttribute,
                        request
                        ))).Ok;
		}
		#endregion IFdtChannel.SetChannelParameters

		#region IFdtChannel.GetChannelPath
		public string GetChannelPath()
		{
			// Answered from the wrapped channel, without going through the execution engine.
			return _InternalChannel.ChannelPath;
		}
		#endregion IFdtChannel.GetChannelPath
		#endregion IFdtChannel

		#region IFdtChannelActiveXInformation

		#region IFdtChannelActiveXInformation.GetChannelFunctions
		public string GetChannelFunctions( string operationState)
		{
			
			// An FDT document with an empty Functions list. It is returned when operationState
			// fails validation, and it is also passed to the engine as the call's default result.
			string emptyResult = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMChannelFunctionsSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\"><Functions label=\"Standard Functions\" fdt:name=\"\" help=\"\"></Functions></FDT>";

			string returnString = emptyResult;

			// operationState must validate against the host's FDTOperationPhase schema before the
			// business object is asked.
			if(IsValid(FDTNamespace.FDT12.FDTOperationPhase, operationState))
			{
				
				returnString = (string)this.ExecutionEngine.Execute
					(
						CallRuntimeInformation.CreateSynchronousIncoming
						(
							Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager,
							emptyResult,
							IFdtChannelActiveXInformation.GetChannelFunctions.Request,
							this._InternalChannel,
							operationState
						)

					);
		
			}//end if

			return returnString;

        }
		#endregion IFdtChannelActiveXInformation.GetChannelFunctions

		#region IFdtChannelActiveXInformation.GetChannelActiveXGuid
		public string GetChannelActiveXGuid(string functionCall)
		{
			// Invalid function-call XML yields null, and valid input always reaches the throw, so
			// this method never returns a GUID.
			if (!this.IsValid(FDTNamespace.FDT12.DTMFunctionCall, functionCall))
			{
								return null;
			}//end if

			throw new NotSupportedException("This function is not supported and must be not used");
		}
		#endregion IFdtChannelActiveXInformation.GetChannelActiveXGuid

		#region IFdtChannelActiveXInformation.GetChannelActiveXProgId
		public string GetChannelActiveXProgId(string functionCall)
		{
			// Behaves like GetChannelActiveXGuid: null for invalid input, NotSupportedException
			// otherwise.
			if (!this.IsValid(FDTNamespace.FDT12.DTMFunctionCall, functionCall))
			{
				return null;
			}//end if
			throw new NotSupportedException("This function is not supported and must be not used");
		}
		#endregion IFdtChannelActiveXInformation.GetChannelActiveXProgId
		#endregion IFdtChannelActiveXInformation


		#region Helpers 
		/// <summary>
		/// Schema validation is delegated entirely to the host passed to the constructor.
		/// </summary>
		private bool IsValid(FDTNamespaceNode fdtNamespaceNode, string document)
		{
			return this._Host.IsValid(fdtNamespaceNode, document);
		}//end IsValid
		#endregion Helpers 	

		#region private Methods 
		public void Update(DtmChannel dtmChannel)
		{
		}//end Update
		#endregion private Methods 


        /// <summary>
        /// requestSignal selects the branch, and parameters[0] must be the matching request object.
        /// Otherwise the as-cast yields null and the first member access throws
        /// NullReferenceException. Each branch returns an empty response object.
        /// </summary>
        internal object Execute(RequestSignal requestSignal, params object[] parameters)
        {
		object returnValue = null;

		if(requestSignal == IFdtCommunicationEvents.Outgoing.OnAbort.Request)
		{
			OnAbort.Request request = parameters[0] as OnAbort.Request;

            // An abort is looked up by the base communication reference, while the frame is told
            // the request's CommunicationReference. The entry is dropped only after the callback
            // returns.
            Jigfdt.Fdt100.IFdtCommunicationEvents callback = this._CommRefToCallback[request.BaseCommunicationReference];

            // Contract check that a callback is registered for the key; every branch applies the
            // same check.
            DbC.RequireParameterNotNull(this, callback);

			callback.OnAbort(request.CommunicationReference);
			this._CommRefToCallback.Remove(request.BaseCommunicationReference);
			returnValue = new OnAbort.Response();
		}
		else if(requestSignal == IFdtCommunicationEvents.Outgoing.OnConnectResponse.Request)
		{
			OnConnectResponse.Request request = parameters[0] as OnConnectResponse.Request;

                Jigfdt.Fdt100.IFdtCommunicationEvents callback = this._InvokeIdToCallback[request.InvokeId];
            
                DbC.RequireParameterNotNull(this, callback);
			
                // The pending invoke-id entry is consumed whether or not the connection was
                // created.
                this._InvokeIdToCallback.Remove(request.InvokeId);
			    
                // Only a created connection moves the callback into the communication-reference
                // map, where later transaction, disconnect and abort events look it up. Because
                // this happens before the frame is notified, the entry already exists while
                // OnConnectResponse runs.
                if (request.ConnectionCreated)
			    {
				    this._CommRefToCallback.Add(request.CommunicationReference, callback);
			    }//end if
			
                callback.OnConnectResponse(request.InvokeId, request.FieldbusFrame);

			returnValue = new OnConnectResponse.Response();

		}
		else if(requestSignal == IFdtCommunicationEvents.Outgoing.OnDisconnectResponse.Request)
		{
			OnDisconnectResponse.Request request = parameters[0] as OnDisconnectResponse.Request;

				// A disconnect is keyed by the communication reference itself, not the base
				// reference.
				Jigfdt.Fdt100.IFdtCommunicationEvents callback = this._CommRefToCallback[request.CommunicationReference];

                DbC.RequireParameterNotNull(this, callback);

				// If the release is refused, the entry stays, so the connection's callback remains
				// reachable for later events.
				if (request.ConnectionReleased)
				{
					this._CommRefToCallback.Remove(request.CommunicationReference);
				}//end if

				callback.OnDisconnectResponse(request.InvokeId, request.FieldbusFrame);
			returnValue = new OnDisconnectResponse.Response();

		}
		else if(requestSignal == IFdtCommunicationEvents.Outgoing.OnTransactionResponse.Request)
		{
			OnTransactionResponse.Request request = parameters[0] as OnTransactionResponse.Request;

			        // A transaction is looked up by base communication reference and leaves both
			        // maps unchanged.
			        Jigfdt.Fdt100.IFdtCommunicationEvents callback = this._CommRefToCallback[request.BaseCommunicationReference];

                    DbC.RequireParameterNotNull(this, callback);

					callback.OnTransactionResponse(request.InvokeId, request.FieldbusFrame);
			returnValue = new OnTransactionResponse.Response();

		}
		else
		{
            // Any other signal reaches DbC.Fail; if that returns, the method returns null.
            DbC.Fail(this, "Method not implemented");
		}//end if


            return returnValue;
        }
    

        public string Identifier
        {
            get
            { 
                return this._InternalChannel.Identifier; 
            }
        }

        protected ISyncCallExecution ExecutionEngine
        {
            get
            { 
                return this._ExecutionEngine; 
            }
        }
    }//end class FDTChannel
}
