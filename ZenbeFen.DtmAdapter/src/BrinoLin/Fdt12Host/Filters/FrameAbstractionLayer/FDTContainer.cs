/*
 * Frame abstraction that adds the OnApplicationClosed filter for one exact frame version only.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
	internal sealed class FDTContainer : CompoundFilterBase
	{
        public FDTContainer(IDtmAdapterEnvironment env, Version frameVersion)
			: base(env, "", frameVersion)
        {
			if(frameVersion.Major == 4 
				&& frameVersion.Minor == 0
				&& frameVersion.Build == 12 
				&& frameVersion.Revision == 15 )
			{
				this.Add(new OnApplicationClosed(this.Env, this.InvariantFrameName, frameVersion));
			}
        }
	}
}
