/*
 * Bundles the three lists GetLicenses reads, one per query; the setters let GetLicenses assign
 * each list as soon as its query finishes.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude =true)]
    internal sealed class DbLicenses
    {
        public List<DbLicense> Licenses { get; set; }

        public List<DbLicenseManufacturer> LicenseManufacturers { get; set; }

        public List<DbLicenseDeviceType> LicenseDeviceTypes { get; set; }
    }
}
