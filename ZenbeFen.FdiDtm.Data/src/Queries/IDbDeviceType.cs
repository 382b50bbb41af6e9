/*
 * Contract for device type rows that DbDeviceType implements: the scalar columns read by the
 * device type queries and the revision and interface collections, but not idPackage or Documents.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal interface IDbDeviceType 
    {
        int idDeviceType { get; set; }

        int ManufacturerCode { get; set; }

        string ManufacturerName { get; set; }

        string ManufacturerContact { get; set; }

        string ManufacturerUrl { get; set; }

        int DeviceTypeCode { get; set; }

        string DeviceTypeGuid { get; set; }

        string DeviceTypeName { get; set; }

        DateTime DeviceTypeDate { get; set; }

        string DeviceClassificationName { get; set; }

        string DeploymentLocation { get; set; }


        string EddFilePath { get; set; }

        string PackageVersion { get; set; }

        string FdiTechVersion { get; set; }

        string PackageFileName { get; set; }

        string ProtocolName { get; set; }

        /// <summary>
        /// Null after GetDeviceTypes when the device type has no revision rows, empty after
        /// GetDeviceType.
        /// </summary>
        IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }

        /// <summary>
        /// Null after GetDeviceTypes when the device type has no interface rows, empty after
        /// GetDeviceType.
        /// </summary>
        IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }
    }
}
