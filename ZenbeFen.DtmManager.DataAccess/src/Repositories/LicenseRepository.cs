using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    /// <summary>
    /// Generic repository for licences, with no extra operations.
    /// </summary>
    public class LicenseRepository : GenericRepositoryBase<License.Columns>, ILicenseRepository
    {
        public LicenseRepository(IDbConnection connection, IDbTransaction transaction) : base(connection, transaction, License.TableName)
        {
        }
    }
}
