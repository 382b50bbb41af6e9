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
    /// Filter for FDTSignals.IDtmEvents.OnPreparedToReleaseCommunication.
    /// </summary>
    internal sealed class OnPreparedToReleaseCommunication_inThreadPool : SimpleFilterBase
    {
        #region Constructor
        /// <summary>
        /// OnPreparedToReleaseCommunication_inThreadPool constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public OnPreparedToReleaseCommunication_inThreadPool(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmEvents.OnPreparedToReleaseCommunication.Request")
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// ExecuteRequest.
        /// </summary>
        protected override CallRuntimeInformation ExecuteRequest(ManualDtmOperation<object> requestId, CallRuntimeInformation requestCall)
        {
            // Defaults to passing the call through unchanged; it is only replaced when the thread
            // mode has to change.
            var CallToInvoke = requestCall;

            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmEvents.OnPreparedToReleaseCommunication.Request)
            {
                // The rewrite below makes the call an asynchronous notification, which only fits
                // if the incoming call is asynchronous too.
                if (!requestCall.IsAsynchronous())
                {
                    BrinoLin.Infrastructure.DesignByContract.DbC.Fail(
                        this,
                        string.Format("Call '{0}' must be Asynchronous", Signal));
                }

                // A call that already runs in the thread pool keeps its original attributes.
                if (requestCall.ThreadMode != ThreadModes.ThreadPool)
                {
                    // Only the thread changes; the call stays an outgoing asynchronous
                    // notification.
                    var attributes = new System.Attribute[]
                                         {
                                             new FDTOutgoingAttribute(),
                                             new AsynchronousAttribute(AsynchronousCallType.AsynchronousNotification, ThreadModes.ThreadPool)
                                         };
                    Log.Notice(this, string.Format("Filtering '{0}' to perform call in ThreadPool instead of GUI thread", Signal));
                    // A new call object is built, and only that new object goes to the base class.
                    CallToInvoke = FilterCallRuntimeInfo.CreateWithChangedAttributes(requestCall, attributes);
                }
            }
            return base.ExecuteRequest(requestId, CallToInvoke);
        }
        #endregion
    }
    #endregion
}
