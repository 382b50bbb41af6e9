/*
 * Holds one device type row joined with its manufacturer, package, protocol and classification,
 * plus child collections that DbEngine fills after reading the main row.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbDeviceType : IDbDeviceType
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

         /// <summary>
         /// Selected only by GetDeviceType; GetDeviceTypes leaves it null.
         /// </summary>
         public string FdiTechVersion { get; set; }

        public string PackageFileName { get; set; }

        public string ProtocolName { get; set; }

        /// <summary>
        /// Selected only by GetDeviceType; GetDeviceTypes leaves it 0.
        /// </summary>
        public int idPackage { get; set; }

        public IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }

        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }

        /// <summary>
        /// Filled only by GetDeviceType, from the documents sharing this device type's idPackage.
        /// </summary>
        public IEnumerable<DbDocument> Documents { get; set; }
    }
}
