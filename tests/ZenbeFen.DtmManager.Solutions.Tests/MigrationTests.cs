/*
 * Builds an older-version catalog database in a fresh Catalog, runs the migration service on it,
 * then restarts and checks what survived. MakeOldDatabase first protects the catalog with a
 * password through the authorization service and restarts. It then writes directly to the SQLite
 * file: it replaces the VERSION option and adds a licence, a manufacturer and a device type. Each
 * test calls it before MigrateAsync and restarts afterwards, so the checks read the migrated file
 * through freshly created services.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Dapper;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.FdiDtm.Common;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The -u start: a catalog database of an older version (of the test's own making, with a licence and a
    /// protection password) is upgraded to the current version, keeping its content.
    /// </summary>
    public class MigrationTests
    {
        /// <summary>
        /// Passing null for version leaves the catalog with no VERSION row at all, which the first
        /// theory case uses as its starting state.
        /// </summary>
        private static void MakeOldDatabase(Catalog catalog, string version)
        {
            catalog.Get<IAuthorizationService>().SetPassword(Secure.Text("s3cret"));
            catalog.Restart();
            using (var db = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, catalog.DatabasePath)))
            {
                db.Open();
                db.Execute("DELETE FROM Option WHERE OptionName = 'VERSION'");
                if (version != null)
                    db.Execute("INSERT INTO Option (OptionName, OptionValue) VALUES ('VERSION', @version)", new { version });
                db.Execute("INSERT INTO License (Version, Published, Imported) VALUES (3, '2024-01-01T00:00:00.0000000Z', '2024-02-01T00:00:00.0000000Z')");
                db.Execute("INSERT INTO LicenseManufacturer (ManufacturerCode, idProtocol, ManufacturerName) VALUES (26, 1, 'Test Manufacturer')");
                // The device type row links to its manufacturer through id 1, the id the
                // manufacturer row inserted just before is expected to receive; only the device
                // type name is checked after the upgrade.
                db.Execute("INSERT INTO LicenseDeviceType (idLicenseManufacturer, DeviceTypeCode, Published, DeviceTypeName, DeviceClassification, Signature) " +
                           "VALUES (1, 43, '2024-01-01T00:00:00.0000000Z', 'Test Transmitter 2B', 'SENSOR_PRESSURE', 'c2lnbmVk')");
            }
        }

        /// <summary>
        /// Every case, including one already at 1.3, must end at version 1.3 with licence version
        /// 3, the single device type and the password kept.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("1.2")]
        [InlineData("1.3")]
        public void UpgradesAnOlderCatalogToTheCurrentVersion(string version)
        {
            using (var catalog = new Catalog())
            {
                MakeOldDatabase(catalog, version);

                // Wait blocks the test until the asynchronous migration finishes, so the restart
                // below sees its result.
                catalog.Get<IMigrationService>().MigrateAsync(MigrationActions.Migrate).Wait();

                catalog.Restart();
                var facade = catalog.Get<IDataAccessService>().DataBaseFacade;
                Assert.Equal("1.3", facade.OptionRepository.Find(o => o.OptionName == "VERSION").Single().OptionValue);
                Assert.Equal(3, catalog.Get<ILicenseService>().GetLastImportedLicense().Version);
                Assert.Equal("Test Transmitter 2B", catalog.Get<ILicenseDeviceTypeService>().GetLicenseDeviceTypes().Single().DeviceTypeName);
                Assert.True(catalog.Get<IAuthorizationService>().IsPasswordUsed());
                // The database's directory must hold exactly one file once the migration is over.
                Assert.Single(Directory.GetFiles(Path.GetDirectoryName(catalog.DatabasePath)));
            }
        }

        /// <summary>
        /// An imported package in a 1.2 install (its catalogue under fdipackage/), with a row the upgrade cannot
        /// complete: the upgrade goes on without it.
        /// </summary>
        [Theory]
        [InlineData("UPDATE CommunicationInterface SET Version = '9'")]
        [InlineData("DELETE FROM DeviceType")]
        public void UpgradeFrom12GoesOnPastWhatItCannotComplete(string oldContent)
        {
            using (var catalog = new Catalog())
            {
                // The import uses a fresh random uipId, and the package deploys into a single
                // directory under Catalog, which the next line relies on.
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), uipId: Guid.NewGuid().ToString())).IsSuccess);
                var deployed = Directory.GetDirectories(Path.Combine(catalog.DataPath, "Catalog")).Single();
                // Copying catalog.xml into fdipackage/ gives the deployed package the layout of a
                // 1.2 install.
                Directory.CreateDirectory(Path.Combine(deployed, "fdipackage"));
                File.Copy(Path.Combine(deployed, "catalog.xml"), Path.Combine(deployed, "fdipackage", "catalog.xml"));
                MakeOldDatabase(catalog, "1.2");
                // Dapper opens the closed connection for the single statement and closes it again,
                // so no Open call is needed. Each case spoils the imported package's rows: either
                // every communication interface gets version 9, or all device type rows are
                // removed.
                using (var db = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, catalog.DatabasePath)))
                    db.Execute(oldContent);

                catalog.Get<IMigrationService>().MigrateAsync(MigrationActions.Migrate).Wait();

                catalog.Restart();
                // Only the version is checked: the migration must reach 1.3 even though the
                // spoiled package rows could not be upgraded.
                Assert.Equal("1.3", catalog.Get<IDataAccessService>().DataBaseFacade.OptionRepository.Find(o => o.OptionName == "VERSION").Single().OptionValue);
            }
        }
    }
}
