/*
 * Checks device type licenses, either from a loaded database record or by id, where the id form
 * also hands back the loaded record.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.ManagerData.Queries;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
    internal interface ILicenseValidator
    {
        bool TryValidate(DbDeviceType deviceType, out LicenseType licenseType);
        bool TryValidate(EddGuid deviceType, out DbDeviceType dbDeviceType, out LicenseType licenseType);
        bool IsWildcardLicensed(DbDeviceType deviceType);
        bool IsWildcardLicensed(EddGuid deviceType);
    }
}
