/*
 * Rewrites the close-ActiveX-control request so that it runs as an asynchronous notification on
 * the thread pool. ExecuteRequest first checks the call's state-machine signal. For the close
 * request, it requires the call to be asynchronous. If the call's thread mode is not ThreadPool,
 * it builds a copy of the call with replaced attributes. The original or rewritten call then goes
 * to the base filter's ExecuteRequest, and calls with any other signal pass through unchanged.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    #region Definition
	/// <summary>
    /// Filter for FDTSignals.IFdtActiveX.CloseActiveXControlRequest.Request.
    /// 
    /// Filter will change Thread So that
    /// Blocking signal is 
    ///     Callback in ThreadPool
    ///        CloseActiveXControlRequest
    ///            GUI --\     /-> EngThread
    ///            EngThread  -/->GUI
    /// </summary>
    internal sealed class CloseActiveXControlRequest : SimpleFilterBase
    {
        #region Constructor
        /// <summary>
        /// CloseActiveXControlRequest constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public CloseActiveXControlRequest(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "DTSignals.IFdtActiveX.CloseActiveXControlRequest.Request")
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// ExecuteRequest.
        /// </summary>
        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            // Starts as the incoming call and is replaced only when the thread mode has to be
            // changed.
            var CallToInvoke = requestCall;

            // Only the close request is inspected, so every other signal reaches the base filter
            // untouched.
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtActiveX.CloseActiveXControlRequest.Request)
            {
                if (!requestCall.IsAsynchronous())
                {
                    // A synchronous close request breaks this filter's precondition and is
                    // reported through DbC.Fail with the signal name.
                    BrinoLin.Infrastructure.DesignByContract.DbC.Fail(
                        this,
                        string.Format("Call '{0}' must be Asynchronous", Signal));
                }

                // A call already on the thread pool needs no rewrite and keeps its own attributes.
                if (requestCall.ThreadMode != ThreadModes.ThreadPool)
                {
                    // The new attribute set marks the call as outgoing, makes it an asynchronous
                    // notification on ThreadPool, and gives false as the default return value.
                    var attributes = new System.Attribute[]
                                         {
                                             new FDTOutgoingAttribute(),
                                             new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification, ThreadModes.ThreadPool),
                                             new DefaultReturnValueAttribute(false)
                                         };
                    Log.Trace(this, string.Format("Filtering '{0}' ...", Signal));
                    // Builds the call from the original with these attributes in place of its own,
                    // so the base filter then dispatches it on the thread pool.
                    CallToInvoke = FilterCallRuntimeInfo.CreateWithChangedAttributes(requestCall, attributes);
                }
            }
            return base.ExecuteRequest(requestId, CallToInvoke);
        }
        #endregion
    }
    #endregion
}
