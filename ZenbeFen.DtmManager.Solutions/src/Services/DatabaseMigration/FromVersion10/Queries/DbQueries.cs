/*
 * Hold the rows read from a version 1.0 catalogue database, one class for each result shape. They
 * carry data only and have no behaviour.
 */
using System;
using System.Reflection;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries
{
    // Rows of a version 1.0 database, the columns DbV10Engine selects (same shapes as the 1.2 queries).

    [Obfuscation(Exclude = true)]
    internal sealed class DbPackage
    {
        /// <summary>
        /// The package's numeric key; DbUip refers to its package through PackageGuid and
        /// PackageVersion instead.
        /// </summary>
        public int idPackage { get; set; }
        public int idPackageType { get; set; }
        public string PackageFileName { get; set; }
        public string FdiTechVersion { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
        public int PackageMajorVersion { get; set; }
        public DateTime Imported { get; set; }
        /// <summary>
        /// Both statuses are typed as the transfer-object enums rather than raw numbers.
        /// </summary>
        public SignatureStatus SignatureStatus { get; set; }
        public CertificateStatus CertificateStatus { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbUip
    {
        public string UipGuid { get; set; }
        public string UipSystemLabel { get; set; }
        public string UipStyle { get; set; }
        public string UipVersion { get; set; }
        public int UipMajorVersion { get; set; }
        public string FdiTechVersion { get; set; }
        public string CpuArchitecture { get; set; }
        /// <summary>
        /// Nullable, so a row without a value in this column stays null.
        /// </summary>
        public DateTime? Restricted { get; set; }
        public string RuntimeName { get; set; }
        public string AssemblyName { get; set; }
        public string AssemblyPublicKeyToken { get; set; }
        public string AssemblyVersion { get; set; }
        /// <summary>
        /// Text here, while UipMajorVersion and PackageMajorVersion are int.
        /// </summary>
        public string AssemblyMajorVersion { get; set; }
        public string AssemblyFilePath { get; set; }
        /// <summary>
        /// This pair carries the same two values as PackageGuid and PackageVersion of DbPackage.
        /// </summary>
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbWildcardLicense
    {
        /// <summary>
        /// Names one device type by both its numeric id and its Guid, together with the time the
        /// wildcard was assigned.
        /// </summary>
        public int idDeviceType { get; set; }
        public string DeviceTypeGuid { get; set; }
        public DateTime Assigned { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbOption
    {
        /// <summary>
        /// Options are name-value text pairs, and any typing of the value is left to whoever reads
        /// them.
        /// </summary>
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenseDeviceType
    {
        /// <summary>
        /// The licence row ids are text, unlike the int ids of packages and wildcard device types.
        /// </summary>
        public string idLicenseDeviceType { get; set; }
        public string idLicenseManufacturer { get; set; }
        public int IdProtocol { get; set; }
        public int ManufacturerCode { get; set; }
        public int DeviceTypeCode { get; set; }
        public DateTime Published { get; set; }
        /// <summary>
        /// Nullable here, while the licence reader's RegisteredDeviceType stores default(DateTime)
        /// for the same absence.
        /// </summary>
        public DateTime? NotMaintained { get; set; }
        public string DeviceTypeName { get; set; }
        public string DeviceClassification { get; set; }
        public string Signature { get; set; }
    }
}
