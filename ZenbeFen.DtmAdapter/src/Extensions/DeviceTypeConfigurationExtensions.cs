/*
 * Builds the UI-facing device type description from a common-component device type configuration.
 * It copies identity, communication support, bus categories, the dataset format, date, descriptor
 * and classifications. Collections are copied into new FdtList instances, and the single dataset
 * format id becomes a one-entry DatasetFormats.
 */
using IDeviceT = Fdt.Dtm.CommonComponent.Contract.Configuration.DeviceTypeConfiguration;
using IUiDeviceT = Fdt.Dtm.DeviceTypeInfo;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class DeviceTypeConfigurationExtensions
    {
        public static IUiDeviceT ToUiDeviceTypeInfo(this IDeviceT c)
        {
            var uiMd = new IUiDeviceT();
            // The identity's name, version and vendor become the product name, revision and
            // manufacturer name.
            uiMd.Id = c.Identity.Id;
            uiMd.ProductName = c.Identity.Name;
            uiMd.ProductRevision = c.Identity.Version;
            uiMd.ProductManufacturerName = c.Identity.Vendor;
            uiMd.CommunicationSupport = c.CommunicationSupport;
            uiMd.BusCategories = c.BusCategories.ToBusCategoryList();
            uiMd.DatasetFormats = c.DatasetFormatId.ToDatasetFormats();
            // Roles, documents, bitmaps and icons are not taken from the configuration: they are
            // set to null and the category to 0, so consumers must tolerate these unset values.
            uiMd.Roles = null;
            uiMd.Date = c.Date;
            uiMd.Descriptor = c.Descriptor;
            uiMd.Documents = null;
            uiMd.Bitmaps = null;
            uiMd.Icons = null;
            uiMd.DtmCategory = 0;
            uiMd.DeviceClassifications = c.DeviceClassifications.ToDeviceClassificationList();
            return uiMd;
        }

        #region [CollectionConversion]

        /// <summary>
        /// Copies the entries into a new FdtList when the method is called.
        /// </summary>
        private static Fdt.FdtList<Fdt.Dtm.DeviceClassification> ToDeviceClassificationList(
            this System.Collections.Generic.IEnumerable<Fdt.Dtm.DeviceClassification> deviceClassifications)
        {
            var list = new Fdt.FdtList<Fdt.Dtm.DeviceClassification>();
            list.AddRange(deviceClassifications);
            return list;
        }

        private static Fdt.FdtList<Fdt.BusCategory> ToBusCategoryList(this System.Collections.Generic.IEnumerable<Fdt.BusCategory> busCategories)
        {
            var list = new Fdt.FdtList<Fdt.BusCategory>();
            list.AddRange(busCategories);
            return list;
        }

        /// <summary>
        /// Wraps the single format id value in one DatasetFormat, inside a DatasetFormats that
        /// holds only that entry.
        /// </summary>
        private static Fdt.Dtm.DatasetFormats ToDatasetFormats(this Fdt.Dtm.CommonComponent.Contract.Configuration.DatasetFormatId datasetFormatId)
        {
            return new Fdt.Dtm.DatasetFormats(new Fdt.Dtm.DatasetFormat(datasetFormatId.Value));
        }

        #endregion
    }
}
