/*
 * Immutable settings holder: the constructor asks the locator for the database location once, then
 * stores it with the password and read-only flags, which the getters return unchanged.
 */
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13
{
    internal sealed class DbEngineSettings : IDbEngineSettings
    {
        public DbEngineSettings(IDatabaseLocator databaseLocator, bool usePassword, bool readOnly)
        {
            var DatabasePath = databaseLocator.GetLocation();
            this.DatabasePath = DatabasePath;
            this.UsePassword = usePassword;
            this.ReadOnly = readOnly;
        }
        public bool ReadOnly { get; }
        public bool UsePassword { get; }
        public string DatabasePath { get; }
    }
}
