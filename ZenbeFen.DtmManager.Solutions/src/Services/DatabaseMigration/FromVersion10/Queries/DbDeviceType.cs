/*
 * Row classes for device type data from a version 10 database. Dapper fills properties by matching
 * column names and aliases, and GetDeviceTypes adds the nested lists afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceClassification
    {
        public long idDeviceClassification { get; set; }

        public string DeviceClassificationName { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbDeviceType
    {
        public int idDeviceType { get; set; }

        public int DeviceTypeCode { get; set; }

        /// <summary>
        /// Rebuilt with Profibus as protocol when a PROFIBUS interface is found, then copied onto
        /// each revision.
        /// </summary>
        public string DeviceTypeGuid { get; set; }

        public string DeviceTypeName { get; set; }

        public DateTime DeviceTypeDate { get; set; }

        public string DeploymentLocation { get; set; }

        public string EddFilePath { get; set; }

        public int ManufacturerCode { get; set; }

        public string ManufacturerName { get; set; }

        public string DeviceClassificationName { get; set; }

        public int idPackage { get; set; }

        public string PackageGuid { get; set; }

        public string PackageVersion { get; set; }

        /// <summary>
        /// Read from the protocol joined through the manufacturer, then overwritten for PROFIBUS
        /// devices.
        /// </summary>
        public int idProtocol { get; set; }

        public string LicenseSignature { get; set; }

        public DateTime? NotMaintained { get; set; }

        /// <summary>
        /// Null when the LEFT JOIN finds no wildcard license row.
        /// </summary>
        public DateTime? LicenseWildcardAssigned { get; set; }

        /// <summary>
        /// Not selected by GetDeviceTypes, so it stays 0 there.
        /// </summary>
        public long idLicenseDeviceType { get; set; }

        /// <summary>
        /// Not a column: the total wildcard license row count, the same for every device type.
        /// </summary>
        public int LicenseWildcardCount { get; set; }
    
        /// <summary>
        /// Assigned only when revision rows exist for this idDeviceType.
        /// </summary>
        public IEnumerable<DbDeviceRevision> DeviceRevisions { get; set; }

        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }
    }

    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceManufacturer
    {
        public long idManufacturer { get; set; }

        public string ManufacturerCode { get; set; }

        public string ManufacturerName { get; set; }

        public int idProtocol { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }

        public string DeviceRevision { get; set; }

        public string DeviceTypeGuid { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbCommunicationInterface
    {
        /// <summary>
        /// GetDeviceTypes fills only idDeviceType, CommunicationProfileName and Version.
        /// </summary>
        public int idCommunicationInterface { get; set; }

        public int idDeviceType { get; set; }

        public int idCommunicationProfile { get; set; }

        public string Version { get; set; }

        public string CommunicationProfileName { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbCommunicationProfile
    {
        public int idCommunicationProfile { get; set; }

        public int idProtocol { get; set; }

        public string CommunicationProfileName { get; set; }
    }
}
