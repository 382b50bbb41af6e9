using Fdt;
using Fdt.Communication;

namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement
{
    /// <summary>
    /// Represents a concrete subscription for DTMs.
    /// </summary> 
    public sealed partial class DtmSubscription : ISubscription
    {
    }
}
