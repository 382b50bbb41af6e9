/*
 * Gives each catalog table and its columns as string constants and pairs them with row classes
 * whose property names match those strings. Each nested static class covers one table with
 * TableName, one constant per column, a Columns row type that implements IIdAware and, for some
 * tables, a smaller class holding only a few columns. Code can name a table or column through the
 * constants and read rows into the classes under the same names. On tables with an id column,
 * Columns maps Id onto that key property. The other tables' Columns classes make Id throw
 * NotSupportedException on both get and set.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataBaseStructure
{
    using System;

    public static class Tables
    {
        /// <summary>
        /// Package exceptions are keyed by a package GUID string and an exception type number, and
        /// no id column is named for this table.
        /// </summary>
        public static class PackageException
        {
            public static readonly string TableName = "PackageException";

            public static readonly string PackageGuid = "PackageGuid";

            public static readonly string ExceptionType = "ExceptionType";

            public sealed class Columns : IIdAware
            {
                public string PackageGuid { get; set; }

                public int ExceptionType { get; set; }

                /// <summary>
                /// [Id] sits on Id itself here, but both accessors throw NotSupportedException, so
                /// reading or assigning Id on these rows fails; identify a row by PackageGuid and
                /// ExceptionType instead.
                /// </summary>
                [Id]
                public long Id
                {
                    get => throw new NotSupportedException();
                    set => throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Holds name/value settings; both columns are strings, so a typed setting has to be
        /// converted to and from text by whoever stores or reads it.
        /// </summary>
        public static class Option
        {
            public static readonly string TableName = "Option";

            public static readonly string OptionName = "OptionName";

            public static readonly string OptionValue = "OptionValue";

            public sealed class Columns : IIdAware
            {
                public string OptionName { get; set; }

                public string OptionValue { get; set; }

                /// <summary>
                /// Id throws just as in PackageException, so an Option row can only be told apart
                /// by its OptionName.
                /// </summary>
                [Id]
                public long Id
                {
                    get => throw new NotSupportedException();
                    set => throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Assembly rows hold a name, public key token, version strings and a file path; Uip rows
        /// refer to them through the same idAssembly name.
        /// </summary>
        public static class Assembly
        {
            public static readonly string TableName = "Assembly";

            public static readonly string idAssembly = "idAssembly";

            public static readonly string AssemblyName = "AssemblyName";

            public static readonly string AssemblyPublicKeyToken = "AssemblyPublicKeyToken";

            public static readonly string AssemblyVersion = "AssemblyVersion";

            /// <summary>
            /// Held as a string in Columns, unlike PackageMajorVersion and UipMajorVersion, which
            /// are ints.
            /// </summary>
            public static readonly string AssemblyMajorVersion = "AssemblyMajorVersion";

            public static readonly string AssemblyFilePath = "AssemblyFilePath";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idAssembly { get; set; }

                public string AssemblyName { get; set; }

                public string AssemblyPublicKeyToken { get; set; }

                public string AssemblyVersion { get; set; }

                public string AssemblyMajorVersion { get; set; }

                public string AssemblyFilePath { get; set; }

                /// <summary>
                /// Id and idAssembly are one value: assigning either one changes what the other
                /// returns. The other tables whose Id forwards to their id property behave the same
                /// way.
                /// </summary>
                public long Id
                {
                    get => this.idAssembly;
                    set => this.idAssembly = value;
                }
            }

            /// <summary>
            /// Holds only the file path and does not implement IIdAware, so it has no Id and suits
            /// reads that need nothing but the path.
            /// </summary>
            public sealed class ReducedColumns
            {
                public string AssemblyFilePath { get; set; }
            }
        }

        /// <summary>
        /// Ties a version string to a device type and a communication profile; idDeviceType and
        /// idCommunicationProfile use the same strings as the key constants of DeviceType and
        /// CommunicationProfile.
        /// </summary>
        public static class CommunicationInterface
        {
            public static readonly string TableName = "CommunicationInterface";

            public static readonly string idCommunicationInterface = "idCommunicationInterface";

            public static readonly string Version = "Version";

            public static readonly string idDeviceType = "idDeviceType";

            public static readonly string idCommunicationProfile = "idCommunicationProfile";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idCommunicationInterface { get; set; }

                public string Version { get; set; }

                public long idDeviceType { get; set; }

                public long idCommunicationProfile { get; set; }

                public long Id
                {
                    get => this.idCommunicationInterface;
                    set => this.idCommunicationInterface = value;
                }
            }
        }

        /// <summary>
        /// A named communication profile that refers to a protocol through idProtocol, the same
        /// string as Protocol.IdProtocol.
        /// </summary>
        public static class CommunicationProfile
        {
            public static readonly string TableName = "CommunicationProfile";

            public static readonly string idCommunicationProfile = "idCommunicationProfile";

            public static readonly string CommunicationProfileName = "CommunicationProfileName";

            public static readonly string idProtocol = "idProtocol";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idCommunicationProfile { get; set; }

                public string CommunicationProfileName { get; set; }

                public long idProtocol { get; set; }

                public long Id
                {
                    get => this.idCommunicationProfile;
                    set => this.idCommunicationProfile = value;
                }
            }
        }

        /// <summary>
        /// Just an id and a name; DeviceType rows carry the same idDeviceClassification column
        /// name.
        /// </summary>
        public static class DeviceClassification
        {
            public static readonly string TableName = "DeviceClassification";

            public static readonly string idDeviceClassification = "idDeviceClassification";

            public static readonly string DeviceClassificationName = "DeviceClassificationName";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idDeviceClassification { get; set; }

                public string DeviceClassificationName { get; set; }

                public long Id
                {
                    get => this.idDeviceClassification;
                    set => this.idDeviceClassification = value;
                }
            }
        }

        /// <summary>
        /// The widest table here: each row joins a manufacturer, a classification, a package and,
        /// optionally, a license device type to one device type GUID, code, name and paths.
        /// </summary>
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

            public static readonly string idLicenseDeviceType = "idLicenseDeviceType";

            public static readonly string idPackage = "idPackage";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idDeviceType { get; set; }

                public long idManufacturer { get; set; }

                public int DeviceTypeCode { get; set; }

                public string DeviceTypeGuid { get; set; }

                public string DeviceTypeName { get; set; }

                /// <summary>
                /// Nullable, so a row may carry no date; DeviceTypeSet.DeviceType.Date is a plain
                /// DateTime, so moving a value from here to there needs a choice for null.
                /// </summary>
                public DateTime? DeviceTypeDate { get; set; }

                public long idDeviceClassification { get; set; }

                public string DeploymentLocation { get; set; }

                public string EddFilePath { get; set; }

                /// <summary>
                /// The only nullable id in this row: null leaves the device type without a
                /// LicenseDeviceType reference. The other id properties are plain longs and read 0
                /// when never set.
                /// </summary>
                public long? idLicenseDeviceType { get; set; }

                public long idPackage { get; set; }

                public long Id
                {
                    get => this.idDeviceType;
                    set => this.idDeviceType = value;
                }
            }

            /// <summary>
            /// Holds just the manufacturer id and device type code, with [Id] on idManufacturer; it
            /// does not implement IIdAware, so it has no Id property.
            /// </summary>
            public sealed class ColumnsQueryManufacturerIdAndDeviceTypeCode
            {
                [Id]
                public long idManufacturer { get; set; }

                public int DeviceTypeCode { get; set; }
            }
        }

        /// <summary>
        /// Links device types to documents, one pair of ids per row.
        /// </summary>
        public static class DeviceTypeDocument
        {
            public static readonly string TableName = "DeviceTypeDocument";

            public static readonly string idDeviceType = "idDeviceType";

            public static readonly string idDocument = "IdDocument";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idDeviceType { get; set; }

                public long idDocument { get; set; }

                /// <summary>
                /// Id maps to idDeviceType, not idDocument, so when a device type has several
                /// documents their rows share one Id.
                /// </summary>
                public long Id
                {
                    get => this.idDeviceType;
                    set => this.idDeviceType = value;
                }
            }
        }

        /// <summary>
        /// Revision strings recorded per device type; Columns carries no id column of its own.
        /// </summary>
        public static class DeviceTypeRevision
        {
            public static readonly string TableName = "DeviceTypeRevision";

            /// <summary>
            /// The constant's name ends in Code but its value, "DeviceTypeRevision", matches the
            /// Columns property DeviceTypeRevision.
            /// </summary>
            public static readonly string DeviceTypeRevisionCode = "DeviceTypeRevision";

            public static readonly string idDeviceType = "idDeviceType";

            public sealed class Columns : IIdAware
            {
                public long idDeviceType { get; set; }

                public string DeviceTypeRevision { get; set; }

                /// <summary>
                /// Id throws, so revision rows are found by idDeviceType and the revision string,
                /// never by Id.
                /// </summary>
                [Id]
                public long Id
                {
                    get => throw new NotSupportedException();
                    set => throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Manufacturer rows with a numeric code, name, contact, URL and protocol id; DeviceType
        /// rows refer to them through idManufacturer.
        /// </summary>
        public static class DeviceManufacturer
        {
            public static readonly string TableName = "DeviceManufacturer";

            public static readonly string idManufacturer = "idManufacturer";

            public static readonly string ManufacturerCode = "ManufacturerCode";

            public static readonly string ManufacturerName = "ManufacturerName";

            public static string ManufacturerContact = "ManufacturerContact";

            public static string ManufacturerUrl = "ManufacturerUrl";

            public static readonly string idProtocol = "idProtocol";

            /// <summary>
            /// Only the code and name, without the id, so it is not IIdAware and cannot be looked
            /// up by Id.
            /// </summary>
            public sealed class ColumnsReduced
            {
                public int ManufacturerCode { get; set; }

                public string ManufacturerName { get; set; }
            }

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idManufacturer { get; set; }

                public int ManufacturerCode { get; set; }

                public string ManufacturerName { get; set; }

                public int idProtocol { get; set; }

                public string ManufacturerContact { get; set; }

                public string ManufacturerUrl { get; set; }

                public long Id
                {
                    get => this.idManufacturer;
                    set => this.idManufacturer = value;
                }
            }
        }

        /// <summary>
        /// A document file belonging to a package, with its type given through idDocumentType, the
        /// same name as DocumentType's key constant.
        /// </summary>
        public static class Document
        {
            public static readonly string TableName = "Document";

            public static readonly string idDocument = "idDocument";

            public static readonly string idPackage = "idPackage";

            public static readonly string idDocumentType = "idDocumentType";

            public static readonly string DocumentGuid = "DocumentGuid";

            public static readonly string DocumentFilePath = "DocumentFilePath";

            public static readonly string DocumentSource = "DocumentSource";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idDocument { get; set; }

                public long idPackage { get; set; }

                public long idDocumentType { get; set; }

                public string DocumentGuid { get; set; }

                public string DocumentFilePath { get; set; }

                /// <summary>
                /// Stored as an int, so code that reads it back supplies its own meaning for each
                /// number.
                /// </summary>
                public int DocumentSource { get; set; }

                public long Id
                {
                    get => this.idDocument;
                    set => this.idDocument = value;
                }
            }
        }

        /// <summary>
        /// Names a document type and gives it an Action number; Document rows point here through
        /// idDocumentType.
        /// </summary>
        public static class DocumentType
        {
            public static readonly string TableName = "DocumentType";

            public static readonly string idDocumentType = "idDocumentType";

            public static readonly string DocumentTypeName = "DocumentTypeName";

            public static readonly string Action = "Action";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idDocumentType { get; set; }

                public string DocumentTypeName { get; set; }

                /// <summary>
                /// An int, so any enum value is stored by its number.
                /// </summary>
                public int Action { get; set; }

                public long Id
                {
                    get => this.idDocumentType;
                    set => this.idDocumentType = value;
                }
            }
        }

        /// <summary>
        /// One imported package: GUID, version text and major version number, file name, import
        /// time, package type and a tech version string.
        /// </summary>
        public static class Package
        {
            public static readonly string TableName = "Package";

            public static readonly string idPackage = "idPackage";

            public static readonly string PackageGuid = "PackageGuid";

            public static readonly string PackageVersion = "PackageVersion";

            public static readonly string PackageMajorVersion = "PackageMajorVersion";

            public static readonly string PackageFileName = "PackageFileName";

            public static readonly string Imported = "Imported";

            public static readonly string idPackageType = "idPackageType";

            public static readonly string FdiTechVersion = "FdiTechVersion";

            /// <summary>
            /// GUID and version text only, without the id, so it is not IIdAware.
            /// </summary>
            public sealed class ColumnsReduced
            {
                public string PackageGuid { get; set; }

                public string PackageVersion { get; set; }
            }

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idPackage { get; set; }

                public long idPackageType { get; set; }

                public string PackageGuid { get; set; }

                public string FdiTechVersion { get; set; }

                public string PackageVersion { get; set; }

                /// <summary>
                /// An int, while PackageVersion next to it is text; the two are separate properties
                /// and nothing here keeps them in step.
                /// </summary>
                public int PackageMajorVersion { get; set; }

                public string PackageFileName { get; set; }

                /// <summary>
                /// A plain DateTime, so a row always carries a value, DateTime's default if none is
                /// set.
                /// </summary>
                public DateTime Imported { get; set; }

                /// <summary>
                /// SignatureStatus and CertificateStatus have no matching name constant in Package,
                /// so the constants above cannot name these two columns.
                /// </summary>
                public int SignatureStatus { get; set; }

                public int CertificateStatus { get; set; }

                public long Id
                {
                    get => this.idPackage;
                    set => this.idPackage = value;
                }
            }
        }

        /// <summary>
        /// An id and a name; Package rows carry idPackageType with the same string.
        /// </summary>
        public static class PackageType
        {
            public static readonly string TableName = "PackageType";

            public static readonly string idPackageType = "idPackageType";

            public static readonly string PackageTypeName = "PackageTypeName";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idPackageType { get; set; }

                public string PackageTypeName { get; set; }

                public long Id
                {
                    get => this.idPackageType;
                    set => this.idPackageType = value;
                }
            }
        }

        /// <summary>
        /// Holds the text of a translation key for one culture; Columns carries the key id, the
        /// culture and the text.
        /// </summary>
        public static class TranslationText
        {
            public static readonly string TableName = "TranslationText";

            /// <summary>
            /// Takes TranslationKey.IdTranslationKey, "idTranslationKey", when this class
            /// initializes, so both tables use one name for the key column and renaming it there
            /// renames it here.
            /// </summary>
            public static readonly string IdTranslationKey = Tables.TranslationKey.IdTranslationKey;

            public static readonly string Culture = "Culture";

            public static readonly string Text = "Text";

            public sealed class Columns : IIdAware
            {
                public long idTranslationKey { get; set; }

                public string Culture { get; set; }

                public string Text { get; set; }

                /// <summary>
                /// Id throws, so a text row is identified by idTranslationKey together with
                /// Culture.
                /// </summary>
                [Id]
                public long Id
                {
                    get => throw new NotSupportedException();
                    set => throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The key string and its tags, with idTranslationKey as the id that TranslationText rows
        /// refer to.
        /// </summary>
        public static class TranslationKey
        {
            public static readonly string TableName = "TranslationKey";

            public static readonly string IdTranslationKey = "idTranslationKey";

            public static readonly string Key = "Key";

            public static readonly string Tags = "Tags";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idTranslationKey { get; set; }

                public string Key { get; set; }

                public long Id
                {
                    get => this.idTranslationKey;
                    set => this.idTranslationKey = value;
                }

                public string Tags { get; set; }
            }
        }

        /// <summary>
        /// Uip rows reference an assembly, a package and a runtime by id and carry GUID, label,
        /// style, restriction date, version data and CPU architecture text.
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

            public static readonly string Information = "Information";

            public static readonly string UipVersion = "UipVersion";

            public static readonly string UipMajorVersion = "UipMajorVersion";

            public static readonly string FdiTechVersion = "FdiTechVersion";

            public static readonly string CpuArchitecture = "CpuArchitecture";

            public static readonly string idRuntime = "idRuntime";

            /// <summary>
            /// Six of the Uip columns, including idUip, but without [Id] and without IIdAware, so
            /// it has no Id property.
            /// </summary>
            public sealed class ReducedColumns
            {
                public long idUip { get; set; }

                public string UipGuid { get; set; }

                public string UipSystemLabel { get; set; }

                public string UipStyle { get; set; }

                /// <summary>
                /// A nullable date in both Uip row classes, while DeviceTypeSet.Uip has a bool
                /// IsRestricted, so converting between them needs a rule for null and for the date.
                /// </summary>
                public DateTime? Restricted { get; set; }

                public long idAssembly { get; set; }
            }

            /// <summary>
            /// idRuntime, idAssembly and idPackage use the same strings as the key constants of
            /// Runtime, Assembly and Package.
            /// </summary>
            public sealed class Columns : IIdAware
            {
                [Id]
                public long idUip { get; set; }

                public string Information { get; set; }

                public string UipVersion { get; set; }

                public int UipMajorVersion { get; set; }

                public string FdiTechVersion { get; set; }

                public string CpuArchitecture { get; set; }

                public long idRuntime { get; set; }

                public string UipGuid { get; set; }

                public string UipSystemLabel { get; set; }

                public string UipStyle { get; set; }

                public DateTime? Restricted { get; set; }

                public long idAssembly { get; set; }

                public long idPackage { get; set; }

                public long Id
                {
                    get => this.idUip;
                    set => this.idUip = value;
                }
            }
        }

        /// <summary>
        /// Each row has a device type id and a nullable Assigned date; null leaves the date unset.
        /// </summary>
        public static class WildcardLicense
        {
            public static readonly string TableName = "WildcardLicense";

            public static readonly string idDeviceType = "idDeviceType";

            public static readonly string Assigned = "Assigned";

            public sealed class Columns : IIdAware
            {
                public long idDeviceType { get; set; }

                public DateTime? Assigned { get; set; }

                /// <summary>
                /// Id throws, so these rows are reached through idDeviceType only.
                /// </summary>
                [Id]
                public long Id
                {
                    get => throw new NotSupportedException();
                    set => throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// License rows carry a numeric Version with Published and Imported dates, both plain
        /// DateTime values.
        /// </summary>
        public static class License
        {
            public static readonly string TableName = "License";

            public static readonly string IdLicense = "idLicense";

            public static readonly string Version = "Version";

            public static readonly string Published = "Published";

            public static readonly string Imported = "Imported";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idLicense { get; set; }

                /// <summary>
                /// A long, where other tables keep versions as text.
                /// </summary>
                public long Version { get; set; }

                public DateTime Published { get; set; }

                public DateTime Imported { get; set; }

                public long Id
                {
                    get => this.idLicense;
                    set => this.idLicense = value;
                }
            }
        }

        /// <summary>
        /// Device types as the license lists them, each under a license manufacturer, with a code,
        /// a name, a signature string and an optional NotMaintained date.
        /// </summary>
        public static class LicenseDeviceType
        {
            public static readonly string TableName = "LicenseDeviceType";

            public static readonly string IdLicenseDeviceType = "idLicenseDeviceType";

            public static readonly string IdLicenseManufacturer = "idLicenseManufacturer";

            public static readonly string DeviceTypeCode = "DeviceTypeCode";

            public static readonly string Published = "Published";

            public static readonly string DeviceTypeName = "DeviceTypeName";

            /// <summary>
            /// Holds the classification as text, not as an id into DeviceClassification as
            /// DeviceType.Columns does.
            /// </summary>
            public static readonly string DeviceClassification = "DeviceClassification";

            public static readonly string Signature = "Signature";

            public static readonly string NotMaintained = "NotMaintained";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idLicenseDeviceType { get; set; }

                public long idLicenseManufacturer { get; set; }

                public int DeviceTypeCode { get; set; }

                public DateTime Published { get; set; }

                /// <summary>
                /// Nullable; only this date in the row may be absent, and Published is always set.
                /// </summary>
                public DateTime? NotMaintained { get; set; }

                public string DeviceTypeName { get; set; }

                public string DeviceClassification { get; set; }

                public string Signature { get; set; }

                public long Id
                {
                    get => this.idLicenseDeviceType;
                    set => this.idLicenseDeviceType = value;
                }
            }
        }

        /// <summary>
        /// Manufacturers as the license lists them, with a code, a name and a long protocol id;
        /// LicenseDeviceType rows point here through idLicenseManufacturer.
        /// </summary>
        public static class LicenseManufacturer
        {
            public static readonly string TableName = "LicenseManufacturer";

            public static readonly string idLicenseManufacturer = "idLicenseManufacturer";

            public static readonly string ManufacturerCode = "ManufacturerCode";

            public static readonly string IdProtocol = "idProtocol";

            public static readonly string ManufacturerName = "ManufacturerName";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idLicenseManufacturer { get; set; }

                public int ManufacturerCode { get; set; }

                public long idProtocol { get; set; }

                public string ManufacturerName { get; set; }

                public long Id
                {
                    get => this.idLicenseManufacturer;
                    set => this.idLicenseManufacturer = value;
                }
            }
        }

        /// <summary>
        /// A protocol name with a logo string; CommunicationProfile and LicenseManufacturer use the
        /// same idProtocol name.
        /// </summary>
        public static class Protocol
        {
            public static readonly string TableName = "Protocol";

            public static readonly string IdProtocol = "idProtocol";

            public static readonly string ProtocolName = "ProtocolName";

            public static readonly string ProtocolLogo = "ProtocolLogo";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idProtocol { get; set; }

                public string ProtocolName { get; set; }

                public string ProtocolLogo { get; set; }

                public long Id
                {
                    get => this.idProtocol;
                    set => this.idProtocol = value;
                }
            }
        }

        /// <summary>
        /// An id and a name; Uip.Columns carries idRuntime under the same string.
        /// </summary>
        public static class Runtime
        {
            public static readonly string TableName = "Runtime";

            public static readonly string idRuntime = "idRuntime";

            public static readonly string RuntimeName = "RuntimeName";

            public sealed class Columns : IIdAware
            {
                [Id]
                public long idRuntime { get; set; }

                public string RuntimeName { get; set; }

                public long Id
                {
                    get => this.idRuntime;
                    set => this.idRuntime = value;
                }
            }
        }
    }
}
