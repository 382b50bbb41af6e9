/*
 * Frame abstraction that adds no filters, so its wiring passes every sync and async call straight
 * through to its exit point.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Simple;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
	internal sealed class DTMInspector : CompoundFilterBase
	{
        public DTMInspector(IDtmAdapterEnvironment env, Version frameVersion)
            : base(env, "", frameVersion)
        {
        }
	}
}
