/*
 * Looks up device types as DeviceTypeObject by id, by guid or as the last imported one. It removes
 * them singly or per package and adjusts links to licensed device types.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface IDeviceTypeService
    {
        /// <summary>
        /// This call takes no argument, while AdjustLicensedDeviceTypeLink works only on the device
        /// type passed to it.
        /// </summary>
        void AdjustLicensedDeviceTypesLinks();

        void AdjustLicensedDeviceTypeLink(DeviceTypeObject deviceType);

        DeviceTypeObject LastImportedDeviceType { get; }

        IEnumerable<DeviceTypeObject> GetDeviceTypes();

        DeviceTypeObject GetDeviceTypeByGuid(string guid);

        void RemoveDeviceType(DeviceTypeObject deviceType);

        void RemoveDeviceTypes(PackageObject packageObject);

        DeviceTypeObject GetDeviceTypeById(long idDeviceType);

        bool IsDeviceTypeLocked(DeviceTypeObject deviceType);
    }
}
