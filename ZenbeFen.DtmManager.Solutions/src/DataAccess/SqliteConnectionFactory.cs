using System.Data;
using System.Data.SQLite;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.DataAccess
{
    /// <summary>
    /// Creates unopened SQLite connections; the facade opens them.
    /// </summary>
    public class SqliteConnectionFactory : IConnectionFactory
    {
        public IDbConnection GetConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }
    }
}
