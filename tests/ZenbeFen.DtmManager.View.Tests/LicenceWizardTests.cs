/*
 * Drives the licence wizard's view models directly. One test writes a licence file into a
 * Catalog's data folder, passes it to the location step, and hands the resulting details to the
 * import step. The other test builds licence details in memory and checks the import step's counts
 * for two pre-import statuses. The location step finishes its read asynchronously, so its state is
 * polled with Eventually before anything is read from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels.Import;
using ZenbeFen.DtmManager.View.ViewModels.Import.LicenseSteps;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The licence import wizard: the chosen (or dropped) licence file is read in the location step, and the import
    /// step shows what a newer licence lists.
    /// </summary>
    public class LicenceWizardTests
    {
        [Fact]
        public void AChosenLicenceFileIsReadBehindItsSignatureCheck()
        {
            using (var catalog = new Catalog())
            {
                // The XML carries only schema version, version and published attributes, and the
                // test expects the signature check to report it as broken.
                var path = LicenseFile.Write(Path.Combine(catalog.DataPath, "devices.idtml"),
                    new XElement("DtmLicense", new XAttribute("SchemaVersion", 1), new XAttribute("Version", 1), new XAttribute("Published", "2024-01-01")));
                var location = new LocationStepViewModel(catalog.Get<ILicenseService>(), catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());
                var import = new ImportStepViewModel(catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());

                // The read may finish after this call returns, so State is polled rather than
                // checked at once.
                location.AddFileForImport(path);

                Eventually.True(() => location.State == StepState.Complete);
                // Complete is reached even for a licence the check rejects; the verdict is carried
                // by PreImportStatus, not by the step state.
                Assert.Equal(LicensePreImportStatus.LicenseFileBroken, location.License.PreImportStatus);
                import.License = location.License;
                // A broken licence contributes nothing, so the import step counts zero device
                // types.
                Assert.Equal(0, import.DeviceTypesCount);
            }
        }

        [Fact]
        public void TheImportStepCountsWhatANewerLicenceListsForKnownProtocols()
        {
            var published = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Two protocols with three manufacturers and two device types in total. Only protocol
            // 1 is counted, giving 2 manufacturers (0x1A, 0x1B), 1 device type and 1 protocol;
            // protocol 200 and its entries drop out.
            var license = new DtmLicenseV1
            {
                Version = 2,
                Published = published,
                Manufacturers = new[]
                {
                    new Manufacturers { Protocol = 1, Manufacturer = new[] { new Manufacturer { ManufacturerId = 0x1A, Name = "A" }, new Manufacturer { ManufacturerId = 0x1B, Name = "B" } } },
                    new Manufacturers { Protocol = 200, Manufacturer = new[] { new Manufacturer { ManufacturerId = 0x1C, Name = "C" } } },
                },
                RegisteredDeviceTypes = new[]
                {
                    new RegisteredDeviceType { ManufacturerId = 0x1A, DeviceTypeId = 0x2B, Protocol = 1, DeviceTypeName = "T", Classification = "SENSOR_PRESSURE", Published = published },
                    new RegisteredDeviceType { ManufacturerId = 0x1C, DeviceTypeId = 0x2C, Protocol = 200, DeviceTypeName = "U", Classification = "SENSOR_PRESSURE", Published = published },
                }
            };
            var import = new ImportStepViewModel(null, new Solutions.EventAggregator());

            import.License = new LicenseFileDetails("devices.idtml", license, LicensePreImportStatus.Newer, new List<StatusMessage>());
            Assert.Equal((2, 1, 1), (import.ManufactorersCount, import.DeviceTypesCount, import.ProtocolsCount));

            import.License = new LicenseFileDetails("devices.idtml", license, LicensePreImportStatus.NewerLicenseVersionAlreadyPresent, new List<StatusMessage>());
            // With NewerLicenseVersionAlreadyPresent the same licence yields all zero counts, so
            // the counts depend on the status as well as on the contents.
            Assert.Equal((0, 0, 0), (import.ManufactorersCount, import.DeviceTypesCount, import.ProtocolsCount));
        }
    }
}
