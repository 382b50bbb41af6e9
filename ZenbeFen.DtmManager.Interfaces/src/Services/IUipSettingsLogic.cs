/*
 * Holds UIP account and storage settings. DataStorageLocation is the only writable property, and
 * the account changes only through UseCurrentUser or UseCustomUser, which takes a name and a
 * SecureString password.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System.Security;

    public interface IUipSettingsLogic
    {
        string AccountSource { get; }

        string CurrentUserName { get; }

        string DataStorageLocation { get; set; }

        string FullUserName { get; }

        bool IsConfigured { get; }

        bool IsCurrentUserUsed { get; }

        bool IsDomainAccountUsed { get; }

        bool IsMachineAccountUsed { get; }

        string UserName { get; }

        SecureString UserPassword { get; }

        void UseCurrentUser();

        void UseCustomUser(string userName, SecureString password);
    }
}
