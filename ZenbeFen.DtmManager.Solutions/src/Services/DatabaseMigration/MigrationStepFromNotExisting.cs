/*
 * Marks the step from version 0.0 to 1.0. ReadDatabase returns null and Upgrade hands its argument
 * back unchanged, so this step reads and converts no content.
 */
using System;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    internal class MigrationStepFromNotExisting : IMigrationServiceStep
    {
        #region constants
        /// <summary>
        /// Returned unchanged as ImportPackageDirectory; nothing here parses the string.
        /// </summary>
        private const string RelativePathToPackages = @"2987B539-9CDD-45F6-81B2-D87C1FFFD6A1";
        #endregion
        #region IMigrationServiceStep interface implementations

        public Version SourceDbVersion => new Version(0, 0);
        public Version TargetDbVersion => new Version(1, 0);
        public string ImportPackageDirectory => RelativePathToPackages;
        public IDatabaseContent ReadDatabase()
        {
            return null;
        }

        public IDatabaseContent Upgrade(IDatabaseContent previousDatabaseContent)
        {
            return previousDatabaseContent;
        }
        #endregion
    }
}
