/*
 * Binds the generic repository base to the DeviceManufacturer table and its column type; the class
 * adds no members of its own, so every operation it offers is inherited from
 * GenericRepositoryBase.
 */
using System.Data;

using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class DeviceManufacturerRepository : GenericRepositoryBase<DeviceManufacturer.Columns>, IDeviceManufacturerRepository
    {
        public DeviceManufacturerRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DeviceManufacturer.TableName)
        {
        }
    }
}
