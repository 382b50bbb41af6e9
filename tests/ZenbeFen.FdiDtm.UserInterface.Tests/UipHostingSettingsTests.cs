using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using Fdi.Ui.DefaultUipManager;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.FdiDtm.Common.Extensions;
using Xunit;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// The UIP hosting settings the GUI container builds from the DTM options: the execution account with its
    /// password stored encrypted (012's string encryption with the options key).
    /// </summary>
    public class UipHostingSettingsTests
    {
        private static UipHostingSettings Resolve(Dictionary<string, string> options)
        {
            // The environment is set before UipHostingSettings is resolved from the same
            // container, and the assertions depend on the values set here.
            var ioc = GuiServiceContainer.CreateNew();
            var env = ioc.GetInstance<IGuiEnvironment>();
            env.DtmRootPath = "/opt/FDT/DTMs/ZenbeFen/iDTM";
            env.DtmOptions = options;
            return ioc.GetInstance<UipHostingSettings>();
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            // Copies the text one char at a time, as SecureString is filled; s3cret! becomes seven
            // appended chars before the string is made read-only.
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        private static string Plain(SecureString secure)
        {
            // Copies the secret into unmanaged Unicode memory to read it back as a string; the
            // finally block zeroes and frees that memory even when the conversion throws.
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        [Fact]
        public void ExecutionAccountIsTakenFromTheOptionsWithThePasswordDecrypted()
        {
            var settings = Resolve(new Dictionary<string, string>
            {
                ["UIP_EXECUTION_USERNAME"] = @"PLANT\operator",
                ["UIP_EXECUTION_PASSWORD"] = Secure("s3cret!").Encrypt(DatabaseConstants.Options.CK),
            });

            // PLANT\operator is split at the backslash: the part before it becomes Domain, the
            // part after it UserName.
            Assert.Equal("PLANT", settings.Domain);
            Assert.Equal("operator", settings.UserName);
            Assert.Equal("s3cret!", Plain(settings.Password));
            // The host application for MSIL is expected as Fdi.Ui.UipHost.MSIL.exe joined onto the
            // DtmRootPath set in Resolve.
            Assert.Equal(System.IO.Path.Combine("/opt/FDT/DTMs/ZenbeFen/iDTM", "Fdi.Ui.UipHost.MSIL.exe"),
                settings.UipHostApplications[System.Reflection.ProcessorArchitecture.MSIL]);
        }

        [Fact]
        public void NoCredentialsWhenSwitchedOffOrUnreadable_NoDomainForALocalAccount()
        {
            var password = Secure("s3cret!").Encrypt(DatabaseConstants.Options.CK);

            // Only the presence of this key switches credentials off; its value here is an empty
            // string, while a valid account and password are given too.
            var switchedOff = Resolve(new Dictionary<string, string>
            {
                ["NO_UIP_EXECUTION_CREDENTIALS"] = "",
                ["UIP_EXECUTION_USERNAME"] = @"PLANT\operator",
                ["UIP_EXECUTION_PASSWORD"] = password,
            });
            // Both user name and password are dropped, although valid ones are present in the
            // options.
            Assert.Null(switchedOff.UserName);
            Assert.Null(switchedOff.Password);

            // A password that was not stored encrypted is not used.
            var unreadable = Resolve(new Dictionary<string, string>
            {
                ["UIP_EXECUTION_USERNAME"] = @"PLANT\operator",
                ["UIP_EXECUTION_PASSWORD"] = "stored in plain text",
            });
            // A password that does not decrypt drops the user name as well, not only the password.
            Assert.Null(unreadable.UserName);
            Assert.Null(unreadable.Password);

            var localAccount = Resolve(new Dictionary<string, string>
            {
                ["UIP_EXECUTION_USERNAME"] = "operator",
                ["UIP_EXECUTION_PASSWORD"] = password,
            });
            // With no backslash and no @ there is no domain part, so Domain stays null and
            // UserName is kept whole.
            Assert.Null(localAccount.Domain);
            Assert.Equal("operator", localAccount.UserName);
        }

        [Fact]
        public void ExecutionAccountInUserAtDomainForm_GivesThatUserAndDomain()
        {
            var settings = Resolve(new Dictionary<string, string>
            {
                ["UIP_EXECUTION_USERNAME"] = "operator@PLANT",
                ["UIP_EXECUTION_PASSWORD"] = Secure("s3cret!").Encrypt(DatabaseConstants.Options.CK),
            });

            // operator@PLANT is split at the @, user before and domain after, giving the same pair
            // as the backslash form in the first test.
            Assert.Equal("PLANT", settings.Domain);
            Assert.Equal("operator", settings.UserName);
        }
    }
}
