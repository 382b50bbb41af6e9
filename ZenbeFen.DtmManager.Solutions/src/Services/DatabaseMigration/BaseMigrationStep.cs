namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    using Interfaces;
    using Interfaces.Services;

    /// <summary>
    /// This abstract class contains common logic needed for many database upgrade steps.
    /// </summary>
    /// <typeparam name="TFrom"></typeparam>
    /// <typeparam name="TTo"></typeparam>
    internal abstract class BaseMigrationStep<TFrom, TTo>
        where TFrom : class, IDatabaseContent
        where TTo : class, IDatabaseContent, new()
    {
        /// <summary>
        /// represents the result of the upgrade steps.
        /// </summary>
        protected TFrom ContentFrom;
        /// <summary>
        /// represents the database content which should be written in the database.
        /// </summary>
        protected TTo ContentTo;

        /// <summary>
        /// When overwritten by implementing classes performs the actual upgrade step.
        /// You can use ContentFrom to access the result of the read method,
        /// and ContentTo to write your upgrade result.
        /// </summary>
        protected abstract void UpgradeContent();

        /// <summary>
        /// This method is implementing the upgrade logic for upgrading the database to the next version.
        /// It is only reading from it's argument previousDatabaseContent, and is writing to the return instance.
        /// </summary>
        /// <param name="previousDatabaseContent">The database to read from.</param>
        /// <returns>The database to write to.</returns>
        public IDatabaseContent Upgrade(IDatabaseContent previousDatabaseContent)
        {
            // The "as" cast yields null when the given content is not a TFrom, so a step wired
            // with the wrong predecessor only fails later inside UpgradeContent.
            ContentFrom = previousDatabaseContent as TFrom;
            // A fresh TTo is created on every call, which is why TTo needs the new() constraint
            // and why nothing from an earlier call leaks into the result.
            ContentTo = new TTo();
            // UpgradeContent must run after both fields are set, because the mapping methods read
            // ContentFrom and fill ContentTo.
            UpgradeContent();
            return ContentTo;
        }
    }
}
