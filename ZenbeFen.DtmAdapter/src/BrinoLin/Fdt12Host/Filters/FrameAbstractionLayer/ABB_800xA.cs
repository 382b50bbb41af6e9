using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
    /// <summary>
    /// frame abstraction for ABB 800XA
    /// </summary>
    internal sealed class ABB_800xA : CompoundFilterBase
    {
        /// <summary>
        /// Constructor with the given parameters.
        /// </summary>
        /// <param name="env">Dtm adapter environment.</param>
        /// <param name="frameVersion">Version of the frame.</param>
        public ABB_800xA(IDtmAdapterEnvironment env, Version frameVersion)
            :base(env, "", frameVersion)
        {
            // Filters run in the order they are added; a request reaches PrivateDialogEnabled
            // first and OpenActiveXControlRequest last before the delay filter.
            this.Add(new PrivateDialogEnabled(this.Env, this.InvariantFrameName, this.FrameVersion));
            this.Add(new LockDataSet(this.Env, this.InvariantFrameName, this.FrameVersion));
            this.Add(new OpenActiveXControlRequest(this.Env, this.InvariantFrameName, this.FrameVersion));

			// The 60 is passed as the delay argument for the Profubus protocol; its unit is set by
			// DelayBeforeConnectAfterAbort.
			this.Add(new DelayBeforeConnectAfterAbort(this.Env, this.InvariantFrameName, this.FrameVersion, 60,
				DelayBeforeConnectAfterAbort.Protocols.Profubus));
        }
    }
}
