/*
 * Adds two reads of the DeviceType table on top of the generic repository base: a lookup by device
 * type GUID and a fetch of the newest row. Both queries select the same eleven columns, which are
 * mapped onto DeviceType.Columns.
 */
using System.Data;

using Dapper;

using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Infrastructure.DataBase;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class DeviceTypeRepository : GenericRepositoryBase<DeviceType.Columns>, IDeviceTypeRepository
    {
        public DeviceTypeRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DeviceType.TableName)
        {
        }

        public IEnumerable<DeviceType.Columns> GetByDeviceTypeId(string deviceTypeGuid)
        {

            var query = $"SELECT {DeviceType.idDeviceType}, {DeviceType.idManufacturer}, {DeviceType.DeviceTypeCode}, {DeviceType.DeviceTypeGuid}, {DeviceType.DeviceTypeName}, {DeviceType.DeviceTypeDate}, {DeviceType.idDeviceClassification}, {DeviceType.EddFilePath}, {DeviceType.DeploymentLocation}, {DeviceType.idLicenseDeviceType}, {DeviceType.idPackage} FROM {DeviceType.TableName} WHERE {DeviceType.DeviceTypeGuid} = @deviceTypeGuid;";

            return Transaction.Connection.Query<DeviceType.Columns>(query, new { deviceTypeGuid });
        }

        /// <summary>
        /// Sorting by idDeviceType descending with LIMIT 1 yields the row with the highest id; for
        /// example, with ids 3, 7 and 5 it returns the row with id 7. FirstOrDefault gives null
        /// when the table is empty.
        /// </summary>
        public DeviceType.Columns GetLastDeviceType()
        {
            var query = $"SELECT {DeviceType.idDeviceType}, {DeviceType.idManufacturer}, {DeviceType.DeviceTypeCode}, {DeviceType.DeviceTypeGuid}, {DeviceType.DeviceTypeName}, {DeviceType.DeviceTypeDate}, {DeviceType.idDeviceClassification}, {DeviceType.EddFilePath}, {DeviceType.DeploymentLocation}, {DeviceType.idLicenseDeviceType}, {DeviceType.idPackage} FROM {DeviceType.TableName} ORDER BY {DeviceType.idDeviceType} DESC LIMIT 1";

            return Connection.QueryEntitySafe<DeviceType.Columns>(query, Transaction).FirstOrDefault();
        }
    }
}
