namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.ExecutionGatewayService
{
    using System;

    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;

    /// <summary>
    /// The gateway between the host's execution engine and the business object: every call the engine executes is
    /// handed to the business object's signal connector, which routes it to the manager that handles it.
    /// </summary>
    internal sealed class ExecutionGateway : IExecutionGatewayServer
    {
        private readonly ISignalConnector _Connector;

        public ExecutionGateway(ISignalConnector connector)
        {
            _Connector = connector;
        }

        public void ExecuteNotification(ManualDtmOperation<Object> callIdentifier, CallRuntimeInformation callRuntimeInformation)
        {
            _Connector.Execute(callIdentifier, callRuntimeInformation);
        }
    }
}
