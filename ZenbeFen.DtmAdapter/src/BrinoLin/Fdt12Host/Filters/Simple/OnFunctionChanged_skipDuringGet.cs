namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;
    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using System;
    using System.Threading;

    #region Definition
	/// <summary>
	/// Filter for FDTSignals.IDtmEvents.OnFunctionChanged.
	/// </summary>
    internal sealed class OnFunctionChanged_skipDuringGet : SimpleFilterBase
    {
        /// <summary>
        /// Changed with Interlocked, because GetFunctions and GetParameters can overlap on
        /// different threads.
        /// </summary>
        private int _activeBlockingCalls;
        /// <summary>
        /// Used only for logging; it is changed without Interlocked, so the count may be off under
        /// concurrency.
        /// </summary>
        private int _skippedCalls;

        #region Constructor
        /// <summary>
        /// OnFunctionChanged_skipDuringGet constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public OnFunctionChanged_skipDuringGet(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmEvents.OnFunctionChanged.Request")
        {
            _activeBlockingCalls = 0;
            _skippedCalls = 0;
        }
        #endregion

        #region Overrides
        protected override object ExecuteInternal(CallRuntimeInformation syncCall)
        {
            object result;
            // Only while a GetFunctions or GetParameters call is running are outgoing
            // OnFunctionChanged notifications skipped.
            if ((syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtm.GetFunctions.Request)
            || (syncCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmParameter.Incoming.GetParameters.Request))
            {
                Log.Warn(this, "Will skip outgoing OnFunctionChanged() during this call: " + syncCall);
                System.Threading.Interlocked.Increment(ref _activeBlockingCalls);
                // If this throws, the counter is still decremented in the finally block, so the
                // skip window ends.
                try
                {
                    result = base.ExecuteInternal(syncCall);
                }
                finally
                {
                    // Only the last of several overlapping calls resets the count, so nested calls
                    // share one skip window.
                    if (System.Threading.Interlocked.Decrement(ref _activeBlockingCalls) == 0)
                    {
                        Log.Warn(this, "Will again perform new outgoing OnFunctionChanged() skipped: " + _skippedCalls);
                        _skippedCalls = 0;
                    }
                }
            }
            else
            {
                result = base.ExecuteInternal(syncCall);
            }
            return result;
        }

        /// <summary>
        /// ExecuteRequest.
        /// </summary>
        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            var CallToInvoke = requestCall;

            // The counter is read without a lock; a notification raced against the end of a get
            // may go through.
            if ((requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmEvents.OnFunctionChanged.Request)
                && (_activeBlockingCalls > 0))
            {
                // A skipped call gets an empty response, which only fits an asynchronous
                // notification.
                DbC.Assert(this, requestCall.IsAsynchronous(), new LazyString(new object[] { "Call must be Asynchronous: ", Signal }));

                Log.Warn(this, "This Frame does block on nested On...() -- skip it: " + (string)requestCall.DTMStateMachineSignal);
                _skippedCalls++;

                BrinoLinException success = BrinoLinException.Success;
                // The caller is answered here with an empty success, so it does not wait for a
                // call that never runs.
                ProvidedClient.ExecuteResponse(requestId, success, requestCall.CreateResponse(Array.Empty<object>()));

                // A null call tells the base class there is nothing to pass on.
                CallToInvoke = null;
            }
            return base.ExecuteRequest(requestId, CallToInvoke);
        }
        #endregion
    }
    #endregion
}
