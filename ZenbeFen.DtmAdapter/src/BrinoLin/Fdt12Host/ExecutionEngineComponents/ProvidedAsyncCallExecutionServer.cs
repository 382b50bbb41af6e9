/*
 * Adapter that lets a client submit asynchronous requests to the execution engine. ExecuteRequest
 * is implemented explicitly, so it is reachable only through IAsyncCallExecutionServer. It
 * forwards the request id and container straight to ExecutionEngine.Execute, while the client
 * given at construction is only exposed through Client.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry;

using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
   internal class ProvidedAsyncCallExecutionServer : IAsyncCallExecutionServer
   {
      private readonly IAsyncCallExecutionClient _Client;
      private readonly ExecutionEngine _Engine;

      public IAsyncCallExecutionClient Client
      {
         get
         {
            return _Client;
         }
      }

      internal ProvidedAsyncCallExecutionServer(ExecutionEngine engine, IAsyncCallExecutionClient client)
      {
         _Engine = engine;
         _Client = client;
      }

      void IAsyncCallExecutionServer.ExecuteRequest(ManualDtmOperation<object> requestId, IAsyncCallContainer requestCall)
      {
         _Engine.Execute(requestId, requestCall);
      }
   }
}
