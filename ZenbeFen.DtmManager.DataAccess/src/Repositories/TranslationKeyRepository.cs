/*
 * Repository for the TranslationKey table that uses only the generic table operations, with no
 * mapping or extra queries.
 */
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class TranslationKeyRepository : GenericRepositoryBase<TranslationKey.Columns>, ITranslationKeyRepository
    {
        public TranslationKeyRepository(IDbConnection connection, IDbTransaction transaction) : base(connection, transaction, TranslationKey.TableName)
        {
        }
    }
}
