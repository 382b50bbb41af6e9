/*
 * Builds a SQLite connection string from a read-only flag, a password choice and a file path, and
 * fixes date handling to ISO 8601 text in UTC.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;


namespace ZenbeFen.FdiDtm.Common
{
    // SQLite supports several DateTime formats: https://system.data.sqlite.org/index.html/doc/trunk/www/formatting.wiki

    public static class DatabaseConnectionStringProvider
    {
        public static string GetConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            return CreateConnectionString(readOnly, usePassword, databasePath);
        }


        #region Private functions

        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "Dynamic SQL actually.")]
        private static string CreateConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            // Parses the enum's own name back through Enum.Parse, so the value is always ISO8601,
            // the same as DbEngine.SqlDatabaseDateTimeFormat.
            SQLiteDateFormats dateTimeFormat = (SQLiteDateFormats)Enum.Parse(typeof(SQLiteDateFormats), SQLiteDateFormats.ISO8601.ToString()); // No other options yet.

            // FailIfMissing makes opening throw instead of creating an empty file, DefaultTimeout
            // is one second, and DateTimeKind marks DateTime values read back as UTC. A password
            // is set only when usePassword is true.
            var connectionStringBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = databasePath,
                DateTimeFormat = dateTimeFormat,
                ReadOnly = readOnly,
                Password = usePassword ? "<DATABASE_PASSWORD>" : null,
                FailIfMissing = true,
                DefaultTimeout = 1,
                DateTimeKind = DateTimeKind.Utc // https://msdn.microsoft.com/en-us/library/ms131044.aspx
            };

            return connectionStringBuilder.ConnectionString;
        }

        #endregion
    }
}
