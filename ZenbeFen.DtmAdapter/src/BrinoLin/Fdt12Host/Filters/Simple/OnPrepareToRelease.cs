/*
 * Reroutes the PrepareToRelease request on the asynchronous request path. A matching call that is
 * not asynchronous fails the contract. A matching call whose thread mode is not the thread pool is
 * rebuilt with an FDT-outgoing attribute and an attribute for an asynchronous notification on the
 * thread pool. Every call then goes through the base ExecuteRequest, which returns it as given, so
 * SimpleFilterBase forwards it to the required server. Calls with other signals pass untouched.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
   using System;

   internal sealed class OnPrepareToRelease : SimpleFilterBase
   {
      public OnPrepareToRelease(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
          : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmActiveXControl.PrepareToRelease.Request")
      {
      }

    protected override CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
    {
      CallRuntimeInformation result = requestCall;

      if (requestCall.DTMStateMachineSignal == FDTSignals.IDtmActiveXControl.PrepareToRelease.Request)
      {
        #region contract
        // The Signal field appears in the message only as text; the actual match is the signal
        // comparison above.
        if (!requestCall.IsAsynchronous())
          DbC.Fail(this, string.Format("Call '{0}' must be Asynchronous", Signal));
        #endregion

        #region filter action
        // A call already set to the thread pool is forwarded as it is and keeps its own
        // attributes; only other thread modes get the rebuilt attribute set.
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
