/*
 * Frame abstraction that adds a version-specific set of filters; versions are matched on major,
 * minor and build, so the revision is ignored.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
    /// <summary>
    /// filter collection FieldMate behavior
    /// </summary>
    internal sealed class FieldMate : CompoundFilterBase
    {
        public FieldMate(IDtmAdapterEnvironment env, Version frameVersion)
            : base(env, "", frameVersion)
        {
            if (frameVersion.Major == 1 && frameVersion.Minor == 0 && frameVersion.Build == 3)
            {
                this.Add(new PrepareToDelete(this.Env, this.InvariantFrameName, this.FrameVersion));
                this.Add(new OnFunctionChanged_skipDuringGet(this.Env, this.InvariantFrameName, this.FrameVersion));

                this.Add(new DisableReconnect(this.Env, this.InvariantFrameName, this.FrameVersion));
                this.Add(new OnUpDownloadFinished_upperCaseInvokeId(this.Env, this.InvariantFrameName, this.FrameVersion));
            }

			// For 2.1.9 only two of them are added, and here
			// OnUpDownloadFinished_upperCaseInvokeId runs before DisableReconnect; any other
			// version gets no filter and passes straight through.
			if (frameVersion.Major == 2 && frameVersion.Minor == 1 && frameVersion.Build == 9)
			{
				// "FIX of Inter.UpDownloadStarted / Inter.UpDownloadFinished signals (different InvokeID)"
		        this.Add(new OnUpDownloadFinished_upperCaseInvokeId(this.Env, this.InvariantFrameName, this.FrameVersion));
                this.Add(new DisableReconnect(this.Env, this.InvariantFrameName, this.FrameVersion));
			}
        }
    }
}
