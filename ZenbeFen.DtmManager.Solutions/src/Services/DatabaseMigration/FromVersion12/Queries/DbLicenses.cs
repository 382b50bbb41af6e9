/*
 * Bundles the three license lists that GetLicenses fills one after another. Each list stays null
 * until that method sets it.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenses
    {
        public List<DbLicense> Licenses { get; set; }

        public List<DbLicenseManufacturer> LicenseManufacturers { get; set; }

        public List<DbLicenseDeviceType> LicenseDeviceTypes { get; set; }
    }
}
