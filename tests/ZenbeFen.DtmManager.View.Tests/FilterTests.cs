using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.Filters;
using ZenbeFen.DtmManager.View.ViewModels;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The filters of the device type list over the catalog's device types: one choice per manufacturer, licence
    /// state and wildcard, and the search by names or codes.
    /// </summary>
    public class FilterTests
    {
        [Fact]
        public void DeviceTypesAreFilteredByManufacturerLicenceWildcardAndSearch()
        {
            using (var catalog = new Catalog())
            {
                foreach (var model in new[] { 0x2B, 0x2C })
                    Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), "device" + model, deviceModel: model)).IsSuccess);
                var service = catalog.Get<IDeviceTypeService>();
                var first = service.GetDeviceTypes().Single(d => d.DeviceTypeCode == 0x2B);
                catalog.Get<IWildcardService>().AssignWildcardLicense(first.DeviceTypeGuid);
                var deviceTypes = service.GetDeviceTypes().OrderBy(d => d.DeviceTypeCode)
                    .Select(d => new DeviceTypeViewModel(catalog.Get<ILoggerFacade>(), catalog.Get<ICatalogLocator>(), d)).ToList();

                var manufacturers = new FilterItemGroup<DeviceTypeViewModel>("Manufacturer");
                foreach (var deviceType in deviceTypes)
                    manufacturers.Items.Add(new ManufacturerFilterItem(deviceType));
                var manufacturer = Assert.Single(manufacturers.Items);
                Assert.Equal("Test Manufacturer", manufacturer.Text);
                Assert.All(deviceTypes, d => Assert.True(manufacturer.TryAccept(d)));

                Assert.Equal(new[] { true, false }, deviceTypes.Select(new WildcardFilterItem("wildcard").TryAccept));
                Assert.Equal(new[] { true, true }, deviceTypes.Select(new NotLicensedFilterItem("not licensed").TryAccept));
                Assert.Equal(new[] { false, false }, deviceTypes.Select(new LicensedFilterItem("licensed").TryAccept));
                Assert.Equal(new[] { false, true }, deviceTypes.Select(new DeviceTypeSearchFilterItem("0x2c").TryAccept));
                Assert.Equal(new[] { true, true }, deviceTypes.Select(new DeviceTypeSearchFilterItem("test manufacturer").TryAccept));
            }
        }
    }
}
