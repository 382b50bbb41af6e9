/*
 * Holds database connection settings, fixed at construction to writable access with password use
 * enabled.
 */
namespace ZenbeFen.iDtm.Database
{
    public sealed class DbEngineSettings
    {
        public DbEngineSettings(string databasePath)
        {
            this.DatabasePath = databasePath;
            this.ReadOnly = false;
            this.UsePassword = true;
        }

        public bool ReadOnly { get; }
        public bool UsePassword { get; }
        public string DatabasePath { get; }
    }
}
