using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    /// <summary>
    /// Generic repository for licence manufacturers, with no extra operations.
    /// </summary>
    public class LicenseManufacturerRepository : GenericRepositoryBase<LicenseManufacturer.Columns>, ILicenseManufacturerRepository
    {
        public LicenseManufacturerRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, LicenseManufacturer.TableName)
        {
        }
    }
}
