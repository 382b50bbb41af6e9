/*
 * Checks the catalog's device-type services against packages that FdiPackageFile writes and
 * Packages.Import stores. The tests cover listing device types with their manufacturer and manual,
 * switching a UIP's restriction on and off, and removing a device type along with its deployed
 * folder. They also cover refusing to remove a device type whose EDD file is held open, and the
 * single wildcard licence moving between device types. Each test builds a fresh Catalog in a using
 * block, so it starts empty and is disposed at the end; WithDeviceTypes is the shared setup that
 * imports one package per device model.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The device types of the catalog: list, details (documents, UIPs), UIP restriction, removal, wildcard licence.
    /// </summary>
    public class DeviceTypeTests
    {
        /// <summary>
        /// Imports one package per model into the same "in" folder, each under its own file name:
        /// model 0x2B gives "device43.fdix". All packages get manufacturer 0x1A and a fresh package
        /// GUID, so they differ only in device model. A failed import stops the test here rather
        /// than showing up later as a wrong count.
        /// </summary>
        private static Catalog WithDeviceTypes(params int[] deviceModels)
        {
            var catalog = new Catalog();
            foreach (var model in deviceModels)
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), "device" + model, deviceModel: model)).IsSuccess);
            return catalog;
        }

        [Fact]
        public void ListsDeviceTypesWithTheirDocuments()
        {
            using (var catalog = WithDeviceTypes(0x2B, 0x2C))
            {
                // The order GetDeviceTypes returns is not relied on; sorting by code makes index 0
                // the 0x2B device type.
                var deviceTypes = catalog.Get<IDeviceTypeService>().GetDeviceTypes().OrderBy(d => d.DeviceTypeCode).ToList();

                Assert.Equal(new[] { 0x2B, 0x2C }, deviceTypes.Select(d => d.DeviceTypeCode));
                Assert.All(deviceTypes, d => Assert.Equal("Test Manufacturer", d.Manufacturer.ManufacturerName));
                // Documents are looked up per package entity, so the device type's package id is
                // first resolved to the repository entity.
                var package = catalog.Get<IDataAccessService>().DataBaseFacade.PackageRepository.FindById(deviceTypes[0].Package.Id);
                // Single is right because the package was written with withManual true, which
                // gives exactly one document, the PDF attachment.
                var manual = catalog.Get<IDocumentService>().GetDocuments(package).Single();
                Assert.Equal(Interfaces.DataObjects.DocumentType.PDF, manual.DocumentType.Type);
                // The stored document path is relative to the device type's deployment location;
                // the resolved location must be a readable file holding the text FdiPackageFile
                // wrote.
                var file = catalog.Get<ICatalogLocator>().ResolveLocation(deviceTypes[0].DeploymentLocation, manual.DocumentFilePath);
                Assert.Equal("%PDF manual", File.ReadAllText(file));
            }
        }

        [Fact]
        public void RestrictsAndUnrestrictsAUip()
        {
            using (var catalog = new Catalog())
            {
                // Only a package written with a uipId carries a UIP part, so this test cannot use
                // WithDeviceTypes.
                var path = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), uipId: Guid.NewGuid().ToString());
                Assert.True(Packages.Import(catalog, path).IsSuccess);
                var package = catalog.Get<IDataAccessService>().DataBaseFacade.PackageRepository.GetAll().Single();
                var uips = catalog.Get<IUipService>();
                // The UIP is fetched again after each SetRestriction, so every assertion reads the
                // stored state and not the object that was passed in.
                Assert.False(uips.GetByPackage(package).Single().IsRestricted);

                uips.SetRestriction(uips.GetByPackage(package).Single(), true);
                Assert.True(uips.GetByPackage(package).Single().IsRestricted);

                uips.SetRestriction(uips.GetByPackage(package).Single(), false);
                Assert.False(uips.GetByPackage(package).Single().IsRestricted);
            }
        }

        [Fact]
        public void RemovesADeviceType()
        {
            using (var catalog = WithDeviceTypes(0x2B, 0x2C))
            {
                var service = catalog.Get<IDeviceTypeService>();
                var removed = service.GetDeviceTypes().Single(d => d.DeviceTypeCode == 0x2B);

                // Removal must take away both the listed entry and the device type's folder under
                // Catalog, while the 0x2C device type stays.
                service.RemoveDeviceType(removed);

                Assert.Equal(0x2C, service.GetDeviceTypes().Single().DeviceTypeCode);
                Assert.False(Directory.Exists(Path.Combine(catalog.DataPath, "Catalog", removed.DeploymentLocation)));
            }
        }

        [Fact]
        public void ALockedDeviceTypeIsNotRemoved()
        {
            using (var catalog = WithDeviceTypes(0x2B))
            {
                var service = catalog.Get<IDeviceTypeService>();
                var deviceType = service.GetDeviceTypes().Single();
                // The package's /edd/device.fm8 part is expected at this path inside the device
                // type's deployment folder.
                var edd = Path.Combine(catalog.DataPath, "Catalog", deviceType.DeploymentLocation, "edd", "device.fm8");

                // FileShare.None holds an exclusive handle until the block ends; while it is held,
                // IsDeviceTypeLocked must report true and RemoveDeviceType must throw.
                using (new FileStream(edd, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Assert.True(service.IsDeviceTypeLocked(deviceType));
                    Assert.Throws<PackageLockedException>(() => service.RemoveDeviceType(deviceType));
                }

                // Checked after the handle is released: the refused removal left the device type
                // listed.
                Assert.Single(service.GetDeviceTypes());
            }
        }

        [Fact]
        public void TheWildcardLicenceGoesToOneDeviceTypeAtATime()
        {
            using (var catalog = WithDeviceTypes(0x2B, 0x2C))
            {
                var deviceTypes = catalog.Get<IDeviceTypeService>().GetDeviceTypes().OrderBy(d => d.DeviceTypeCode).ToList();
                var wildcard = catalog.Get<IWildcardService>();

                wildcard.AssignWildcardLicense(deviceTypes[0].DeviceTypeGuid);
                Assert.Equal(deviceTypes[0].DeviceTypeGuid, wildcard.GetWildcard().DeviceType.DeviceTypeGuid);

                // Assigning the licence to the second device type replaces the first assignment,
                // so the repository holds one row, not two.
                wildcard.AssignWildcardLicense(deviceTypes[1].DeviceTypeGuid);
                Assert.Equal(deviceTypes[1].DeviceTypeGuid, wildcard.GetWildcard().DeviceType.DeviceTypeGuid);
                Assert.Equal(1, catalog.Get<IDataAccessService>().DataBaseFacade.WildcardLicenseRepository.GetCount());
            }
        }
    }
}
