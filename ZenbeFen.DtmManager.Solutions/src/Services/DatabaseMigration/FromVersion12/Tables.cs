/*
 * Lists the table and column name strings of the version 12 schema, with one nested static class
 * per table: TableName first, then a field per column. Each entry holds the same string as the
 * same-named entry in FromVersion10.Tables. The two classes are separate, so editing one leaves
 * the other unchanged. Foreign id columns reuse the exact string of the key field in the table
 * they name.
 */
namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12
{
    /// <summary>
    /// Nesting lets several tables expose the same member name, such as idDeviceType in five
    /// classes, without clashing, so callers always write Tables.Table.Column.
    /// </summary>
    public static class Tables
    {
        /// <summary>
        /// Only two columns, so each row pairs one OptionName with one OptionValue.
        /// </summary>
        public static class Option
        {
            public static readonly string TableName = "Option";
            public static readonly string OptionName = "OptionName";
            public static readonly string OptionValue = "OptionValue";
        }

        /// <summary>
        /// idAssembly is the same string as Uip.idAssembly; renaming it here changes only this
        /// field.
        /// </summary>
        public static class Assembly
        {
            public static readonly string TableName = "Assembly";
            public static readonly string idAssembly = "idAssembly";
            public static readonly string AssemblyName = "AssemblyName";
            public static readonly string AssemblyPublicKeyToken = "AssemblyPublicKeyToken";
            public static readonly string AssemblyVersion = "AssemblyVersion";
            public static readonly string AssemblyMajorVersion = "AssemblyMajorVersion";
            public static readonly string AssemblyFilePath = "AssemblyFilePath";
        }

        /// <summary>
        /// Version here and License.Version are both "Version", so a SQL query over both tables
        /// needs a table prefix.
        /// </summary>
        public static class CommunicationInterface
        {
            public static readonly string TableName = "CommunicationInterface";
            public static readonly string idCommunicationInterface = "idCommunicationInterface";
            public static readonly string Version = "Version";
            public static readonly string idDeviceType = "idDeviceType";
            public static readonly string idCommunicationProfile = "idCommunicationProfile";
        }

        public static class CommunicationProfile
        {
            public static readonly string TableName = "CommunicationProfile";
            public static readonly string idCommunicationProfile = "idCommunicationProfile";
            public static readonly string CommunicationProfileName = "CommunicationProfileName";
            public static readonly string idProtocol = "idProtocol";
        }

        /// <summary>
        /// idDeviceClassification matches the DeviceType column of that name; LicenseDeviceType
        /// instead has a column named DeviceClassification, a different string.
        /// </summary>
        public static class DeviceClassification
        {
            public static readonly string TableName = "DeviceClassification";
            public static readonly string idDeviceClassification = "idDeviceClassification";
            public static readonly string DeviceClassificationName = "DeviceClassificationName";
        }

        public static class DeviceType
        {
            public static readonly string TableName = "DeviceType";
            public static readonly string idDeviceType = "idDeviceType";
            public static readonly string idManufacturer = "idManufacturer";
            public static readonly string DeviceTypeCode = "DeviceTypeCode";
            public static readonly string DeviceTypeGuid = "DeviceTypeGuid";
            public static readonly string DeviceTypeName = "DeviceTypeName";
            public static readonly string DeviceTypeDate = "DeviceTypeDate";
            public static readonly string DeploymentLocation = "DeploymentLocation";
            public static readonly string EddFilePath = "EddFilePath";
            public static readonly string idDeviceClassification = "idDeviceClassification";
            /// <summary>
            /// Holds "idLicenseDeviceType", the same string as
            /// LicenseDeviceType.IdLicenseDeviceType, though the member casing differs.
            /// </summary>
            public static readonly string idLicenseDeviceType = "idLicenseDeviceType";
            public static readonly string idPackage = "idPackage";
        }

        public static class DeviceTypeDocument
        {
            public static readonly string TableName = "DeviceTypeDocument";
            public static readonly string idDeviceType = "idDeviceType";
            /// <summary>
            /// The string is "IdDocument", capitalised, while Document.idDocument is "idDocument";
            /// a case-sensitive name comparison treats them as different.
            /// </summary>
            public static readonly string idDocument = "IdDocument";
        }

        public static class DeviceTypeRevision
        {
            public static readonly string TableName = "DeviceTypeRevision";
            /// <summary>
            /// The column string equals TableName, "DeviceTypeRevision", despite the Code suffix on
            /// the member.
            /// </summary>
            public static readonly string DeviceTypeRevisionCode = "DeviceTypeRevision";
            public static readonly string idDeviceType = "idDeviceType";
        }

        /// <summary>
        /// ManufacturerCode and ManufacturerName repeat LicenseManufacturer's strings, so a SQL
        /// join of the two needs table prefixes.
        /// </summary>
        public static class DeviceManufacturer
        {
            public static readonly string TableName = "DeviceManufacturer";
            public static readonly string idManufacturer = "idManufacturer";
            public static readonly string ManufacturerCode = "ManufacturerCode";
            public static readonly string ManufacturerName = "ManufacturerName";
            public static readonly string idProtocol = "idProtocol";
        }

        /// <summary>
        /// idPackage and idDocumentType equal the key strings of Package and DocumentType.
        /// </summary>
        public static class Document
        {
            public static readonly string TableName = "Document";
            public static readonly string idDocument = "idDocument";
            public static readonly string idPackage = "idPackage";
            public static readonly string idDocumentType = "idDocumentType";
            public static readonly string DocumentGuid = "DocumentGuid";
            public static readonly string DocumentFilePath = "DocumentFilePath";
        }

        public static class DocumentType
        {
            public static readonly string TableName = "DocumentType";
            public static readonly string idDocumentType = "idDocumentType";
            public static readonly string DocumentTypeName = "DocumentTypeName";
            public static readonly string Action = "Action";
        }

        public static class Package
        {
            public static readonly string TableName = "Package";
            public static readonly string idPackage = "idPackage";
            public static readonly string PackageGuid = "PackageGuid";
            public static readonly string PackageVersion = "PackageVersion";
            public static readonly string PackageMajorVersion = "PackageMajorVersion";
            public static readonly string PackageFileName = "PackageFileName";
            public static readonly string Imported = "Imported";
            public static readonly string SignatureStatus = "SignatureStatus";
            public static readonly string CertificateStatus = "CertificateStatus";
            public static readonly string idPackageType = "idPackageType";
            public static readonly string FdiTechVersion = "FdiTechVersion";
        }

        /// <summary>
        /// idPackageType is the same string as Package.idPackageType.
        /// </summary>
        public static class PackageType
        {
            public static readonly string TableName = "PackageType";
            public static readonly string idPackageType = "idPackageType";
            public static readonly string PackageTypeName = "PackageTypeName";
        }

        public static class TranslationText
        {
            public static readonly string TableName = "TranslationText";
            /// <summary>
            /// Inside this class, Tables resolves to FromVersion12.Tables, so the value comes from
            /// this class's own TranslationKey. Reading that field runs TranslationKey's static
            /// initializer first, which makes it "idTranslationKey".
            /// </summary>
            public static readonly string IdTranslationKey = Tables.TranslationKey.IdTranslationKey;
            public static readonly string Culture = "Culture";
            public static readonly string Text = "Text";
        }

        public static class TranslationKey
        {
            public static readonly string TableName = "TranslationKey";
            public static readonly string IdTranslationKey = "idTranslationKey";
            public static readonly string Key = "Key";
            public static readonly string Tags = "Tags";
        }

        /// <summary>
        /// idAssembly, idDeviceType, idPackage and idRuntime each equal the key string of Assembly,
        /// DeviceType, Package and Runtime.
        /// </summary>
        public static class Uip
        {
            public static readonly string TableName = "Uip";
            public static readonly string idUip = "idUip";
            public static readonly string UipGuid = "UipGuid";
            public static readonly string UipSystemLabel = "UipSystemLabel";
            public static readonly string UipStyle = "UipStyle";
            public static readonly string Restricted = "Restricted";
            public static readonly string idAssembly = "idAssembly";
            public static readonly string idDeviceType = "idDeviceType";
            public static readonly string idPackage = "idPackage";
            public static readonly string UipVersion = "UipVersion";
            public static readonly string UipMajorVersion = "UipMajorVersion";
            public static readonly string FdiTechVersion = "FdiTechVersion";
            public static readonly string CpuArchitecture = "CpuArchitecture";
            public static readonly string idRuntime = "idRuntime";
        }

        /// <summary>
        /// No id column of its own is listed; rows are named only by idDeviceType and Assigned.
        /// </summary>
        public static class WildcardLicense
        {
            public static readonly string TableName = "WildcardLicense";
            public static readonly string idDeviceType = "idDeviceType";
            public static readonly string Assigned = "Assigned";
        }

        public static class License
        {
            public static readonly string TableName = "License";
            public static readonly string IdLicense = "idLicense";
            public static readonly string Version = "Version";
            public static readonly string Published = "Published";
            public static readonly string Imported = "Imported";
        }

        /// <summary>
        /// Published is the same string as License.Published, and DeviceTypeCode and DeviceTypeName
        /// match DeviceType's columns.
        /// </summary>
        public static class LicenseDeviceType
        {
            public static readonly string TableName = "LicenseDeviceType";
            public static readonly string IdLicenseDeviceType = "idLicenseDeviceType";
            public static readonly string IdLicenseManufacturer = "idLicenseManufacturer";
            public static readonly string DeviceTypeCode = "DeviceTypeCode";
            public static readonly string Published = "Published";
            public static readonly string DeviceTypeName = "DeviceTypeName";
            public static readonly string DeviceClassification = "DeviceClassification";
            public static readonly string Signature = "Signature";
            public static readonly string NotMaintained = "NotMaintained";
        }

        /// <summary>
        /// IdProtocol holds "idProtocol", matching Protocol.IdProtocol and the idProtocol fields
        /// elsewhere.
        /// </summary>
        public static class LicenseManufacturer
        {
            public static readonly string TableName = "LicenseManufacturer";
            public static readonly string idLicenseManufacturer = "idLicenseManufacturer";
            public static readonly string ManufacturerCode = "ManufacturerCode";
            public static readonly string IdProtocol = "idProtocol";
            public static readonly string ManufacturerName = "ManufacturerName";
        }

        /// <summary>
        /// IdProtocol here is the key string that CommunicationProfile, DeviceManufacturer and
        /// LicenseManufacturer repeat.
        /// </summary>
        public static class Protocol
        {
            public static readonly string TableName = "Protocol";
            public static readonly string IdProtocol = "idProtocol";
            public static readonly string ProtocolName = "ProtocolName";
            public static readonly string ProtocolLogo = "ProtocolLogo";
        }

        public static class Runtime
        {
            public static readonly string TableName = "Runtime";
            public static readonly string idRuntime = "idRuntime";
            public static readonly string RuntimeName = "RuntimeName";
        }
    }
}
