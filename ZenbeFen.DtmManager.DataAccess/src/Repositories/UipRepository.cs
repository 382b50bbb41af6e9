/*
 * Repository for the Uip table that adds one bulk update clearing the restriction flag.
 */
using System.Data;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class UipRepository : GenericRepositoryBase<Uip.Columns>, IUipRepository
    {
        public UipRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Uip.TableName)
        {
        }

        public void ClearRestriction()
        {
            // Sets Restricted to NULL on every UIP row at once, with no WHERE clause, inside the
            // current transaction.
            var sql = "UPDATE UIP SET Restricted = NULL;";

            Connection.Execute(sql, transaction: Transaction);
        }
    }
}
