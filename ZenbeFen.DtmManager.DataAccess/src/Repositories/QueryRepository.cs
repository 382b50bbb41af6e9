/*
 * Runs query and command objects against the repository's connection and transaction; the objects
 * supply their own SQL and mapping.
 */
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class QueryRepository : RepositoryBase, IQueryRepository
    {
        public QueryRepository(System.Data.IDbConnection connection, System.Data.IDbTransaction transaction)
            : base(connection, transaction)
        {
        }

        public T Query<T>(IDbQuery<T> query)
        {
            return query.Execute(Connection, Transaction);
        }

        /// <summary>
        /// IDbCommand here is the type from the project's Interfaces namespace; System.Data is only
        /// named in full in this file, so the two do not clash.
        /// </summary>
        public void Execute(IDbCommand command)
        {
            command.Execute(Connection, Transaction);
        }
    }
}
