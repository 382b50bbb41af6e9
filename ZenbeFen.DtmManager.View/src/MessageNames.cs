/*
 * Key announcing that the display content mode changed.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class MessageNames
    {
        public const String DisplayContentModeChanged = "DisplayContentModeChanged";
    }
}
