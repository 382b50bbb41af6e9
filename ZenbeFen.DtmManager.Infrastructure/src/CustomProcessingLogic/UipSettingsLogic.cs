/*
 * Holds which account applies, either the logged-on Windows user or a given name and password, and
 * splits that name into an account source and a bare user name. UseCurrentUser and UseCustomUser
 * both set the name and then call ParseAccountSource, which overwrites UserName with the bare part
 * and sets AccountSource and IsDomainAccountUsed. The constructor selects the current user but
 * then clears IsConfigured.
 */
using System;
using System.Security;
using System.Security.Principal;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Infrastructure.CustomProcessingLogic
{
    public class UipSettingsLogic : IUipSettingsLogic
    {
        public string DataStorageLocation { get; set; }

        public string UserName { get; private set; }
        public SecureString UserPassword { get; private set; }

        public string CurrentUserName { get; private set; }
        public string FullUserName { get; private set; }

        public string AccountSource { get; private set; }
        public bool IsDomainAccountUsed { get; private set; }
        /// <summary>
        /// Plain negation, so an empty name, which clears IsDomainAccountUsed, counts as a machine
        /// account.
        /// </summary>
        public bool IsMachineAccountUsed => !IsDomainAccountUsed;

        /// <summary> Specifies whether the configured user name is the same as user name of currently logged on user. </summary>
        public bool IsCurrentUserUsed { get; private set; }

        /// <summary> Specifies whether the settings have been already configured to some valid values. </summary>
        public bool IsConfigured { get; private set; }

        public UipSettingsLogic()
        {
            var currentWindowsUser = WindowsIdentity.GetCurrent();
            // Captured once in full form; unlike UserName it is never split later.
            CurrentUserName = currentWindowsUser.Name;

            UseCurrentUser();

            // as we use current user by default during created of this instance,
            //  the current redundant is set to "IsConfigured = false" ...
            IsConfigured = false;
        }


        public void UseCurrentUser()
        {
            UserName = WindowsIdentity.GetCurrent().Name;
            // The current user keeps no full name or password, whereas a custom user keeps the
            // name as given before it is split.
            FullUserName = null;
            UserPassword = null;

            IsCurrentUserUsed = true;
            ParseAccountSource();
            IsConfigured = true;
        }

        public void UseCustomUser(string userName, SecureString password)
        {
            UserName = userName;
            FullUserName = userName;
            UserPassword = password;
            IsCurrentUserUsed = false;

            ParseAccountSource();
            IsConfigured = true;
        }


        private void ParseAccountSource()
        {
            if(String.IsNullOrWhiteSpace(UserName))
            {
                AccountSource = null;
                IsDomainAccountUsed = false;
                return;
            }
   
            var separatorIndex = UserName.IndexOf(@"\", StringComparison.Ordinal);
            if (separatorIndex > 0 && separatorIndex < (UserName.Length - 1))
            {
                AccountSource = UserName.Substring(0, separatorIndex);
                UserName = UserName.Substring(separatorIndex + 1);

                IsDomainAccountUsed = !IsAccountSourceAsMachineName();
                return;
            }

            separatorIndex = UserName.IndexOf("@", StringComparison.Ordinal);
            if (separatorIndex > 0 && separatorIndex < (UserName.Length - 1))
            {
                AccountSource = UserName.Substring(separatorIndex + 1);
                UserName = UserName.Substring(0, separatorIndex);

                IsDomainAccountUsed = !IsAccountSourceAsMachineName();
                return;
            }

            // With no usable separator the machine name becomes the source, and
            // IsDomainAccountUsed keeps the value it had before.
            AccountSource = System.Environment.MachineName;
        }

        private bool IsAccountSourceAsMachineName()
        {
            // A source equal to this computer's name, ignoring case under the current culture,
            // marks a local rather than a domain account.
            return AccountSource.Equals(System.Environment.MachineName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
