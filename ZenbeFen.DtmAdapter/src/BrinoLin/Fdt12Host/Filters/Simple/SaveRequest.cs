/*
 * Reroutes the container's SaveRequest on the asynchronous request path. A matching call must be
 * asynchronous or the contract fails. If it is not already on the thread pool, it is rebuilt as an
 * FDT-outgoing asynchronous request on the thread pool that must produce a return value and that
 * defaults to false. The call, changed or not, then goes through the base ExecuteRequest and on to
 * the required server.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
   using System;

   internal sealed class SaveRequest : SimpleFilterBase
   {
      public SaveRequest(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IFdtContainer.SaveRequest.Request")
      {
      }

    protected override CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
    {
      CallRuntimeInformation result = requestCall;

      if (requestCall.DTMStateMachineSignal == FDTSignals.IFdtContainer.SaveRequest.Request)
      {
        #region contract
        // Only the contract failure guards this; a synchronous SaveRequest is not converted into
        // an asynchronous one.
        if (!requestCall.IsAsynchronous())
          DbC.Fail(this, string.Format("Call '{0}' must be Asynchronous", Signal));
        #endregion

        #region filter action
        if (requestCall.ThreadMode != ThreadModes.ThreadPool)
        {
          // Unlike the notification filters, this builds a request with a return value. The
          // default of false and the required-return attribute together define what the caller
          // gets when no answer supplies one.
          Attribute[] attributes = new Attribute[] { new FDTOutgoingAttribute(), 
                                                     new AsynchronousAttribute(AsynchronousCallType.AsynchronousRequest, ThreadModes.ThreadPool), 
                                                     new DefaultReturnValueAttribute(false),
                                                     new ReturnValueRequiredAttribute() 
          };

          Log.Trace(this, string.Format("Filtering '{0}' ...", Signal));
          result = FilterCallRuntimeInfo.CreateWithChangedAttributes(requestCall, attributes);
        }
        #endregion
      }

      return base.ExecuteRequest(requestId, result);
    }
  }
}
