using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
    /// <summary>
    /// frame abstraction for Honeywell FDM
    /// </summary>
    internal sealed class Honeywell_FDM : CompoundFilterBase
    {
        /// <summary>
        /// Constructor with the given parameters.
        /// </summary>
        /// <param name="env">Dtm adapter environment.</param>
        /// <param name="frameVersion">Version of the frame.</param>
        public Honeywell_FDM(IDtmAdapterEnvironment env, Version frameVersion)
            :base(env, "", frameVersion)
        {
        }
    }
}
