/*
 * Carries one joined device type row from GetDeviceTypes, with manufacturer, package, protocol,
 * license and wildcard columns flattened onto one object. It also holds the collections and the
 * count that GetDeviceTypes attaches after the query.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbDeviceType
    {
        public int idDeviceType { get; set; }

        public int DeviceTypeCode { get; set; }

        public string DeviceTypeGuid { get; set; }

        public string DeviceTypeName { get; set; }

        public DateTime DeviceTypeDate { get; set; }

        public string DeploymentLocation { get; set; }

        public string EddFilePath { get; set; }

        public int ManufacturerCode { get; set; }

        public string ManufacturerName { get; set; }

        public string ManufacturerUrl { get; set; }

        public string ManufacturerContact { get; set; }

        public string DeviceClassificationName { get; set; }

        public int idPackage { get; set; }

        public string PackageGuid { get; set; }

        public string PackageVersion { get; set; }

        public int idProtocol { get; set; }

        public string LicenseSignature { get; set; }

        public DateTime? NotMaintained { get; set; }

        /// <summary>
        /// Null when no wildcard row refers to this device type, because the value comes from a
        /// LEFT JOIN.
        /// </summary>
        public DateTime? LicenseWildcardAssigned { get; set; }

        public long idLicenseDeviceType { get; set; }

        /// <summary>
        /// Not a column: GetDeviceTypes sets the same table-wide count on every device type.
        /// </summary>
        public int LicenseWildcardCount { get; set; }

        /// <summary>
        /// Stays null when the device type has no revision rows.
        /// </summary>
        public IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }

        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }

    }
}
