/*
 * Builds a SQLite connection string for an existing database file, with ISO 8601 dates read as
 * UTC, a short default timeout, an optional read-only flag and an optional fixed password.
 */
using System;
using System.Data.SQLite;

namespace ZenbeFen.FdiDtm.Common
{
    public static class DatabaseConnectionStringProvider
    {
        public static string GetConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            return CreateConnectionString(readOnly, usePassword, databasePath);
        }

        private static string CreateConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            // Parsing the name at run time yields SQLiteDateFormats.ISO8601; a misspelled name
            // would throw ArgumentException.
            var dateFormat = (SQLiteDateFormats)Enum.Parse(typeof(SQLiteDateFormats), @"ISO8601");
            // FailIfMissing makes opening fail rather than create a new empty file when the path
            // does not exist, and DefaultTimeout is counted in seconds.
            var connectionStringBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = databasePath,
                DateTimeFormat = dateFormat,
                ReadOnly = readOnly,
                Password = usePassword ? @"<database-password>" : null,
                FailIfMissing = true,
                DefaultTimeout = 1,
                DateTimeKind = DateTimeKind.Utc
            };
            string connectionString = connectionStringBuilder.ConnectionString;
            return connectionString;
        }
    }
}
