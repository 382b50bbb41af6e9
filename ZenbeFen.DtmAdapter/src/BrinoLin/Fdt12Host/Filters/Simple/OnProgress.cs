/*
 * Moves OnProgress event requests onto the thread pool as asynchronous notifications before they
 * travel down the request chain. A matching call must already be asynchronous or the contract
 * fails. If its thread mode differs from the thread pool, a copy with an FDT-outgoing and a
 * thread-pool notification attribute replaces it. The result, whether original or rebuilt, goes
 * through the base method and on to the required server.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using System;

  using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

  internal sealed class OnProgress : SimpleFilterBase
  {
    public OnProgress(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
        : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmEvents.OnProgress.Request")
    {
    }

    protected override CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
    {
      CallRuntimeInformation result = requestCall;

      if (requestCall.DTMStateMachineSignal == FDTSignals.IDtmEvents.OnProgress.Request)
      {
        #region contract
        // A synchronous OnProgress request is treated as a broken contract, not converted.
        if (!requestCall.IsAsynchronous())
          DbC.Fail(this, string.Format("Call '{0}' must be Asynchronous", Signal));
        #endregion

        #region filter action

        // The check keeps a call that is already pooled unchanged, so its attributes are not
        // replaced.
        if (requestCall.ThreadMode != ThreadModes.ThreadPool)
        {
          Attribute[] attributes = new Attribute[] { new FDTOutgoingAttribute(), new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification, ThreadModes.ThreadPool) };
          Log.Trace(this, string.Format("Filtering '{0}' ...", Signal));
          result = FilterCallRuntimeInfo.CreateWithChangedAttributes(requestCall, attributes);
        }

        #endregion
      }

      return base.ExecuteRequest(requestId, result);
    }
  }
}
