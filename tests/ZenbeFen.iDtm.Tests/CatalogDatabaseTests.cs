using System.Data.SQLite;
using Xunit;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.iDtm.Tests
{
    /// <summary>The catalog template database the build makes from CatalogDatabase.sql.</summary>
    public class CatalogDatabaseTests
    {
        [Fact]
        public void Template_HasTheSeedRowsAndOpensOnlyWithThePassword()
        {
            using (var folder = new DataFolder())
            {
                string path = folder.DtmData.Database;
                using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(true, true, path)).OpenAndReturn())
                using (var command = new SQLiteCommand("SELECT ProtocolName FROM Protocol WHERE idProtocol = @Id", connection))
                {
                    command.Parameters.AddWithValue("@Id", (int)CommunicationProtocol.Profinet);
                    Assert.Equal("Profinet", command.ExecuteScalar());
                }

                Assert.ThrowsAny<SQLiteException>(() =>
                {
                    using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(true, false, path)).OpenAndReturn())
                    using (var command = new SQLiteCommand("SELECT count(*) FROM Protocol", connection))
                    {
                        command.ExecuteScalar();
                    }
                });
            }
        }
    }
}
