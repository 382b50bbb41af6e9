/*
 * Execution modes: two incoming variants (0 and 1) and Outgoing (2).
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types
{
    internal enum ExecutionModes
    {
        IncomingUsedParkedThreadManager = 0x0,
        IncomingUsedDoEvents = 0x1,
        Outgoing = 0x2
    }
}
