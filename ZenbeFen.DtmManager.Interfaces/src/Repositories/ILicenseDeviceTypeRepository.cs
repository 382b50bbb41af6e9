/*
 * Extends the generic repository over LicenseDeviceType rows with lookups of licensed device types
 * and a call that sets a guid on one row.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
    using System.Collections.Generic;
    using TableRow = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.LicenseDeviceType.Columns;

    public interface ILicenseDeviceTypeRepository : IGenericRepository<TableRow>
    {
        IEnumerable<RegisteredDeviceType> GetLicensedDeviceTypes();

        /// <summary>
        /// One row is picked by three integer codes together: device type, manufacturer and
        /// protocol.
        /// </summary>
        TableRow GetLicensedDeviceType(int deviceType, int manufacturer, int protocol);

        void UpdateLicenseDeviceTypeWithGuid(string guid, long idLicenseDeviceType);
    }
}
