/*
 * Holds the settings a database engine is built from: the database path is resolved from the
 * locator once, at construction, and the password and read-only flags are kept exactly as passed.
 */
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12
{
    internal sealed class DbEngineSettings : IDbEngineSettings
    {
        public DbEngineSettings(IDatabaseLocator databaseLocator, bool usePassword, bool readOnly)
        {
            var location = databaseLocator.GetLocation();

            DatabasePath = location;
            UsePassword = usePassword;
            ReadOnly = readOnly;
        }

        public bool ReadOnly { get; }
        public bool UsePassword { get; }
        public string DatabasePath { get; }
    }
}
