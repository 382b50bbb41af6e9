using System.Diagnostics.CodeAnalysis;

namespace ZenbeFen.FdiDtm.UserInterface.Resources
{
    [SuppressMessage("ReSharper","InconsistentNaming")]
    internal static class GuiUriPath
    {
        public const string Resources = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/";

        public const string ZenbeFenLogoClaim = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/zenbefen-logo-claim.svg";

        public const string DtmWhiteLogo = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/idtm-logo-white.svg";

        public const string DtmWhiteLogoIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/idtm-logo-white-icon.svg";

        public const string DtmColorLogoIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/idtm-logo-color-icon.svg";

        public const string ModalProtectorIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/modal-protector-icon.svg";

        public const string NotMaintainedIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/not-maintained-icon.svg";

        public const string WriteProtectorIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/write-protector-icon.svg";
    #if !OLD_DM
        public const string SlowCommunicationProtectorIcon = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/slow-communication-protector-icon.svg";
    #endif

        [SuppressMessage("ReSharper","InconsistentNaming")]
        internal static class OnlineProtector
        {
    #if !OLD_DM
            public const string Connecting = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/online-protector-connecting.svg";
            public const string ConnectionLost = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/online-protector-connection-lost.svg";
            public const string CannotCommunicate = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/online-protector-cannot-communicate.svg";
            public const string Offline = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/online-protector-offline.svg";
            public const string WrongDevice = "pack://application:,,,/ZenbeFen.FdiDtm.UserInterface;component/Resources/online-protector-wrong-device.svg";
    #endif
        }
    }
}
