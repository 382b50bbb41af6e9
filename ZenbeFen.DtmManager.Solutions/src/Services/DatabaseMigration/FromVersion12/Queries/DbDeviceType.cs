/*
 * Flattened device type row built by GetDeviceTypes. It holds the device type's own columns plus
 * values joined from the manufacturer, classification, package, protocol and license tables. Child
 * collections are attached in memory after the query.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
 
namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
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
        public string DeviceClassificationName { get; set; }

        //Package
        public int idPackage { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }

        public int idProtocol { get; set; }

        //License
        public string LicenseSignature { get; set; }
        /// <summary>
        /// Nullable because these values come from LEFT JOINs that may find no license or wildcard
        /// row.
        /// </summary>
        public DateTime? NotMaintained { get; set; }
        public DateTime? LicenseWildcardAssigned { get; set; }
        public long idLicenseDeviceType { get; set; }
        /// <summary>
        /// Set in code to the table-wide wildcard count; it is not read from a column.
        /// </summary>
        public int LicenseWildcardCount { get; set; }

        /// <summary>
        /// Both collections stay null when the device type has no matching child rows.
        /// </summary>
        public IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }
        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }
    }
}
