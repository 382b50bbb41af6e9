/*
 * Keys for a reset request, its failure, and the enter-password view.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class LoginMessageNames
    {
        public const String ResetRequested = "ResetRequested";
        public const String ShowEnterPasswordView = "ShowEnterPasswordView";
        public const String ResetFailed = "ResetFailed";
    }
}
