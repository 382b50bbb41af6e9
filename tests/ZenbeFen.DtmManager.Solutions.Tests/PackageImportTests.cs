/*
 * Tests the stages of an FDI package import in order: reading, conflict detection, storing with
 * and without answered conflicts, and the critical conflict raised by importing the same package
 * again. Reading is tried through the public ReadPackageAsync, which stops at the licence check,
 * and through Packages.Read, which calls the non-public ReadPackage with EDD GUID version 1. Each
 * test uses a fresh Catalog and packages written by FdiPackageFile.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Import of FDI packages: read, conflicts, fixing a conflict, storing into Catalog and the database.
    /// </summary>
    public class PackageImportTests
    {
        [Fact]
        public void ReadingAPackageStopsAtTheLicenceCheck()
        {
            using (var catalog = new Catalog())
            {
                var path = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"));

                var service = catalog.Get<IPackageService>();
                InvalidOperationException refusal = null;
                // The call is not awaited, so the refusal must be thrown synchronously by the call
                // itself; an exception carried only in the returned task would leave refusal null.
                try { service.ReadPackageAsync(path); }
                catch (InvalidOperationException e) { refusal = e; }

                Assert.NotNull(refusal);
                // The message names the licence reader type, which tells this refusal apart from
                // any other InvalidOperationException.
                Assert.Contains("DtmLicenseReaderBase", refusal.Message);
            }
        }

        [Fact]
        public void ImportsAPackageIntoCatalogAndDatabase()
        {
            using (var catalog = new Catalog())
            {
                var uipId = Guid.NewGuid().ToString();
                var path = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), uipId: uipId);

                var package = Packages.Read(catalog, path);
                // Reading behind the licence check gives a package that is valid and not yet
                // imported.
                Assert.Equal(PackageState.ValidNotImported, package.PackageState);
                var conflicts = catalog.Get<IPackageConflictsService>().FindConflicts(package);
                Assert.False(conflicts.IsCriticalExists);
                // A fixable RemoveIfNotCertified conflict is expected; Packages.Import answers
                // every fixable conflict with TriState.True before storing.
                Assert.Contains(conflicts.OfType<FixableConflict>(), c => c.FixableConflictType == FixableConflictType.RemoveIfNotCertified);

                var result = Packages.Import(catalog, path);

                // On failure, the assertion message joins each conflict's details with "; ".
                Assert.True(result.IsSuccess, string.Join("; ", result.Conflicts.Select(c => c.Details)));
                var deviceType = catalog.Get<IDeviceTypeService>().GetDeviceTypes().Single();
                Assert.Equal("Test Transmitter 2B", deviceType.DeviceTypeName);
                Assert.True(File.Exists(Path.Combine(catalog.DataPath, "Catalog", deviceType.DeploymentLocation, "edd", "device.fm8")));
                var uip = deviceType.Package.Uips.Single();
                // Case is ignored because the stored UipGuid may differ in letter case from the
                // GUID string that was written.
                Assert.Equal(uipId, uip.UipGuid, ignoreCase: true);
                // The entry of the UIP's ui.zip must end up unpacked under UIPs/<uipId>.
                Assert.True(File.Exists(Path.Combine(catalog.DataPath, "UIPs", uipId, "TestUi.dll")));
            }
        }

        [Fact]
        public void AnUnansweredConflictStopsTheImport()
        {
            using (var catalog = new Catalog())
            {
                var package = Packages.Read(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in")));

                // Conflicts is left unset, unlike in Packages.Import, so the fixable conflicts go
                // unanswered; the store must fail and add no device type.
                var result = catalog.Get<IPackageService>().StoreDeviceTypeAsync(new StoreDeviceTypeArg
                {
                    Package = package,
                    DeviceType = package.Devices.Single()
                }).Result;

                Assert.False(result.IsSuccess);
                Assert.Empty(catalog.Get<IDeviceTypeService>().GetDeviceTypes());
            }
        }

        [Fact]
        public void ThePackageAlreadyImportedIsACriticalConflict()
        {
            using (var catalog = new Catalog())
            {
                var id = Guid.NewGuid().ToString();
                // A fixed package id makes the second read the same package as the one already
                // imported.
                var path = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), packageId: id);
                Assert.True(Packages.Import(catalog, path).IsSuccess);

                var again = catalog.Get<IPackageConflictsService>().FindConflicts(Packages.Read(catalog, path));

                Assert.True(again.IsCriticalExists);
                Assert.Contains(again.OfType<CriticalConflict>(), c => c.Details == "The package is already imported");
            }
        }

        [Fact]
        public void APackageWithoutCatalogIsNoEddPackage()
        {
            using (var catalog = new Catalog())
            {
                var path = Path.Combine(catalog.DataPath, "empty.fdix");
                // An OPC package with no parts has no catalog.xml, so reading it must report
                // NotAnEddPackage instead of throwing.
                using (System.IO.Packaging.Package.Open(path, FileMode.Create)) { }

                Assert.Equal(PackageState.NotAnEddPackage, Packages.Read(catalog, path).PackageState);
            }
        }
    }
}
