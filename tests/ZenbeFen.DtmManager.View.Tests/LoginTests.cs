/*
 * Drives the login, reset and protection view models against a real Catalog and checks both their
 * bound properties and the messages they publish on the event aggregator. Protected creates a
 * password-protected catalog, Record subscribes to message names before a command runs and
 * collects what arrives, and PasswordEntry wires a login view model to the catalog's services.
 * Commands that finish asynchronously are awaited with Eventually before their outcome is read,
 * and stored changes are checked after a Restart.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels.Login;
using ZenbeFen.DtmManager.View.ViewModels.Options;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The login of a protected catalog (password entry, three tries, reset of a forgotten password) and the
    /// protection password of the options menu, through the screens' view models over the services.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// Restarting after SetPassword makes the services the test gets afterwards start from a
        /// protected catalog.
        /// </summary>
        private static Catalog Protected(string password)
        {
            var catalog = new Catalog();
            catalog.Get<IAuthorizationService>().SetPassword(Secure.Text(password));
            catalog.Restart();
            return catalog;
        }

        /// <summary>
        /// Subscriptions are made before the command under test runs, so no publication is missed.
        /// Each handler records only the message name, in order of arrival, and the lock keeps
        /// handlers that run at the same time from corrupting the list.
        /// </summary>
        private static List<string> Record(Catalog catalog, params string[] messages)
        {
            var published = new List<string>();
            foreach (var message in messages)
                catalog.Get<IEventAggregator>().Subscribe(message, _ => { lock (published) published.Add(message); }, true);
            return published;
        }

        private static EnterPasswordViewModel PasswordEntry(Catalog catalog) =>
            new EnterPasswordViewModel(catalog.Get<IAuthorizationService>(), catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());

        [Fact]
        public void TheRightPasswordUnlocks()
        {
            using (var catalog = Protected("s3cret"))
            {
                var published = Record(catalog, "UserAuthenticated");
                var login = PasswordEntry(catalog);
                // Seeding a stale text makes the later wait prove that the unlock cleared it.
                login.ValidationText = "old";

                login.Password = Secure.Text("s3cret");
                login.UnlockCommand.Execute(null);

                // The unlock completes asynchronously, so the test polls until the text is empty
                // before reading what was published.
                Eventually.True(() => login.ValidationText == string.Empty);
                Assert.Equal(new[] { "UserAuthenticated" }, published);
            }
        }

        [Fact]
        public void ThreeWrongPasswordsLockTheUnlock()
        {
            using (var catalog = Protected("s3cret"))
            {
                var published = Record(catalog, "UserAuthenticated");
                var login = PasswordEntry(catalog);

                login.Password = Secure.Text("wrong");
                login.UnlockCommand.Execute(null);
                // Wrong tries count down from three: the first leaves 2 attempts, clears the
                // entered password and keeps the command enabled.
                Eventually.True(() => login.ValidationText == "Wrong password (2 attempts left)");
                Assert.Equal(0, login.Password.Length);
                Assert.True(login.UnlockCommand.IsEnabled);

                login.Password = Secure.Text("wrong");
                login.UnlockCommand.Execute(null);
                Eventually.True(() => login.ValidationText == "Wrong password (1 attempt left)");

                login.Password = Secure.Text("s3cret-not");
                login.UnlockCommand.Execute(null);
                // The third wrong try disables the command and drops the attempt count from the
                // message, and none of the three publishes UserAuthenticated.
                Eventually.True(() => !login.UnlockCommand.IsEnabled);
                Assert.Equal("Wrong password", login.ValidationText);
                Assert.Empty(published);
            }
        }

        [Fact]
        public void AConfirmedResetUnlocksAnEmptyCatalog()
        {
            using (var catalog = Protected("forgotten"))
            {
                catalog.Get<IAuthorizationService>();
                var published = Record(catalog, "ResetWithSuccess", "ResetFailed", "UserAuthenticated");
                var reset = new ConfirmResetViewModel(catalog.Get<IResetService>(), catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());

                // A confirmed reset must both report success and authenticate the user, with no
                // failure message among those recorded.
                reset.ConfirmCommand.Execute(null);

                Eventually.True(() => published.Contains("ResetWithSuccess"));
                Assert.Contains("UserAuthenticated", published);
                Assert.DoesNotContain("ResetFailed", published);
                // After the reset the command is enabled again and the waiting state is off, and a
                // restart shows the catalog no longer uses a password.
                Assert.True(reset.ConfirmCommand.IsEnabled);
                Assert.False(reset.IsWaiting);
                catalog.Restart();
                Assert.False(catalog.Get<IAuthorizationService>().IsPasswordUsed());
            }
        }

        /// <summary>
        /// ResetAsync hands back an already faulted task carrying a PackageLockedException with no
        /// inner cause.
        /// </summary>
        private sealed class LockedReset : IResetService
        {
            public Task ResetAsync() => Task.FromException(new PackageLockedException());
        }

        [Fact]
        public void AResetStoppedByALockWithoutCauseIsNoSuccess()
        {
            using (var catalog = new Catalog())
            {
                var published = Record(catalog, "ResetWithSuccess");
                var reset = new ConfirmResetViewModel(new LockedReset(), catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());

                // The assertions follow Execute directly without Eventually, so the view model
                // must have re-enabled the command, and published no success, by the time Execute
                // returns.
                reset.ConfirmCommand.Execute(null);

                Assert.True(reset.ConfirmCommand.IsEnabled);
                Assert.Empty(published);
            }
        }

        [Fact]
        public void TheProtectionPasswordIsSavedOnlyWhenConfirmed()
        {
            using (var catalog = new Catalog())
            {
                var published = Record(catalog, "CloseProtectionView");
                var protection = new ProtectionViewModel(catalog.Get<IAuthorizationService>(), catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());
                // OnNavigateTo loads the stored state, which for a new catalog has no password in
                // use.
                protection.OnNavigateTo(null);
                Assert.False(protection.IsPasswordUsed);

                protection.IsPasswordUsed = true;
                protection.Password = Secure.Text("s3cret");
                // A confirmation one letter short must be rejected: the validation text is set, no
                // close message goes out and nothing is stored.
                protection.PasswordConfirmation = Secure.Text("s3cre");
                protection.SaveCommand.Execute(null);
                Assert.Equal("Confirm password is required", protection.ValidationText);
                Assert.Empty(published);
                Assert.False(catalog.Get<IAuthorizationService>().IsPasswordUsed());

                protection.PasswordConfirmation = Secure.Text("s3cret");
                // Only the matching confirmation saves: the view asks to close, and after a
                // restart the catalog is protected.
                protection.SaveCommand.Execute(null);
                Assert.Equal(new[] { "CloseProtectionView" }, published);
                catalog.Restart();
                Assert.True(catalog.Get<IAuthorizationService>().IsPasswordUsed());
            }
        }
    }
}
