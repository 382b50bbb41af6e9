using Fdt;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal sealed partial class FrameAuditTrailStub
    {
        /// <summary>
        /// The frame of the GUI AppDomain (002) has no path to the frame's audit trail (the GUI connector carries none), so
        /// notifications end here, as traces do in <see cref="FrameTraceStub"/>.
        /// </summary>
        public void Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
        }
    }
}
