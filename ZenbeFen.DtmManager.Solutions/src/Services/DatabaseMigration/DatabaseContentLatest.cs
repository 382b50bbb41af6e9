using System;
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option.Columns;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    /// <summary>
    /// This class represents the latest database version. There are no further migration steps needed.
    /// Therefor this is only returned to provide the latest database content instance represented in IDatabaseContent.
    /// </summary>
    internal class DatabaseContentLatest : IDatabaseContent
    {
        /// <summary>
        /// Holds the wildcard license guid as a plain string rather than an object, unlike the
        /// older content classes.
        /// </summary>
        public string WildcardLicenseEddGuid { get; set; }
        public IEnumerable<PackageInfo> Packages { get; set; }
        public IEnumerable<Columns> Options { get; set; }
        public IEnumerable<DtmLicenseV1> Licenses { get; set; }
        /// <summary>
        /// The import dates are kept in dictionaries keyed by the license or package object, so
        /// lookups depend on the equality those types define.
        /// </summary>
        public Dictionary<DtmLicenseV1, DateTime> LicenseImportDate;
        public Dictionary<PackageInfo, DateTime> PackageImportDate;
        /// <summary>
        /// Keyed by string, so a duplicate key cannot be stored twice.
        /// </summary>
        public Dictionary<string, DateTime> UipRestrictions;
    }
}
