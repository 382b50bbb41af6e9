/*
 * Host-side DTM reference that keeps its system tag through DtmReference and is marked
 * serializable; it only changes ToString.
 */
#region Using_Directives
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
#endregion Using_Directives

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
    [Serializable]
    internal class HostDtmReference : DtmReference
    {
        #region Construction
        internal HostDtmReference(string systemTag)
            : base(systemTag)
        {            
        }
        #endregion Construction

        /// <summary>
        /// Wraps the base text, so a base string "X" gives "HostDtmReference(X)".
        /// </summary>
        public override string ToString()
        {
            return "HostDtmReference(" + base.ToString() + ")";
        }
    }
}
