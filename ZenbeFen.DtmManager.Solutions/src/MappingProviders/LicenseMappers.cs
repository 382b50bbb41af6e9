/*
 * Builds license table rows from the manufacturers and registered device types held in the data
 * container. A device type row links to its manufacturer row, so ToLicenseManufacturer's result,
 * once it holds its database key, is the input ToLicenseDeviceType expects.
 */
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class LicenseMappers
    {
        public static LicenseManufacturer.Columns ToLicenseManufacturer(this Manufacturer protocolManufactorer,
            int protocol)
        {
            // The protocol argument is a protocol key stored as idProtocol, and the manufacturer's
            // ManufacturerId becomes ManufacturerCode.
            return new LicenseManufacturer.Columns
            {
                ManufacturerCode = protocolManufactorer.ManufacturerId,
                ManufacturerName = protocolManufactorer.Name,
                idProtocol = protocol
            };
        }

        public static LicenseDeviceType.Columns ToLicenseDeviceType(this RegisteredDeviceType deviceType,
            LicenseManufacturer.Columns licenseManufacturer)
        {
            // The manufacturer row must already hold its database key, because its
            // idLicenseManufacturer value is copied as the link.
            return new LicenseDeviceType.Columns
            {
                DeviceClassification = deviceType.Classification,
                DeviceTypeCode = deviceType.DeviceTypeId,
                DeviceTypeName = deviceType.DeviceTypeName,
                Published = deviceType.Published,
                NotMaintained = deviceType.NotMaintained.ToNullableDateTime(),
                Signature = deviceType.Signature,
                idLicenseManufacturer = licenseManufacturer.idLicenseManufacturer
            };
        }
    }
}
