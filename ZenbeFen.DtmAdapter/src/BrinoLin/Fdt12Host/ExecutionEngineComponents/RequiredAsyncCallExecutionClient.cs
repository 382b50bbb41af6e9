/*
 * Client end of the asynchronous execution pairing, holding the server it sends requests to. The
 * server starts as null, and Server returns null until SetRequiredServer has been called.
 * SetRequiredServer may assign it only once; a second assignment violates the DbC requirement.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit;

using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
   internal class RequiredAsyncCallExecutionClient : IAsyncCallExecutionClient
   {
      private IAsyncCallExecutionServer _Server;

      public IAsyncCallExecutionServer Server
      {
         get
         {
            return _Server;
         }
      }

      public void SetRequiredServer(IAsyncCallExecutionServer server)
      {
         DbC.Require(this, _Server == null, "Server was initilized before.");
         _Server = server;
      }

      public RequiredAsyncCallExecutionClient()
      {
         _Server = null;
      }

      void IAsyncCallExecutionClient.ExecuteResponse(ManualDtmOperation<object> requestId, BrinoLinException result, IAsyncCallContainer responseCall)
      {
      }
   }
}
