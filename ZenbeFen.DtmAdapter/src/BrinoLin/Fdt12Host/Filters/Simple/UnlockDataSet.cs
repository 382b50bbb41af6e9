/*
 * Reroutes the container's UnlockDataSet call on the asynchronous request path. A matching call
 * must be synchronous, or the contract fails. If it is not already on the thread pool, it is
 * rebuilt as an FDT-outgoing synchronous call on the thread pool whose default return value is
 * true. The call, changed or not, then passes through the base ExecuteRequest to the required
 * server.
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

  internal sealed class UnlockDataSet : SimpleFilterBase
  {
    public UnlockDataSet(IDtmAdapterEnvironment env, string invariantFrameName, Version frameVersion)
        : base(env, invariantFrameName, frameVersion, "FDTSignals.IFdtContainer.UnlockDataSet.Request")
    {
    }

    protected override CallRuntimeInformation ExecuteRequest(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
    {
      CallRuntimeInformation result = requestCall;

      if (requestCall.DTMStateMachineSignal == FDTSignals.IFdtContainer.UnlockDataSet.Request)
      {
        #region contract
        // Unlike the other thread-pool filters here, this one requires a synchronous call,
        // although it arrives through the asynchronous request entry.
        if (!requestCall.IsSynchronous())
          DbC.Fail(this, string.Format("Call '{0}' must be Synchronous", Signal));
        #endregion

        #region filter action
        if (requestCall.ThreadMode != ThreadModes.ThreadPool)
        {
          // Only the thread mode and default result change; the call stays synchronous, and true
          // is what it yields when no other value is supplied.
          Attribute[] attributes = new Attribute[] { new FDTOutgoingAttribute(), 
                                                     new SynchronousAttribute(ThreadModes.ThreadPool),
                                                     new DefaultReturnValueAttribute(true)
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
