/*
 * Holds the settings a database engine is built from: the database path, resolved once from the
 * locator when constructed, plus the password and read-only flags passed in.
 */
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10
{
    internal sealed class DbEngineSettings : IDbEngineSettings
    {
        public DbEngineSettings(IDatabaseLocator databaseLocator, bool usePassword, bool readOnly)
        {
            var databasePath = databaseLocator.GetLocation();
            DatabasePath = databasePath;
            UsePassword = usePassword;
            ReadOnly = readOnly;
        }

        public bool ReadOnly { get; }

        public bool UsePassword { get; }

        public string DatabasePath { get; }
    }
}
