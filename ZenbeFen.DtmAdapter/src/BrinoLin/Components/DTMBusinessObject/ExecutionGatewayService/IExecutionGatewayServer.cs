/*
 * Extends IAbstractServer with one member, ExecuteNotification, which receives a
 * ManualDtmOperation identifying the call together with its CallRuntimeInformation.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.ExecutionGatewayService
{
    using System;

    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;

    interface IExecutionGatewayServer : global::BrinoLin.Services.AbstractService.IAbstractServer
    {
        void ExecuteNotification(ManualDtmOperation<Object> callIdentifier, CallRuntimeInformation callRuntimeInformation);
    }
}
