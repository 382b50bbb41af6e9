/*
 * Turns a connection string into an open-able IDbConnection.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.Data;

    public interface IConnectionFactory
    {
        IDbConnection GetConnection(string connectionString);
    }
}
