/*
 * Copies a WildcardLicense row's device type key and Assigned value into a WildcardLicenseObject,
 * with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class WildcardLicenseMapper
    {
        public static WildcardLicenseObject MapToDto(this WildcardLicense.Columns entity)
        {
            return new WildcardLicenseObject
            {
                IdDeviceType = entity.idDeviceType,
                Assigned = entity.Assigned
            };
        }
    }
}
