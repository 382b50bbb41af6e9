/*
 * Imports a device-type licence through ILicenseService.ImportLicensesAsync, building it in memory
 * as LicenseFileDetails instead of reading an .idtml file. It then checks three things: the
 * licence device-type list, the last imported licence, and the link from the already imported
 * device type to its licence entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Device-type licences: the import and the licence list.
    /// </summary>
    public class LicenseTests
    {
        [Fact]
        public void ImportsALicenceAndLinksTheLicensedDeviceType()
        {
            using (var catalog = new Catalog())
            {
                // The package is imported first so that the licence entry has a device type to
                // link to. Its manufacturer 0x1A and device type 0x2B match the package defaults.
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"))).IsSuccess);
                var license = new DtmLicenseV1
                {
                    Version = 2,
                    Published = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                    Manufacturers = new[] { new Manufacturers { Protocol = 1, Manufacturer = new[] { new Manufacturer { ManufacturerId = 0x1A, Name = "Test Manufacturer" } } } },
                    RegisteredDeviceTypes = new[]
                    {
                        new RegisteredDeviceType { ManufacturerId = 0x1A, DeviceTypeId = 0x2B, Protocol = 1, DeviceTypeName = "Test Transmitter 2B",
                            Classification = "SENSOR_PRESSURE", Published = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), Signature = "c2lnbmVk" }
                    }
                };
                // Only the file name is given, as a label; the licence object is handed over
                // directly with an empty message list.
                var details = new LicenseFileDetails("devices.idtml", license, LicensePreImportStatus.ImportOlderVersion, new List<StatusMessage>());

                // The .Result call blocks on the async import, so every assertion below sees the
                // finished state.
                var imported = catalog.Get<ILicenseService>().ImportLicensesAsync(details).Result;

                Assert.Single(imported);
                var listed = catalog.Get<ILicenseDeviceTypeService>().GetLicenseDeviceTypes().Single();
                Assert.Equal("Test Transmitter 2B", listed.DeviceTypeName);
                Assert.Equal(2, catalog.Get<ILicenseService>().GetLastImportedLicense().Version);
                // The signature can reach the catalog's device type only through the link the
                // import made to the licence entry.
                Assert.Equal("c2lnbmVk", catalog.Get<IDeviceTypeService>().GetDeviceTypes().Single().LicenseDeviceType.Signature);
            }
        }
    }
}
