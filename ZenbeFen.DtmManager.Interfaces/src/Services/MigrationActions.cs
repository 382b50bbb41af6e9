/*
 * Flags that select migration work.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;

    [Flags]
    public enum MigrationActions
    {
        UpgradeDatabase = 1,
        ImportPackagesAndLicenses = 2,

        /// <summary>
        /// CopyResources is another name for 2, and Migrate is 1 | 2 = 3, which is both actions.
        /// </summary>
        CopyResources = ImportPackagesAndLicenses,
        Migrate = UpgradeDatabase | ImportPackagesAndLicenses
    }
}
