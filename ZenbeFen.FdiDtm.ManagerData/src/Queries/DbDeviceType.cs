/*
 * Holds one device type row that Dapper maps from column names and aliases, plus members that
 * DbEngine fills afterwards from separate result sets.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;
using System;
using System.Collections.Generic;


namespace ZenbeFen.FdiDtm.ManagerData.Queries
{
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

        public string FdiTechVersion { get; set; }

        public string PackageFileName { get; set; }

        public string ProtocolName { get; set; }

        public string LicenseSignature { get; set; }

        /// <summary>
        /// Nullable because this value and LicenseWildcardAssigned come through LEFT JOINs and are
        /// null when no license row matches.
        /// </summary>
        public DateTime? NotMaintained { get; set; }

        public DateTime? LicenseWildcardAssigned { get; set; }

        /// <summary>
        /// Not a column: set in code from the row count of the whole WildcardLicense table.
        /// </summary>
        public int LicenseWildcardCount { get; set; }

        /// <summary>
        /// Null from GetDeviceTypes when the device type has no matching rows, and an empty list
        /// from GetDeviceType; the same holds for CommunicationInterfaces.
        /// </summary>
        public IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }

        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }
    }
}
