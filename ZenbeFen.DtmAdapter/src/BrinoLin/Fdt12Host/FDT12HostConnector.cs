/*
 * Bridges a host gateway and the FDT 1.2 asynchronous call interfaces in both directions through
 * two nested adapters that are created lazily and shared for the connector's lifetime. Calls
 * leaving the host go through the required client to an Entry execution server, and that server's
 * responses come back through the same client to the gateway. Calls arriving from the FDT side go
 * through the provided server to the gateway, and their answers return to the Exit execution
 * client. SetExecutionGatewayServer or GetServiceClient must run before InitializeRequiredService,
 * and both adapters must exist and be wired before Execute routes a signal.
 */
#region Using_Directives
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using Entry = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;
using Exit = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.ExecutionGatewayService;
#endregion Using_Directives

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
    internal class FDT12HostConnector: ISignalConnector
    {
        #region Construction
        /// <summary>
        /// Both adapters start null; the RequiredClient and ProvidedServer properties create them
        /// on first access.
        /// </summary>
        public FDT12HostConnector()
        {
            _RequiredClient = null;
            _ProvidedServer = null;
        }        
        #endregion Construction    

        #region Adapter to FDT12

        #region HostToFdt connector (FDT Required Interface: IAsyncCallExecutionClient)

        /// <summary>
        /// Host-to-FDT adapter: it sends outgoing requests to the Entry execution server and turns
        /// that server's responses into gateway notifications. Both servers stay null until their
        /// setters run, so Execute needs SetExecutionServer first and ExecuteResponse needs
        /// SetGatewayServer first.
        /// </summary>
        private class RequiredAsyncCallExecutionClient : Entry.IAsyncCallExecutionClient, ISignalConnector
        {
            #region Construction
            public RequiredAsyncCallExecutionClient(FDT12HostConnector parent)
            {
                _ExecutionServer = null;
                _GatewayServer = null;
                _Parent = parent;
            }
            #endregion Construction

            public void SetExecutionServer(Entry.IAsyncCallExecutionServer value)
            {
                _ExecutionServer = value;
            }

            public void SetGatewayServer(IExecutionGatewayServer value)
            {
                _GatewayServer = value;
            }

            #region IFDTAsyncCallExecutionClient Members

            public void ExecuteResponse(ManualDtmOperation<object> requestId,
                ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException result,
                IAsyncCallContainer responseCall)
            {
                // The response must be the runtime information type the gateway works with,
                // because its exception slot is filled in and the same object is handed to the
                // gateway.
                DbC.Require(this, 
                    responseCall is CallRuntimeInformation, 
                    "Response call must be type of CallRutimeInformation!");

                CallRuntimeInformation callInfo = responseCall as CallRuntimeInformation;
                // Attaches the outcome to the call before notifying, so the gateway gets the
                // response and its error in one object; result is not checked for null.
                callInfo.Exception = result;
                _GatewayServer.ExecuteNotification(requestId, callInfo);
            }

            #endregion IFDTAsyncCallExecutionClient Members

            #region ISignalConnector Members

            public void Execute(ManualDtmOperation<object> requestId, CallRuntimeInformation asyncCallRequest)
            {
                // Passes the call on unchanged, together with its request id.
                _ExecutionServer.ExecuteRequest(requestId, asyncCallRequest);
            }

            #endregion

            #region Private Fields

            private Entry.IAsyncCallExecutionServer _ExecutionServer;
            private IExecutionGatewayServer _GatewayServer;
            private FDT12HostConnector _Parent;

            #endregion Private Fields
        }

        #endregion HostToFdt connector (FDT Required Interface: IAsyncCallExecutionClient)

        #region Fdt to Host connector (FDT Provided Interface: IAsyncCallExecutionServer)

        /// <summary>
        /// FDT-to-host adapter: it accepts requests from the Exit side, forwards them to the
        /// gateway, and returns their answers to the Exit execution client set through
        /// GetServiceServer.
        /// </summary>
        private class ProvidedAsyncCallExecutionServer : Exit.IAsyncCallExecutionServer, ISignalConnector
        {
            #region Construction
            public ProvidedAsyncCallExecutionServer(FDT12HostConnector parent)
            {
                _ExecutionClient = null;
                _GatewayServer = null;
                _Parent = parent;
            }
            #endregion Construction

            public void SetGatewayServer(IExecutionGatewayServer server)
            {
                _GatewayServer = server;
            }

            public void SetExecutionClient(Exit.IAsyncCallExecutionClient client)
            {
                _ExecutionClient = client;
            }

            #region IFDTAsyncCallExecutionServer Members

            public void ExecuteRequest(ManualDtmOperation<object> requestId, ICallContainer requestCall)
            {
                // Only runtime information objects are accepted, because the incoming call is read
                // as one to build the object the gateway receives.
                DbC.Require(this, 
                    requestCall is CallRuntimeInformation, 
                    "Request call must be type of CallRuntimeInformation!");

                CallRuntimeInformation callInfo = requestCall as CallRuntimeInformation;
                // The gateway gets a new runtime information object built from the owning
                // connector and the incoming call, not the incoming object itself.
                CallRuntimeInformation newCallInfo = new CallRuntimeInformation(_Parent, callInfo);
                _GatewayServer.ExecuteNotification(requestId, newCallInfo);
            }

            #endregion IFDTAsyncCallExecutionServer Members

            #region ISignalConnector Members

            public void Execute(ManualDtmOperation<object> callIdentifier, CallRuntimeInformation callRuntimeInformation)
            {
                // Sends the answer back to the Exit client, taking the error from the call's
                // Exception property and passing the call itself as the response.
                _ExecutionClient.ExecuteResponse(callIdentifier, callRuntimeInformation.Exception, callRuntimeInformation);
            }

            #endregion

            #region Private Fields
            
            private Exit.IAsyncCallExecutionClient _ExecutionClient;
            private IExecutionGatewayServer _GatewayServer;
            private FDT12HostConnector _Parent;

            #endregion Private Fields
        }

        #endregion Fdt to Host connector (FDT Provided Interface: IAsyncCallExecutionServer)

        /// <summary>
        /// Created on first read and then reused, so every caller shares one client instance.
        /// </summary>
        private RequiredAsyncCallExecutionClient RequiredClient
        {
            get 
            {
                if (_RequiredClient == null)
                {
                    // Fdt 1.2 client service specification: required service functionality
                    _RequiredClient = new RequiredAsyncCallExecutionClient(this);
                }
                return _RequiredClient; 
            }
        }
        private ProvidedAsyncCallExecutionServer ProvidedServer
        {
            get 
            {
                if (_ProvidedServer == null)
                {
                    // Fdt 1.2 client service specification: provided service implementation                    
                    _ProvidedServer = new ProvidedAsyncCallExecutionServer(this);
                }
                return _ProvidedServer;
            }
        }

        #endregion Adapter to FDT12

        #region Supporting ISignalConnector

        /// <summary>
        /// Sets the same gateway on both adapters, creating them if needed; this is what lets a
        /// later InitializeRequiredService pass its check.
        /// </summary>
        public void SetExecutionGatewayServer(IExecutionGatewayServer gatewayServer)
        {
            RequiredClient.SetGatewayServer(gatewayServer);
            ProvidedServer.SetGatewayServer(gatewayServer);
        }

        public void InitializeRequiredService(Entry.IAsyncCallExecutionServer server)
        {
            // Checks the field, not the property, so a call before SetExecutionGatewayServer or
            // GetServiceClient fails the contract instead of quietly creating the client.
            DbC.Require(
                this, 
                (_RequiredClient != null), 
                "Required client is not initialized before!");
            RequiredClient.SetExecutionServer(server);
        }

        public Entry.IAsyncCallExecutionClient GetServiceClient()
        {
            return RequiredClient;
        }

        /// <summary>
        /// Each call replaces the Exit client on the single shared server and returns that same
        /// instance, so the client passed in last receives all responses.
        /// </summary>
        public Exit.IAsyncCallExecutionServer GetServiceServer(Exit.IAsyncCallExecutionClient client)
        {
            ProvidedServer.SetExecutionClient(client);

            return ProvidedServer;
        }

        /// <summary>
        /// Routes a signal by direction: incoming calls, from FDT or internal, are answered through
        /// the provided server, and outgoing calls are sent through the required client. Incoming
        /// is tested first, so a call that reports both directions takes only the incoming path.
        /// </summary>
        public void Execute(ManualDtmOperation<object> callIdentifier, CallRuntimeInformation callRuntimeInformation)
        {
            bool entered = false;
            if (callRuntimeInformation.IsFDTIncoming() || callRuntimeInformation.IsInternalIncoming())
            {
                // Uses the field directly, so the provided server must already exist through
                // SetExecutionGatewayServer or GetServiceServer.
                _ProvidedServer.Execute(callIdentifier, callRuntimeInformation);
                entered = true;
            }

            if (!entered)
            {
                if (callRuntimeInformation.IsFDTOutgoing() || callRuntimeInformation.IsInternalOutgoing())
                {
                    _RequiredClient.Execute(callIdentifier, callRuntimeInformation);
                    entered = true;
                }
            }

            // Reports a contract failure when the call matched neither direction and so was sent
            // nowhere.
            DbC.Ensure(
                this,
                (entered == true),
                "Signal type is not supported.");
        }

        #endregion Supporting ISignalConnector

        #region Private Fields

        private RequiredAsyncCallExecutionClient _RequiredClient;
        private ProvidedAsyncCallExecutionServer _ProvidedServer;

        #endregion Private Fields
    }
}
