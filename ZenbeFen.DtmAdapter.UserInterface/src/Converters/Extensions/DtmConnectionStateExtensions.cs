/*
 * Maps a nullable connection state to an icon in the DtmConnectionState image folder. Null and
 * unnamed values give null. Passive and Disconnected share one icon, although the text converter
 * shows Passive as "Standby", so only the text tells them apart.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions
{
    using System;

    using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;

    internal static class DtmConnectionStateExtensions
    {
        public static Uri ToUri(this DtmConnectionState? state)
        {
            if (!state.HasValue)
            {
                return null;
            }

            string resourceName;

            switch (state)
            {
                case DtmConnectionState.Connecting:
                    resourceName = "Connecting.gif";
                    break;
                case DtmConnectionState.Connected:
                    resourceName = "Connected.gif";
                    break;
                case DtmConnectionState.Disconnecting:
                    resourceName = "Disconnecting.gif";
                    break;
                case DtmConnectionState.Disconnected:
                // Falls through to share the Disconnected image.
                case DtmConnectionState.Passive:
                    resourceName = "Disconnected.gif";
                    break;
                case DtmConnectionState.Disturbed:
                    resourceName = "DisconnectedDisturbed.gif";
                    break;

                default:
                    return null;
            }

            // Example: Disturbed becomes "DtmConnectionState/DisconnectedDisturbed.gif" before it
            // is resolved.
            resourceName = "DtmConnectionState/" + resourceName;
            return GuiResourceExtensions.ToResourceUri(resourceName);
        }
    }
}
