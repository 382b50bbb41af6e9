namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    /// <summary>
    /// Settings an engine needs to open the catalogue file.
    /// </summary>
    interface IDbEngineSettings
    {
        bool ReadOnly { get; }

        bool UsePassword { get; }

        /// <summary>
        /// The path to the db3.
        /// </summary>
        string DatabasePath { get; }
    }
}
