/*
 * Tests the DeviceModelConfiguration that the fixture's data folder feeds. They check that
 * Initialize still throws without signed product settings, and that the type still lists the
 * catalog's one device type and hands out its icon and bitmap. Those lookups need no Initialize
 * call.
 */
using System;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Xunit;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>The DTM type (DeviceModelConfiguration): licence check, device-type catalog, icons.</summary>
    public sealed class TypeTests
    {
        [Fact]
        public void Type_initialise_is_refused_without_signed_product_settings()
        {
            using (var dtm = new Dtm())
            {
                // No Initialize is called on the configurations in these tests except to show that
                // it fails.
                var configuration = dtm.NewConfiguration();

                // The licence check stays in force: no key resource, no signed ProductSettings.idtml.
                Assert.Throws<TypeInitializationException>(() => configuration.Initialize(dtm.RootPath, null, dtm.Logger));
            }
        }

        [Fact]
        public void Device_type_list_comes_from_the_catalog()
        {
            using (var dtm = new Dtm())
            {
                // Single holds because the fixture's catalog was made with withTransmitter: false
                // and got exactly one device type added.
                var deviceType = Assert.Single(dtm.NewConfiguration().GetDeviceTypes(null));

                Assert.Equal((Guid)dtm.DeviceType, deviceType.Identity.Id);
                // Vendor and name come from the catalog's template, not from the values the
                // fixture passed to AddDeviceType.
                Assert.Equal("Test Manufacturer", deviceType.Identity.Vendor);
                Assert.Equal("Test Transmitter", deviceType.Identity.Name);
                // Manufacturer 0x26 and type code 0x10 appear as eight and four hex digits, e.g.
                // 0x00000026-0x0010.
                Assert.Contains("0x00000026-0x0010", ((DeviceTypeConfiguration)deviceType).Descriptor);
                // The device type must give at least one identification entry for its first bus
                // category.
                Assert.NotEmpty(((ITypeConfiguration)deviceType).GetDeviceIdentInfos(deviceType.BusCategories.First()));
            }
        }

        [Fact]
        public void Icons_and_bitmap_are_offered_for_the_ids_the_type_names()
        {
            using (var dtm = new Dtm())
            {
                var resources = (IDtmResources)dtm.NewConfiguration();

                // Each lookup takes the device type id as a Guid and must give exactly one entry,
                // whose Id is then used to load the image.
                var iconInfo = Assert.Single(resources.GetFdtIcons((Guid)dtm.DeviceType));
                var bitmapInfo = Assert.Single(resources.GetFdtBitmaps((Guid)dtm.DeviceType));
                using (var icon = resources.GetIcon(iconInfo.Id))
                using (var bitmap = resources.GetBitmap(bitmapInfo.Id))
                {
                    // The icon is 16 pixels wide and the bitmap 128.
                    Assert.Equal(16, icon.Width);
                    Assert.Equal(128, bitmap.Width);
                }
                // An id the type does not name throws ArgumentException rather than returning
                // null.
                Assert.Throws<ArgumentException>(() => resources.GetIcon("unknown"));
            }
        }
    }
}
