/*
 * Keys for toolbar actions: six show/close pairs for the about, protection, UipSettings, session
 * export, session import and main settings views. Each value equals its field name, and none
 * repeats a key from the other message-name classes.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class ToolbarMessageNames
    {
        public const String ShowAboutView = "ShowAboutView";
        public const String CloseAboutView = "CloseAboutView";

        /// <summary>
        /// Its close key, CloseProtectionView, sits after the UipSettings pair.
        /// </summary>
        public const String ShowProtectionView = "ShowProtectionView";
        public const String ShowUipSettingsView = "ShowUipSettingsView";
        public const String CloseUipSettingsView = "CloseUipSettingsView";
        public const String CloseProtectionView = "CloseProtectionView";

        public const String ShowExportSessionView = "ShowExportSessionView";
        public const String CloseExportSessionView = "CloseExportSessionView";
        public const String ShowImportSessionView = "ShowImportSessionView";
        public const String CloseImportSessionView = "CloseImportSessionView";

        public const String ShowMainSettingsView = "ShowMainSettingsView";
        public const String CloseMainSettingsView = "CloseMainSettingsView";
    }
}
