/*
 * Frame abstraction whose filters apply only to frame versions with major number 0.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
	internal sealed class Composer : CompoundFilterBase
	{
        public Composer(IDtmAdapterEnvironment env, Version frameVersion)
            : base(env, "", frameVersion)
        {
            if (frameVersion.Major == 0)
			{
				// Calls pass these filters in the order they are added; for any other major
				// version nothing is added and calls go straight to the exit point.
				this.Add(new DisableReconnect_OnAbort(this.Env, this.InvariantFrameName, this.FrameVersion));
				this.Add(new DelayBeforeConnectAfterAbort(this.Env, this.InvariantFrameName, this.FrameVersion, 60,
					DelayBeforeConnectAfterAbort.Protocols.Profubus));
			}
        }
	}
}
