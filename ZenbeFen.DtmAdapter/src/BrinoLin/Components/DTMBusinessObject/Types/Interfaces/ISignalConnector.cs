/*
 * Declares one entry point, Execute, taking a ManualDtmOperation as call identifier plus its
 * CallRuntimeInformation, the same signature as ExecuteNotification.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces
{
    using System;

    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;

    interface ISignalConnector
    {
        void Execute(ManualDtmOperation<Object> callIdentifier, CallRuntimeInformation callRuntimeInformation);
    }
}
