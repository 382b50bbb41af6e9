/*
 * Builds a display name for a synchronous call from its execution mode and its formatted call
 * information.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class CallContainerExtensions
    {
        public static string ToOperationName(this ISyncCallContainer call)
        {
            // Any mode other than Outgoing is labeled Incoming, so an outgoing call yields
            // "[ADAPTER] Outgoing - " followed by the call information.
            string incoming = call.ExecutionMode == ExecutionModes.Outgoing ? "Outgoing" : "Incoming";
            return $"[ADAPTER] {incoming} - {call.FormattedCallInformation}";
        }
    }
}
