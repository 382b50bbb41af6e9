/*
 * Plain property classes that carry rows read from the DTM database between the database engine
 * and the commands; they hold no logic. Fields prefixed with id are integer keys, and several
 * classes repeat the same key name, such as idDeviceType or idPackage. Classes marked internal are
 * visible only within their own assembly.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.iDtm.Database.DbTypes
{
    /// <summary>
    /// Holds an assembly's name, public key token, version strings and file path. Versions are kept
    /// as strings, with the major version in its own field.
    /// </summary>
    public sealed class DbAssembly
    {
        public int idAssembly { get; set; }
        public string AssemblyName { get; set; }
        public string AssemblyPublicKeyToken { get; set; }
        public string AssemblyVersion { get; set; }
        public string AssemblyMajorVersion { get; set; }
        public string AssemblyFilePath { get; set; }
    }

    public sealed class DbCommunicationInterface
    {
        public int idDeviceType { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }

    internal sealed class DbCommunicationProfile
    {
        public int idCommunicationProfile { get; set; }
        public int idProtocol { get; set; }
        public string CommunicationProfileName { get; set; }
    }

    internal sealed class DbDeviceClassification
    {
        public int idDeviceClassification { get; set; }
        public string DeviceClassificationName { get; set; }
    }

    internal sealed class DbDeviceManufacturer
    {
        public int idManufacturer { get; set; }
        public int ManufacturerCode { get; set; }
        public int idProtocol { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerContact { get; set; }
        public string ManufacturerUrl { get; set; }
    }

    /// <summary>
    /// One row per revision. A device type carries a list of these, and each repeats its
    /// idDeviceType.
    /// </summary>
    public sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }
        public string DeviceRevision { get; set; }
    }

    /// <summary>
    /// The detailed listing casts idDocumentType and DocumentSource to the DocumentType and
    /// DocumentSource enums and prints their names.
    /// </summary>
    public sealed class DbDocument
    {
        public int idDocument { get; set; }
        public int idPackage { get; set; }
        public int idDocumentType { get; set; }
        public string DocumentGuid { get; set; }
        public string DocumentFilePath { get; set; }
        public int DocumentSource { get; set; }
    }

    /// <summary>
    /// Combines a device type with its manufacturer, package and protocol data. The detailed
    /// listing converts ManufacturerCode and DeviceTypeCode to strings and passes the other text
    /// fields through unchanged.
    /// </summary>
    public sealed class DbDeviceType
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
        /// <summary>
        /// May be null. The detailed listing checks for that and joins the DeviceRevision values
        /// with commas.
        /// </summary>
        public List<DbDeviceRevision> DeviceRevisions { get; set; }
        public List<DbDocument> Documents { get; set; }
        public IEnumerable<DbCommunicationInterface> CommunicationInterfaces { get; set; }
        /// <summary>
        /// The detailed listing passes this key to DbEngine.GetDocuments to fetch the device type's
        /// documents.
        /// </summary>
        public int idPackage { get; set; }
        public List<DbSupportedUip> SupportedUips { get; set; }
    }

    internal sealed class DbOption
    {
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
    }

    /// <summary>
    /// The signature and certificate status are stored as plain integers, and the import time as a
    /// DateTime.
    /// </summary>
    public sealed class DbPackage
    {
        public int idPackage { get; set; }
        public int idPackageType { get; set; }
        public string FdiTechVersion { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
        public string PackageMajorVersion { get; set; }
        public string PackageFileName { get; set; }
        public DateTime Imported { get; set; }
        public int SignatureStatus { get; set; }
        public int CertificateStatus { get; set; }
    }

    internal sealed class DbPackageException
    {
        public string PackageGuid { get; set; }
        public int ExceptionType { get; set; }
    }

    internal sealed class DbPackageType
    {
        public int idPackageType { get; set; }
        public string PackageTypeName { get; set; }
    }

    public sealed class DbSupportedUip
    {
        public int idDeviceType { get; set; }
        public string UipGuid { get; set; }
        public string Name { get; set; }
        public int Optional { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Holds a key string with one culture's text, combining fields also found in DbTranslationKey
    /// and DbTranslationText.
    /// </summary>
    public sealed class DbTranslation
    {
        public int idTranslationKey { get; set; }
        public string Key { get; set; }
        public string Culture { get; set; }
        public string Text { get; set; }
    }

    public sealed class DbTranslationKey
    {
        public int idTranslationKey { get; set; }
        public string Key { get; set; }
        public string Tags { get; set; }
    }

    public sealed class DbTranslationText
    {
        public int idTranslationKey { get; set; }
        public string Culture { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The detailed listing copies six of these fields into JsonUipInfo: CPU architecture, FDI
    /// technology version, GUID, style, system label and version.
    /// </summary>
    public sealed class DbUipInformation
    {
        public int idUip { get; set; }
        public string UipGuid { get; set; }
        public string UipSystemLabel { get; set; }
        public string UipStyle { get; set; }
        public string UipVersion { get; set; }
        public string UipMajorVersion { get; set; }
        public string FdiTechVersion { get; set; }
        public string CpuArchitecture { get; set; }
        public int idAssembly { get; set; }
        public int idPackage { get; set; }
        public string AssemblyFilePath { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no restriction date.
        /// </summary>
        public DateTime? Restricted { get; set; }
        public int idRuntime { get; set; }
        public string RuntimeName { get; set; }
        public string Information { get; set; }
    }
}
