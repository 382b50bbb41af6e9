/*
 * Host-side DTM instance that passes its DTM reference unchanged to DtmAccessService.DtmInstance
 * and adds nothing of its own; it is marked serializable.
 */
#region Using_Directives
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
using DtmAccessService = ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService;
#endregion Using_Directives

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler
{
    [Serializable]
    internal class HostDtmInstance : DtmAccessService.DtmInstance
    {
        #region Construction
        internal HostDtmInstance(DtmReference dtmReference)
            : base(dtmReference)
        {
        }
        #endregion Construction
    }
}
