/*
 * Checks that DbEngine reads device types, their documents and supported UIPs from the catalog
 * database that CatalogFolder provides, and that DbLocalizer picks a text by language. Each test
 * makes its own CatalogFolder and disposes it when done. The tests check results against the fixed
 * entries and GUIDs that CatalogFolder defines. Assembly-wide parallel runs are switched off.
 */
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenbeFen.FdiDtm.Data.Tests
{
    /// <summary>The DTM's device-type catalog: DbEngine and DbLocalizer reading an encrypted catalog database.</summary>
    public class CatalogReaderTests
    {
        [Fact]
        public void GetDeviceType_ReadsThePackageAndItsDocuments_AndFailsForAnUnknownType()
        {
            using (var folder = new CatalogFolder())
            {
                // Only the folder is passed in, and the engine reads the catalog from it.
                var engine = new DbEngine(null, folder, null);

                // Guid parsing ignores the letter case of hex digits, so lowercasing the text
                // gives the same Guid value.
                var deviceType = engine.GetDeviceType(new Guid(CatalogFolder.DeviceTypeGuid.ToLowerInvariant()));

                // Comparing tuples checks four fields in one assertion, and a mismatch shows every
                // value.
                Assert.Equal(("1.3.0", "1.2.0", "0001", "edd/device.fm8"), (deviceType.FdiTechVersion, deviceType.PackageVersion, deviceType.DeploymentLocation, deviceType.EddFilePath));
                Assert.Equal(2, deviceType.DeviceRevisions.Count());
                var document = Assert.Single(deviceType.Documents);
                Assert.Equal(("attachments/manual.pdf", 2), (document.DocumentFilePath, document.idDocumentType));
                // The document that GetDocuments returns for the package id must be the same one
                // that the device type already carries.
                Assert.Equal(document.DocumentGuid, Assert.Single(engine.GetDocuments(deviceType.idPackage)).DocumentGuid);
                // An unknown type throws here, while GetSupportedUip returns null for an unknown
                // UIP.
                Assert.Throws<InvalidOperationException>(() => engine.GetDeviceType(Guid.NewGuid()));
            }
        }

        [Fact]
        public void GetSupportedUip_FindsOnlyAUipTheTypeLists()
        {
            using (var folder = new CatalogFolder())
            {
                var engine = new DbEngine(null, folder, null);
                var deviceType = new Guid(CatalogFolder.DeviceTypeGuid);

                var uip = engine.GetSupportedUip(deviceType, new Guid(CatalogFolder.UipGuid));

                Assert.Equal(("Ui", 1, "1.0.0"), (uip.Name, uip.Optional, uip.Version));
                // A UIP GUID the type does not list gives null rather than an exception.
                Assert.Null(engine.GetSupportedUip(deviceType, Guid.NewGuid()));
            }
        }

        [Fact]
        public void DbLocalizer_UsesTheLanguage_ThenEnglish_ThenTheKey()
        {
            using (var folder = new CatalogFolder())
            {
                var localizer = new DbLocalizer(new DbEngine(null, folder, null));

                localizer.SetLanguage("de-DE");
                Assert.Equal("Nicht verbunden", localizer.Localize("Offline"));
                // fr-FR has no entry for this key, so the result comes from a fallback.
                localizer.SetLanguage("fr-FR");
                Assert.Equal("Offline", localizer.Localize("Offline"));
                // A key that no language holds comes back unchanged.
                Assert.Equal("Unknown.Key", localizer.Localize("Unknown.Key"));
            }
        }
    }
}
