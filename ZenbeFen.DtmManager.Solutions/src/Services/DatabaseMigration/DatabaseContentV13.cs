/*
 * Holds version 1.3 table contents as FromVersion13 query objects. Unlike the 1.0 and 1.2 holders,
 * its table groups are typed as ICollection, so callers can count entries and add to them.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    class DatabaseContentV13 : IDatabaseContent
    {
        public ICollection<DbPackage> Packages { get; set; }
        public ICollection<DbDocument> Documents { get; set; }
        public ICollection<DbDeviceType> DeviceTypes { get; set; }
        public ICollection<DbUip> Uips { get; set; }
        public DbWildcardLicense WildcardLicense { get; set; }
        public DbLicenses Licenses { get; set; }
        public ICollection<DbOption> Options { get; set; }
    }
}
