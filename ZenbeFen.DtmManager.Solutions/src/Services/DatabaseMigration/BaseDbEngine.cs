/*
 * Opens and closes a SQLite connection whose connection string comes from the injected settings.
 * The open connection is kept in a property for derived engines to use. OpenConnection signals
 * failure through its return value rather than by throwing. CloseConnection disposes the
 * connection and clears it, so calling it twice, or before any open, does nothing.
 */
using System;
using System.Data.SQLite;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    class BaseDbEngine : IDbEngine
    {
        private const string Password = "<database-password>";

        protected IDbEngineSettings Settings { get; }

        protected SQLiteConnection CurrentConnection { get; private set; }

        public BaseDbEngine(IDbEngineSettings settings)
        {
            Settings = settings;
        }

        public bool OpenConnection()
        {
            bool result = true;

            try
            {
                var connectionString = DatabaseConnectionStringProvider.GetConnectionString(Settings.ReadOnly, Settings.UsePassword, Settings.DatabasePath);
                // OpenAndReturn opens the connection at once, so a bad path or connection setting
                // lands in the catch below and gives false, and CurrentConnection keeps its
                // earlier value.
                CurrentConnection = new SQLiteConnection (connectionString).OpenAndReturn();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        public void CloseConnection()
        {
            if (CurrentConnection != null)
            {
                CurrentConnection.Dispose();
                CurrentConnection = null;
            }
        }
    }
}
