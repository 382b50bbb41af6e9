/*
 * Property bag for one device type row with no logic of its own; besides the device type's columns
 * it carries manufacturer, package, protocol and license values, and holds revisions and
 * communication interfaces as collections of the other row classes.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "DeviceType" table.
    /// </summary>
    internal sealed class DbDeviceType
    {
        public int idDeviceType { get; set; }

        public int ManufacturerCode { get; set; }

        public string ManufacturerName { get; set; }

        public string ManufacturerContact { get; set; }

        public string ManufacturerUrl { get; set; }

        public int DeviceTypeCode { get; set; }

        public string DeviceTypeGuid { get; set; }

        public string DeviceTypeName { get; set; }

        public DateTime DeviceTypeDate { get; set; }

        public string DeviceClassificationName { get; set; }

        public string DeploymentLocation { get; set; }

        public string EddFilePath { get; set; }

        public string PackageVersion { get; set; }

        public string PackageGuid { get; set; }

        public string FdiTechVersion { get; set; }

        public string PackageFileName { get; set; }

        public string ProtocolName { get; set; }

        public string LicenseSignature { get; set; }

        /// <summary>
        /// Nullable, so it can stay empty; DeviceTypeDate is a plain DateTime and is
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime? NotMaintained { get; set; }

        public DateTime? LicenseWildcardAssigned { get; set; }

        public int LicenseWildcardCount { get; set; }

        /// <summary>
        /// Not created by the class; stays null until assigned, as does CommunicationInterfaces.
        /// </summary>
        public List<DbDeviceRevision> DeviceRevisions { get; set; }

        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }

        public int idPackage { get; set; }
    }
}
