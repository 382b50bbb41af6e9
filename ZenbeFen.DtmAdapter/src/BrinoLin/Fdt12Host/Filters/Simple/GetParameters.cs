namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple
{
    using DTMStateMachine = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Components.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract.Infrastructure;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

    using global::Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

    #region Definition
	/// <summary>
    /// Filter for FDTSignals.IDtmParameter.Incoming.GetParameters.
    /// </summary>
    internal sealed class GetParameters : SimpleFilterBase
    {
        #region Constructor
        /// <summary>
        /// GetParameters constructor.
        /// </summary>
        /// <param name="env">Environment.</param>
        /// <param name="invariantFrameName">Invariant frame name.</param>
        /// <param name="frameVersion">Frame version.</param>
        public GetParameters(IDtmAdapterEnvironment env, string invariantFrameName, System.Version frameVersion)
            : base(env, invariantFrameName, frameVersion, "FDTSignals.IDtmParameter.Incoming.GetParameters.Request")
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Unlike the thread-changing filters, this one edits the call's parameter array in place
        /// before passing it on.
        /// </summary>
        protected override object ExecuteInternal(CallRuntimeInformation requestCall)
        {
            var expectedNamespace = "FDT";

            // Check requests
            if (requestCall.DTMStateMachineSignal == DTMStateMachine.Signals.FDTSignals.IDtmParameter.Incoming.GetParameters.Request)
            {
                // These checks make sure the cast on the next line cannot fail.
                DbC.Require(this, requestCall.DestinationMethodParameters.Length == 1, "Signal Incoming.GetParameters must have only one parameter!");
                DbC.Require(this, requestCall.DestinationMethodParameters[0] is string, "First parameter of signal Incoming.GetParameters must be type of string!");

                var originalNamespace = (string)requestCall.DestinationMethodParameters[0];
                // An empty namespace is passed through unchanged and keeps its own meaning.
                if (!originalNamespace.Equals(string.Empty))
                {
                    // Any other value that is not empty is replaced, for example "XYZ" becomes
                    // "FDT"; "FDT" itself is left as it is.
                    if (!originalNamespace.Equals(expectedNamespace))
                    {
                        Log.Info(this, "Change parameter of signal Incoming.GetParameters from " + originalNamespace + "to " + expectedNamespace + ".");
                        // Writes into the existing array, so any later code reading these
                        // parameters sees "FDT".
                        requestCall.DestinationMethodParameters[0] = expectedNamespace;
                    }
                }
            }

            return base.ExecuteInternal(requestCall);
        }
        #endregion
    }
    #endregion
}
