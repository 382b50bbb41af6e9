/*
 * Holds the connection and transaction shared by all repositories. The static constructor
 * registers DateTimeHandler with Dapper once, before any repository is first built, so every
 * mapped DateTime goes through it.
 */
using System.Data;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories
{
    public abstract class RepositoryBase
    {
        static RepositoryBase()
        {
            SqlMapper.AddTypeHandler(new DateTimeHandler());
        }

        protected RepositoryBase(IDbConnection connection, IDbTransaction transaction)
        {
            Connection = connection;
            Transaction = transaction;
        }

        protected IDbTransaction Transaction { get; }

        protected IDbConnection Connection { get; }
    }
}
