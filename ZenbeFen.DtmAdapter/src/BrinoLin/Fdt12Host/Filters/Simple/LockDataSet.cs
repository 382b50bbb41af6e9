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
    /// Filter for FDTSignals.IFdtContainer.LockDataSet.Request.
    /// 
    /// Filter will change Thread So that
    /// Blocking signal is 
    ///     Callback in ThreadPool
    ///        LockDataSetRequest
    ///            GUI --\     /-> EngThread
    ///            EngThread  -/->GUI
    /// </summary>
    internal sealed class LockDataSet : SimpleFilterBase
    {
        #region Constructor
        /// <summary>
        /// LockDataSet constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public LockDataSet(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IFdtContainer.LockDataSet.Request")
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
            CallRuntimeInformation CallToInvoke = requestCall;

            // The base class may route other signals through this override, so only LockDataSet
            // requests are rewritten.
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IFdtContainer.LockDataSet.Request)
            {
                // The rewrite below uses a SynchronousAttribute, so an asynchronous call here
                // breaks the filter's contract.
                if (!requestCall.IsSynchronous())
                {
                    BrinoLin.Infrastructure.DesignByContract.DbC.Fail(
                        this,
                        string.Format("Call '{0}' must be Synchronous", Signal));
                }

                // A call already marked for the thread pool is left untouched, so running the
                // filter twice changes nothing.
                if (requestCall.ThreadMode != ThreadModes.ThreadPool)
                {
                    // The attributes replace the original ones: the call stays outgoing and
                    // synchronous but runs in the thread pool, and false is the default return
                    // value.
                    var attributes = new System.Attribute[]
                                         {
                                             new FDTOutgoingAttribute(),
                                             new SynchronousAttribute(ThreadModes.ThreadPool),
                                             new DefaultReturnValueAttribute(false)
                                         };
                    Log.Trace(this, string.Format("Filtering '{0}' ...", Signal));
                    // A new call object is built instead of editing requestCall, and only that new
                    // object goes to the base class.
                    CallToInvoke = FilterCallRuntimeInfo.CreateWithChangedAttributes(requestCall, attributes);
                }
            }
            return base.ExecuteRequest(requestId, CallToInvoke);
        }
        #endregion
    }
    #endregion
}
