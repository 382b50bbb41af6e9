/*
 * Frame abstraction that adds the CloseActiveXControlRequest filter for any frame version 3.0,
 * whatever its build and revision; other versions get none and pass straight through.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
	internal sealed class PACTware : CompoundFilterBase
	{
		public PACTware(IDtmAdapterEnvironment env, Version version) 
			: base(env, "", version)
		{
			if (version.Major == 3 && version.Minor == 0)
			{
				this.Add(new CloseActiveXControlRequest(this.Env, this.InvariantFrameName, version));
			}
		}
	}
}
