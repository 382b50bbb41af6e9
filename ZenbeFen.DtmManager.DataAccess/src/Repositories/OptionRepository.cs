/*
 * Repository for the Option table that deletes options by name instead of by id.
 */
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using ZenbeFen.DtmManager.Infrastructure.DataBase;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class OptionRepository : GenericRepositoryBase<Option.Columns>, IOptionRepository
    {
        public OptionRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Option.TableName)
        {
        }

        public override void Remove(Option.Columns item)
        {
            // Matches on OptionName, so the item's Id need not be set and every row with that name
            // is removed, inside the transaction.
            string sql = "DELETE FROM " + Option.TableName +
                         " WHERE " + Option.OptionName + "=@OptionName;";

            Connection.Execute(sql, new { item.OptionName }, Transaction);
        }
    }
}
