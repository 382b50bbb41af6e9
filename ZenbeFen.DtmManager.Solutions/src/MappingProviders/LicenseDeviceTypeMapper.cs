/*
 * Copies a LicenseDeviceType row into its transfer object, with the key exposed as
 * LicenseDeviceTypeId. The classification, name, code, NotMaintained value and signature are
 * copied unchanged.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class LicenseDeviceTypeMapper
    {
        public static LicenseDeviceTypeObject MapToDto(this LicenseDeviceType.Columns entity)
        {
            return new LicenseDeviceTypeObject
            {
                DeviceClassification = entity.DeviceClassification,
                DeviceTypeName = entity.DeviceTypeName,
                LicenseDeviceTypeId = entity.idLicenseDeviceType,
                DeviceTypeCode = entity.DeviceTypeCode,
                NotMaintained = entity.NotMaintained,
                Signature = entity.Signature
            };
        }
    }
}
