/*
 * Repository for the TranslationText table that uses only the generic table operations, with no
 * mapping or extra queries.
 */
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class TranslationTextRepository : GenericRepositoryBase<TranslationText.Columns>, ITranslationTextRepository
    {
        public TranslationTextRepository(IDbConnection connection, IDbTransaction transaction) : base(connection, transaction, TranslationText.TableName)
        {
        }
    }
}
