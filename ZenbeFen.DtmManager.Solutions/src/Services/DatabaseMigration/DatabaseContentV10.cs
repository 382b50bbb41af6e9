/*
 * Holds the tables read from a version 1.0 database as query objects from the FromVersion10
 * namespace. The 1.0 migration step fills it in ReadDatabase, and Upgrade later reads it back as
 * ContentFrom.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    class DatabaseContentV10 : IDatabaseContent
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
