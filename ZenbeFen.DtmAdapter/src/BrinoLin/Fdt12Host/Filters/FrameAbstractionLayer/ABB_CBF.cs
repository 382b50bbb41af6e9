using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.Base;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Filters.FrameAbstractionLayer
{
    /// <summary>
    /// frame abstraction for ABB CBF
    /// </summary>
    internal sealed class ABB_CBF : CompoundFilterBase
    {
        /// <summary>
        /// Constructor with the given parameters.
        /// </summary>
        /// <param name="env">Dtm adapter environment.</param>
        /// <param name="frameVersion">Version of the frame.</param>
        public ABB_CBF(IDtmAdapterEnvironment env, Version frameVersion)
            :base(env, "", frameVersion)
        {
        }
    }
}
