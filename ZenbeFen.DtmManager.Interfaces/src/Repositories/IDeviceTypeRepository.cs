/*
 * Repository for Tables.DeviceType.Columns: generic operations plus GetByDeviceTypeId, which takes
 * a device type GUID string, and GetLastDeviceType.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    public interface IDeviceTypeRepository : IGenericRepository<Tables.DeviceType.Columns>
    {
        IEnumerable<Tables.DeviceType.Columns> GetByDeviceTypeId(string deviceTypeGuid);

        Tables.DeviceType.Columns GetLastDeviceType();
    }
}
