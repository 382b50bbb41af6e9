/*
 * Repository for the Package table that uses only the generic table operations, with no mapping or
 * extra queries.
 */
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class PackageRepository : GenericRepositoryBase<Package.Columns>, IPackageRepository
    {
        public PackageRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Package.TableName)
        {
        }
    }
}
