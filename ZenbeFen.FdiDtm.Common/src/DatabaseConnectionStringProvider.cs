using System;
using System.Data.SQLite;
using ZenbeFen.FdiDtm.Common.Constants;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     The only kind of database supported by iDTM is a SQLite database and the only provider is used in two forms:
    ///     <para />
    ///     1. providing it to access the SQLite database
    ///     <para />
    ///     2. providing it to access the SQLite backup database
    ///     <para />
    ///     Using the backup database with the SQLite provider is simplest for all backup activities.
    /// </summary>
    public static class DatabaseConnectionStringProvider
    {
        #region Static methods

        /// <summary>
        ///     Create the SQLite connection with the correct parameters.
        /// </summary>
        /// <param name="readOnly"></param>
        /// <param name="usePassword"></param>
        /// <param name="databasePath"></param>
        /// <returns></returns>
        public static string GetConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            // Only the path is checked by the builder; an empty or relative path is passed through
            // to SQLite as given.
            return CreateConnectionString(readOnly, usePassword, databasePath);
        }

        private static string CreateConnectionString(bool readOnly, bool usePassword, string databasePath)
        {
            // The format name must match a SQLiteDateFormats member exactly, or Enum.Parse throws
            // on every connection.
            var dateFormat = (SQLiteDateFormats) Enum.Parse(typeof(SQLiteDateFormats),
                DatabaseConstants.SqlDatabaseDateTimeFormat);

            // FailIfMissing makes opening a missing file fail instead of silently creating an
            // empty database. A one second DefaultTimeout makes locked commands fail fast.
            var connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = databasePath,
                DateTimeFormat = dateFormat,
                ReadOnly = readOnly,
                Password = usePassword ? DatabaseConstants.Password : null,
                //the database must exist and the path is correct, otherwise the database is created
                FailIfMissing = true,
                //changing the busy timeout does not fix the lock problem...
                DefaultTimeout = 1,
                DateTimeKind = DateTimeKind.Utc
            };

            return connectionString.ConnectionString;
        }

        #endregion Static methods
    }
}
