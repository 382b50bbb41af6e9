using Fdt;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    /// <summary>
    /// Is the interface through which a EDD can transfer a structured description (in terms of XML)
    /// of an activity executed within a transaction to the Frame Application.
    /// This XML fragment is entered in the system history for an entity.
    /// </summary>
    internal sealed partial class FrameAuditTrailStub : IAuditTrail
    {
    }
}
