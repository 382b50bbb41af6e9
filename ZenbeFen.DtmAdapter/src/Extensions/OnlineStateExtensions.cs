/*
 * Collapses FDT online states into the adapter's smaller set of connection states, with several
 * FDT states sharing one adapter state.
 */
using IDtmConnectionState = ZenbeFen.DtmAdapter.Managers.CommunicationManagement.DtmConnectionState;
using ICommonOnlineState = Fdt.Dtm.OnlineState;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class OnlineStateExtensions
    {
        /// <summary>
        /// Convert <see cref="ICommonOnlineState"/> States (FDT)
        /// into <see cref="IDtmConnectionState"/> States (ADAPTER)
        /// </summary>
        public static IDtmConnectionState ToDtmConnectionState(this ICommonOnlineState onlineState)
        {
            IDtmConnectionState state;

            switch (onlineState)
            {
                // Being fully offline and still waiting to go offline both count as Standby.
                case ICommonOnlineState.Offline:
                case ICommonOnlineState.WaitingForOffline:
                    state = IDtmConnectionState.Standby;
                    break;

                // A pending online request and an active connection attempt both map to
                // Connecting, so the caller cannot tell them apart.
                case ICommonOnlineState.WaitingForOnline:
                case ICommonOnlineState.Connecting:
                    state = IDtmConnectionState.Connecting;
                    break;

                case ICommonOnlineState.Online:
                    state = IDtmConnectionState.Connected;
                    break;

                case ICommonOnlineState.Disconnecting:
                    state = IDtmConnectionState.Disconnecting;
                    break;

                case ICommonOnlineState.Disturbed:
                    state = IDtmConnectionState.Disturbed;
                    break;

                // Any value not listed above, such as an integer cast to the enum that matches no
                // member, falls back to Standby instead of throwing.
                default:
                    state = IDtmConnectionState.Standby;
                    break;
            }

            return state;
        }
    }
}
