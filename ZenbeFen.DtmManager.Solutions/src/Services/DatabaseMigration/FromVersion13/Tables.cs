/*
 * Holds database table and column names as string constants, with one nested static class per
 * table holding a TableName field and one field per column. Most values come from nameof, so each
 * string equals its field's own name. A few are literals, where the column name differs in case
 * from the field name or is shared with another table. Keys and links follow the pattern id plus
 * table name, so tables connect through equal column names, such as idDeviceType in DeviceType,
 * CommunicationInterface, Uip and WildcardLicense.
 */
namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13
{
    public static class Tables
    {
        /// <summary>
        /// Option is the only table whose TableName is a literal, giving the same "Option" text
        /// that nameof would; its rows hold a name and a value.
        /// </summary>
        public static class Option
        {
            public static readonly string TableName = "Option";
            public static readonly string OptionName = nameof(OptionName);
            public static readonly string OptionValue = nameof(OptionValue);
        }

        /// <summary>
        /// Inside each nested class, nameof of the class name resolves to that class, so TableName
        /// here is "Assembly". The assembly name, public key token, version and major version each
        /// have their own column.
        /// </summary>
        public static class Assembly
        {
            public static readonly string TableName = nameof(Assembly);
            public static readonly string idAssembly = nameof(idAssembly);
            public static readonly string AssemblyName = nameof(AssemblyName);
            public static readonly string AssemblyPublicKeyToken = nameof(AssemblyPublicKeyToken);
            public static readonly string AssemblyVersion = nameof(AssemblyVersion);
            public static readonly string AssemblyMajorVersion = nameof(AssemblyMajorVersion);
            public static readonly string AssemblyFilePath = nameof(AssemblyFilePath);
        }

        /// <summary>
        /// Refers to a device type and a communication profile by their id columns and stores the
        /// version as text; nameof(Version) resolves to this class's own field, giving "Version".
        /// </summary>
        public static class CommunicationInterface
        {
            public static readonly string TableName = nameof(CommunicationInterface);
            public static readonly string idCommunicationInterface = nameof(idCommunicationInterface);
            public static readonly string Version = nameof(Version);
            public static readonly string idDeviceType = nameof(idDeviceType);
            public static readonly string idCommunicationProfile = nameof(idCommunicationProfile);
        }

        /// <summary>
        /// Each profile refers to a protocol through idProtocol, the same column name used by
        /// DeviceManufacturer and the license tables.
        /// </summary>
        public static class CommunicationProfile
        {
            public static readonly string TableName = nameof(CommunicationProfile);
            public static readonly string idCommunicationProfile = nameof(idCommunicationProfile);
            public static readonly string CommunicationProfileName = nameof(CommunicationProfileName);
            public static readonly string idProtocol = nameof(idProtocol);
        }

        public static class DeviceClassification
        {
            public static readonly string TableName = nameof(DeviceClassification);
            public static readonly string idDeviceClassification = nameof(idDeviceClassification);
            public static readonly string DeviceClassificationName = nameof(DeviceClassificationName);
        }

        /// <summary>
        /// Besides its own key, a device type row refers to manufacturer, classification, license
        /// device type and package rows through their id columns.
        /// </summary>
        public static class DeviceType
        {
            public static readonly string TableName = nameof(DeviceType);
            public static readonly string idDeviceType = nameof(idDeviceType);
            public static readonly string idManufacturer = nameof(idManufacturer);
            public static readonly string DeviceTypeCode = nameof(DeviceTypeCode);
            public static readonly string DeviceTypeGuid = nameof(DeviceTypeGuid);
            public static readonly string DeviceTypeName = nameof(DeviceTypeName);
            public static readonly string DeviceTypeDate = nameof(DeviceTypeDate);
            public static readonly string DeploymentLocation = nameof(DeploymentLocation);
            public static readonly string EddFilePath = nameof(EddFilePath);
            public static readonly string idDeviceClassification = nameof(idDeviceClassification);
            public static readonly string idLicenseDeviceType = nameof(idLicenseDeviceType);
            public static readonly string idPackage = nameof(idPackage);
        }

        public static class DeviceTypeDocument
        {
            public static readonly string TableName = nameof(DeviceTypeDocument);
            public static readonly string idDeviceType = nameof(idDeviceType);
            /// <summary>
            /// This literal holds "IdDocument" with a capital I, unlike the field name and unlike
            /// Document.idDocument, so an exact-case comparison of column names sees two different
            /// strings.
            /// </summary>
            public static readonly string idDocument = "IdDocument";
        }

        public static class DeviceTypeRevision
        {
            public static readonly string TableName = nameof(DeviceTypeRevision);
            /// <summary>
            /// nameof(DeviceTypeRevision) resolves to the enclosing class, so this column string is
            /// "DeviceTypeRevision", not the field's own name.
            /// </summary>
            public static readonly string DeviceTypeRevisionCode = nameof(DeviceTypeRevision);
            public static readonly string idDeviceType = nameof(idDeviceType);
        }

        /// <summary>
        /// Keyed by idManufacturer, the same column name that DeviceType uses to point here; it
        /// also refers to a protocol.
        /// </summary>
        public static class DeviceManufacturer
        {
            public static readonly string TableName = nameof(DeviceManufacturer);
            public static readonly string idManufacturer = nameof(idManufacturer);
            public static readonly string ManufacturerCode = nameof(ManufacturerCode);
            public static readonly string ManufacturerName = nameof(ManufacturerName);
            public static readonly string ManufacturerUrl = nameof(ManufacturerUrl);
            public static readonly string ManufacturerContact = nameof(ManufacturerContact);
            public static readonly string idProtocol = nameof(idProtocol);
        }

        /// <summary>
        /// Each document belongs to a package and a document type and carries its own DocumentGuid
        /// beside the key.
        /// </summary>
        public static class Document
        {
            public static readonly string TableName = nameof(Document);
            public static readonly string idDocument = nameof(idDocument);
            public static readonly string idPackage = nameof(idPackage);
            public static readonly string idDocumentType = nameof(idDocumentType);
            public static readonly string DocumentGuid = nameof(DocumentGuid);
            public static readonly string DocumentFilePath = nameof(DocumentFilePath);
        }

        /// <summary>
        /// The type name is stored as text next to an Action column.
        /// </summary>
        public static class DocumentType
        {
            public static readonly string TableName = nameof(DocumentType);
            public static readonly string idDocumentType = nameof(idDocumentType);
            public static readonly string DocumentTypeName = nameof(DocumentTypeName);
            public static readonly string Action = nameof(Action);
        }

        /// <summary>
        /// Version text and major version are separate columns, as in Assembly and Uip;
        /// idPackageType points to PackageType.
        /// </summary>
        public static class Package
        {
            public static readonly string TableName = nameof(Package);
            public static readonly string idPackage = nameof(idPackage);
            public static readonly string PackageGuid = nameof(PackageGuid);
            public static readonly string PackageVersion = nameof(PackageVersion);
            public static readonly string PackageMajorVersion = nameof(PackageMajorVersion);
            public static readonly string PackageFileName = nameof(PackageFileName);
            public static readonly string Imported = nameof(Imported);
            public static readonly string SignatureStatus = nameof(SignatureStatus);
            public static readonly string CertificateStatus = nameof(CertificateStatus);
            public static readonly string idPackageType = nameof(idPackageType);
            public static readonly string FdiTechVersion = nameof(FdiTechVersion);
        }

        public static class PackageType
        {
            public static readonly string TableName = nameof(PackageType);
            public static readonly string idPackageType = nameof(idPackageType);
            public static readonly string PackageTypeName = nameof(PackageTypeName);
        }

        public static class TranslationText
        {
            public static readonly string TableName = nameof(TranslationText);
            /// <summary>
            /// Reading TranslationKey.IdTranslationKey here runs TranslationKey's static
            /// initialization first, so this field gets "idTranslationKey" rather than null.
            /// </summary>
            public static readonly string IdTranslationKey = Tables.TranslationKey.IdTranslationKey;
            public static readonly string Culture = nameof(Culture);
            public static readonly string Text = nameof(Text);
        }

        public static class TranslationKey
        {
            public static readonly string TableName = nameof(TranslationKey);
            /// <summary>
            /// This literal keeps the column's lowercase id while the field name starts with a
            /// capital; nameof would give "IdTranslationKey".
            /// </summary>
            public static readonly string IdTranslationKey = "idTranslationKey";
            public static readonly string Key = nameof(Key);
            public static readonly string Tags = nameof(Tags);
        }

        /// <summary>
        /// Besides its key and GUID, a UIP row refers to an assembly, device type, package and
        /// runtime, and stores style, system label, restriction, versions and CPU architecture.
        /// </summary>
        public static class Uip
        {
            public static readonly string TableName = nameof(Uip);
            public static readonly string idUip = nameof(idUip);
            public static readonly string UipGuid = nameof(UipGuid);
            public static readonly string UipSystemLabel = nameof(UipSystemLabel);
            public static readonly string UipStyle = nameof(UipStyle);
            public static readonly string Restricted = nameof(Restricted);
            public static readonly string idAssembly = nameof(idAssembly);
            public static readonly string idDeviceType = nameof(idDeviceType);
            public static readonly string idPackage = nameof(idPackage);
            public static readonly string UipVersion = nameof(UipVersion);
            public static readonly string UipMajorVersion = nameof(UipMajorVersion);
            public static readonly string FdiTechVersion = nameof(FdiTechVersion);
            public static readonly string CpuArchitecture = nameof(CpuArchitecture);
            public static readonly string idRuntime = nameof(idRuntime);
        }

        /// <summary>
        /// Holds one row per device type key with an Assigned value.
        /// </summary>
        public static class WildcardLicense
        {
            public static readonly string TableName = nameof(WildcardLicense);
            public static readonly string idDeviceType = nameof(idDeviceType);
            public static readonly string Assigned = nameof(Assigned);
        }

        public static class License
        {
            public static readonly string TableName = nameof(License);
            /// <summary>
            /// This literal keeps the lowercase "idLicense" column name for a field spelled with a
            /// capital, as the other Id literals in the license and protocol tables do.
            /// </summary>
            public static readonly string IdLicense = "idLicense";
            public static readonly string Version = nameof(Version);
            public static readonly string Published = nameof(Published);
            public static readonly string Imported = nameof(Imported);
        }

        public static class LicenseDeviceType
        {
            public static readonly string TableName = nameof(LicenseDeviceType);
            /// <summary>
            /// Both keys are literals with a lowercase id, so the manufacturer link matches
            /// idLicenseManufacturer in LicenseManufacturer exactly.
            /// </summary>
            public static readonly string IdLicenseDeviceType = "idLicenseDeviceType";
            public static readonly string IdLicenseManufacturer = "idLicenseManufacturer";
            public static readonly string DeviceTypeCode = nameof(DeviceTypeCode);
            public static readonly string Published = nameof(Published);
            public static readonly string DeviceTypeName = nameof(DeviceTypeName);
            public static readonly string DeviceClassification = nameof(DeviceClassification);
            public static readonly string Signature = nameof(Signature);
            public static readonly string NotMaintained = nameof(NotMaintained);
        }

        public static class LicenseManufacturer
        {
            public static readonly string TableName = nameof(LicenseManufacturer);
            public static readonly string idLicenseManufacturer = nameof(idLicenseManufacturer);
            public static readonly string ManufacturerCode = nameof(ManufacturerCode);
            /// <summary>
            /// This field and Protocol.IdProtocol both hold "idProtocol", so the link and the key
            /// it points to share one name.
            /// </summary>
            public static readonly string IdProtocol = "idProtocol";
            public static readonly string ManufacturerName = nameof(ManufacturerName);
        }

        public static class Protocol
        {
            public static readonly string TableName = nameof(Protocol);
            public static readonly string IdProtocol = "idProtocol";
            public static readonly string ProtocolName = nameof(ProtocolName);
            public static readonly string ProtocolLogo = nameof(ProtocolLogo);
        }

        /// <summary>
        /// Each runtime is a key and a name, referred to from Uip through idRuntime.
        /// </summary>
        public static class Runtime
        {
            public static readonly string TableName = nameof(Runtime);
            public static readonly string idRuntime = nameof(idRuntime);
            public static readonly string RuntimeName = nameof(RuntimeName);
        }
    }
}
