/*
 * Wires the DTM business object into the FDT 1.2 host connection and drives the execution engine's
 * start and disposal. StartBusinessObject resolves an ISignalConnector from the container and
 * wraps it in an ExecutionGateway. It hands the gateway to the host connector and then starts the
 * engine. StopBusinessObject releases that connector and disposes the engine. Both methods report
 * true in every case shown.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.ExecutionGatewayService;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure.LightInject;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions
{  
   internal sealed class HostImplementation       
   {
      private readonly ExecutionEngine _ExecutionEngine;

      private readonly IServiceContainer _IoC;

      private ISignalConnector _DtmMainAdapterBo;

      public HostImplementation(ExecutionEngine executionEngine, IServiceContainer ioC)
      {
         _ExecutionEngine = executionEngine;
         _IoC = ioC;
      }

      public bool StartBusinessObject(FDT12HostConnector hostConnector, DtmReference dtmReference)
      {
         // Resolved on each start and kept so StopBusinessObject can release the same instance.
         _DtmMainAdapterBo = _IoC.GetInstance<ISignalConnector>();

         ExecutionGateway executionGateway = new ExecutionGateway(_DtmMainAdapterBo);
         // The gateway is registered with the connector before the engine is started.
         hostConnector.SetExecutionGatewayServer(executionGateway);

         _ExecutionEngine.Start();

         return true;
      }

      public bool StopBusinessObject()
      {
         // The null-conditional call means stopping without a prior start skips the release but
         // still disposes the engine.
         _DtmMainAdapterBo?.ReleaseDtmService();
         _DtmMainAdapterBo = null;

         _ExecutionEngine.Dispose();

         return true;
      }   
   }
}
