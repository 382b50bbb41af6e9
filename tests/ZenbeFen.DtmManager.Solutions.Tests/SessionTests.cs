/*
 * Round-trips a session file through IBackupService. ExportImport imports a package, optionally
 * sets a catalog password and saves the session. It then removes the device type, clears the
 * password and restores the session, with a PasswordAnswer handling any password request. On
 * success the device type, its Catalog folder and the password state must come back; otherwise the
 * catalog must stay empty. The tests vary whether the catalog is protected and whether the answer
 * supplies or cancels the password, and one test feeds in a file that is not a session.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Infrastructure.Notifications;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Export of a session (*.idtms) and its import: database, catalog and UIPs come back as they were saved.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Counts each password request, then cancels it when no password was given, or supplies
        /// the password and marks the notification handled.
        /// </summary>
        private sealed class PasswordAnswer : ISubscription<PasswordRequiredNotification>
        {
            private readonly string _Password;
            /// <summary>
            /// Public so that the tests can check whether the restore asked for a password at all.
            /// </summary>
            public int Asked;
            public PasswordAnswer(string password) { _Password = password; }

            public void HandleNotification(PasswordRequiredNotification arg)
            {
                Asked++;
                if (_Password == null)
                {
                    arg.Cancel();
                    return;
                }
                arg.Password = Secure.Text(_Password);
                arg.Handle();
            }
        }

        private static BackupResult ExportImport(string password, PasswordAnswer answer)
        {
            using (var catalog = new Catalog())
            {
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"))).IsSuccess);
                if (password != null)
                    catalog.Get<IAuthorizationService>().SetPassword(Secure.Text(password));
                var session = Path.Combine(catalog.DataPath, "session.idtms");

                var saved = catalog.Get<IBackupService>().SaveAsync(session, new Progress<BackupProgressItem>()).Result;
                Assert.True(saved.Code.HasFlag(BackupResultCodes.Success));

                var deviceTypes = catalog.Get<IDeviceTypeService>();
                var deviceType = deviceTypes.GetDeviceTypes().Single();
                // Removing the device type and clearing the password after saving means both can
                // come back only from the session file.
                deviceTypes.RemoveDeviceType(deviceType);
                catalog.Get<IAuthorizationService>().ClearPassword();
                Assert.Empty(deviceTypes.GetDeviceTypes());

                var notificator = new Notificator();
                // The answer is subscribed on a fresh Notificator that is passed to RestoreAsync,
                // so only this restore reaches it.
                notificator.Subscribe(answer, SubsriptionType.Strong);
                var restored = catalog.Get<IBackupService>().RestoreAsync(session, notificator, new Progress<BackupProgressItem>()).Result;

                if (restored.Code.HasFlag(BackupResultCodes.Success))
                {
                    Assert.Equal(deviceType.DeviceTypeGuid, deviceTypes.GetDeviceTypes().Single().DeviceTypeGuid);
                    Assert.True(Directory.Exists(Path.Combine(catalog.DataPath, "Catalog", deviceType.DeploymentLocation)));
                    // After the restore the catalog must be protected exactly when a password was
                    // set before saving.
                    Assert.Equal(password != null, catalog.Get<IAuthorizationService>().IsPasswordUsed());
                }
                else
                {
                    // A restore that did not succeed must leave the emptied catalog as it was.
                    Assert.Empty(deviceTypes.GetDeviceTypes());
                }
                return restored;
            }
        }

        [Fact]
        public void ExportsAndImportsASession()
        {
            var answer = new PasswordAnswer(null);
            var restored = ExportImport(null, answer);

            Assert.True(restored.Code.HasFlag(BackupResultCodes.Success), restored.Code.ToString());
            // Without a catalog password the restore must not ask for one.
            Assert.Equal(0, answer.Asked);
        }

        [Fact]
        public void ASessionOfAProtectedCatalogAsksForItsPassword()
        {
            var answer = new PasswordAnswer("s3cret");
            var restored = ExportImport("s3cret", answer);

            Assert.True(restored.Code.HasFlag(BackupResultCodes.Success), restored.Code.ToString());
            Assert.True(answer.Asked > 0);
        }

        [Fact]
        public void AFileThatIsNoSessionIsRefused()
        {
            using (var catalog = new Catalog())
            {
                var file = Path.Combine(catalog.DataPath, "notes.idtms");
                File.WriteAllText(file, "no session");

                var restored = catalog.Get<IBackupService>().RestoreAsync(file, new Notificator(), new Progress<BackupProgressItem>()).Result;

                // Code is a flags value, so the test checks for the flag instead of comparing for
                // equality.
                Assert.True(restored.Code.HasFlag(BackupResultCodes.Fail_PackageWrong), restored.Code.ToString());
            }
        }

        [Fact]
        public void CancellingThePasswordKeepsTheCurrentCatalog()
        {
            // The catalog is protected but the answer cancels, so the restore reports Cancel and
            // ExportImport checks that the catalog stayed empty.
            var restored = ExportImport("s3cret", new PasswordAnswer(null));

            Assert.True(restored.Code.HasFlag(BackupResultCodes.Cancel), restored.Code.ToString());
        }
    }
}
