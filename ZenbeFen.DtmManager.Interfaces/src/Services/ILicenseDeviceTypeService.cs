/*
 * Returns licence device type transfer objects, either all of them or one by its long id.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface ILicenseDeviceTypeService
    {
        IEnumerable<LicenseDeviceTypeObject> GetLicenseDeviceTypes();

        LicenseDeviceTypeObject GetLicenseDeviceType(long id);
    }
}
