/*
 * Holds the version 1.2 table contents as FromVersion12 query objects. The 1.0 step starts from an
 * empty instance and fills each property with newly built lists or objects.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    class DatabaseContentV12 : IDatabaseContent
    {
        public IEnumerable<DbPackage> Packages { get; set; }
        public IEnumerable<DbDocument> Documents { get; set; }
        public IEnumerable<DbDeviceType> DeviceTypes { get; set; }
        public IEnumerable<DbUip> Uips { get; set; }
        public DbWildcardLicense WildcardLicense { get; set; }
        public DbLicenses Licenses { get; set; }
        public IEnumerable<DbOption> Options { get; set; }
    }
}
