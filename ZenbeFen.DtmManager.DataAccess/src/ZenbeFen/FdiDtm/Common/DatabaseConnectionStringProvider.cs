/*
 * Builds the SQLite connection string from a read-only flag, a password flag and a file path.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.FdiDtm.Common
{
    public static class DatabaseConnectionStringProvider
    {
        public static string GetConnectionString(bool readOnly, bool usePassword, string databasePath) =>
            CreateConnectionString(readOnly, usePassword, databasePath);

        private static string CreateConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            var dateFormat = (SQLiteDateFormats) Enum.Parse(typeof(SQLiteDateFormats), "ISO8601");
            // FailIfMissing makes opening a missing file fail rather than create an empty
            // database, and DefaultTimeout is one second. Dates use ISO8601 text read as UTC, and
            // a password is set only when usePassword is true; otherwise it is null.
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = databasePath,
                DateTimeFormat = dateFormat,
                ReadOnly = readOnly,
                Password = usePassword ? "<database-password>" : null,
                FailIfMissing = true,
                DefaultTimeout = 1,
                DateTimeKind = DateTimeKind.Utc
            };
            return builder.ConnectionString;
        }
    }
}
