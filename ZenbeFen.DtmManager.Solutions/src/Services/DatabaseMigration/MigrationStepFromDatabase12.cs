/*
 * Upgrades a version 1.2 database to version 1.3 content. ReadDatabase loads every 1.2 table
 * through a DbV12Engine into a DatabaseContentV12. UpgradeContent first copies each record from
 * ContentFrom into new 1.3 objects in ContentTo. It then enriches those copies in place with data
 * read from each device type's deployed package: manufacturer details and interface versions from
 * catalog.xml, document sources and types, extra protocol support documents found on disk, and UIP
 * information parsed from .uip files. Unreadable catalogues, directories and UIP files are logged
 * or skipped per record, so one broken package does not stop the others.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.PackageManagement;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.Infrastructure.LightInject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceType = ZenbeFen.FdiDtm.Common.DeviceType;
using Uip = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.Uip;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    internal class MigrationStepFromDatabase12 : BaseMigrationStep<DatabaseContentV12, DatabaseContentV13>, IMigrationServiceStep
    {
        /// <summary>
        /// Returned unchanged by ImportPackageDirectory.
        /// </summary>
        internal const string RelativePathToPackages = "E88E19DF-5928-4A55-A1D1-1B9E1F685DEE";

        private readonly ILoggerFacade _Logger;
        private readonly IDatabaseLocator _DatabaseLocator;
        private readonly ICatalogLocator _CatalogLocator;

        public string ImportPackageDirectory => RelativePathToPackages;

        /// <summary>
        /// Each read builds a new Version; this step accepts 1.2 content and produces 1.3 content.
        /// </summary>
        public Version SourceDbVersion => new Version(1, 2);

        public Version TargetDbVersion => new Version(1, 3);

        public MigrationStepFromDatabase12([Inject] ILoggerFacade logger, [Inject] IDatabaseLocator databaseLocator, [Inject] ICatalogLocator catalogLocator)
        {
            _Logger = logger;
            _DatabaseLocator = databaseLocator;
            _CatalogLocator = catalogLocator;
        }

        /// <summary>
        /// If OpenConnection fails, the new, unfilled DatabaseContentV12 is returned instead of
        /// throwing. Otherwise the finally block closes the connection even when one of the getters
        /// throws, and that exception still reaches the caller.
        /// </summary>
        public IDatabaseContent ReadDatabase()
        {
            const bool shouldInitialize = true;
            var database = new DatabaseContentV12();
            var engine = new DbV12Engine(new DbEngineSettings(_DatabaseLocator, shouldInitialize, true));

            if (!engine.OpenConnection())
                return database;

            try
            {
                database.Packages = engine.GetPackages();
                database.DeviceTypes = engine.GetDeviceTypes();
                database.Uips = engine.GetUips();
                database.Documents = engine.GetDocuments();
                database.Options = engine.GetOptions();
                database.WildcardLicense = engine.GetWilcardLicense();
                database.Licenses = engine.GetLicenses();
            }
            finally
            {
                engine.CloseConnection();
            }

            return database;
        }

        /// <summary>
        /// The Map calls must come first because every Upgrade method reads and edits ContentTo,
        /// not ContentFrom. UpgradeDocuments runs after MapDocuments, so its added support
        /// documents come after the copied ones. UpgradeUips needs the mapped device types to find
        /// deployment locations. The catalogue of each device type is read and parsed separately by
        /// UpgradeDeviceTypes, AddProtocolSupportedDocuments and UpgradeCommunicationInterfaces, so
        /// an unreadable catalogue is logged once per step.
        /// </summary>
        protected override void UpgradeContent()
        {
            MapPackages();
            MapDeviceTypes();
            MapUips();
            MapDocuments();
            MapOptions();
            MapWildcards();
            MapLicenses();

            UpgradeDeviceTypes();
            UpgradeDocuments();
            UpgradeCommunicationInterfaces();

            UpgradeUips();
        }

        /// <summary>
        /// Each UIP whose device type is found and whose .uip file parses gets its Information
        /// copied from the parsed file. Any other UIP keeps the Information it had after MapUips,
        /// which does not set it.
        /// </summary>
        private void UpgradeUips()
        {
            foreach (var dbUip in ContentTo.Uips)
            {
                var deviceType = GetDeviceType(dbUip.PackageGuid);
                if (deviceType == null)
                    continue;
                var uip = TryGetUipInfo(deviceType, dbUip);
                if (uip != null)
                    dbUip.Information = uip.Information;
            }
        }

        /// <summary>
        /// The match is ordinal and case-insensitive; if several device types share the GUID, the
        /// first in list order is used.
        /// </summary>
        private DbDeviceType GetDeviceType(string packageGuid)
        {
            // Null when a UIP has no device type with the same package GUID; that UIP is then
            // left without information, as one whose lookup fails.
            return ContentTo.DeviceTypes.FirstOrDefault(dt => string.Compare(dt.PackageGuid, packageGuid, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Device types with an unreadable catalogue are skipped entirely. Interfaces whose stored
        /// version already parses as a Version are never changed.
        /// </summary>
        private void UpgradeCommunicationInterfaces()
        {
            foreach (var dbDevice in ContentTo.DeviceTypes)
            {
                Catalog catalog;
                if (!TryGetCatalog(dbDevice, out catalog))
                    continue;

                // Chosen by name, or the catalogue's first device type when no name matches.
                var catalogDevice = GetCatalogDeviceType(catalog, dbDevice);

                foreach (var communicationInterface in dbDevice.CommunicationInterfaces)
                {
                    Version version;
                    if (!Version.TryParse(communicationInterface.Version, out version))
                    {
                        // Only a version string that fails Version.TryParse, such as a bare "2",
                        // is completed from the catalogue. The first normalised catalogue
                        // interface version that starts with the stored value plus a dot is taken,
                        // so "2" with a catalogue entry "02.01" becomes "2.1". If no entry matches,
                        // the stored value is kept and the next interface is taken.
                        var catalogVersion = catalogDevice.Interfaces.Select(i => NormalizeVersion(i.Version))
                                .FirstOrDefault(v => v.StartsWith(communicationInterface.Version + "."));
                        if (catalogVersion == null)
                            continue;
                        version = new Version(catalogVersion);
                        // set DB version
                        communicationInterface.Version = version.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Each catalogue device type is compared by the value of its first Name entry, ignoring
        /// case. SingleOrDefault throws when two catalogue entries carry that name. When none
        /// matches, the first catalogue device type is returned, which may describe a different
        /// device. A catalogue with no device types makes First throw.
        /// </summary>
        private static DeviceType GetCatalogDeviceType(Catalog catalog, DbDeviceType deviceType)
        {
            var catalogDevice =
                catalog.DeviceTypes.SingleOrDefault(
                    d =>
                        string.Compare(d.Name.First().Value, deviceType.DeviceTypeName,
                            StringComparison.OrdinalIgnoreCase) == 0);

            if (catalogDevice == null)
            {
                catalogDevice = catalog.DeviceTypes.First();
            }

            return catalogDevice;
        }

        /// <summary>
        /// Leading zeros are trimmed from each dot-separated part, and a part that becomes empty
        /// turns into "0". For example, "02.00.10" gives "2.0.10". A null or empty input gives an
        /// empty string, which never starts with a value plus a dot, so the caller finds no match.
        /// </summary>
        private string NormalizeVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return string.Empty;

            return string.Join(".", version.Split('.').Select(s => s.TrimStart('0')).Select(s => string.IsNullOrEmpty(s) ? "0" : s));
        }

        /// <summary>
        /// Any exception from locating, reading or parsing the catalogue is logged with its message
        /// and reported as false with a null catalogue.
        /// </summary>
        private bool TryGetCatalog(DbDeviceType deviceType, out Catalog catalog)
        {
            try
            {
                catalog = GetCatalog(deviceType);
                return true;
            }
            catch (Exception e)
            {
                _Logger.Error("Unable to read deviceType catalog. " + e.Message);
                catalog = null;
                return false;
            }
        }

        /// <summary>
        /// catalog.xml is resolved under the package's deployment location by the catalogue
        /// locator, then read whole and parsed in memory.
        /// </summary>
        private Catalog GetCatalog(DbDeviceType deviceType)
        {
            var catalogPath = _CatalogLocator.ResolveLocation(deviceType.DeploymentLocation, "fdipackage\\catalog.xml");
            var content = File.ReadAllText(catalogPath);
            var parser = new CatalogParser();
            return parser.Parse(content);
        }

        /// <summary>
        /// Only the two image document types get a source and a re-derived type name. Every other
        /// copied document keeps its type name and the DocumentSource default left by MapDocuments.
        /// </summary>
        private void UpgradeDocuments()
        {
            foreach (var document in ContentTo.Documents)
            {
                switch (document.DocumentTypeName)
                {
                    case "ManufacturerImage":
                        document.DocumentSource = (int)DocumentSource.WellKnownPath;
                        break;
                    case "DeviceTypeImage":
                        document.DocumentSource = (int)DocumentSource.InPackage;
                        break;
                    default:
                        // Skips UpgradeDocumentType for documents of other types.
                        continue;
                }

                UpgradeDocumentType(document);
            }

            // Support documents are appended only after the loop over documents has finished, so
            // the list is not changed while it is being enumerated.
            foreach (var deviceType in ContentTo.DeviceTypes)
            {
                AddProtocolSupportedDocuments(deviceType);
            }
        }

        /// <summary>
        /// The text after the last dot is parsed into DocumentType, ignoring case. If it names a
        /// member, the document's type name becomes that member's exact spelling; otherwise the
        /// name is left as it was. Enum.TryParse also accepts numeric text, so a path ending in
        /// ".1" maps to whichever member has the value 1. A path with no dot keeps its type name.
        /// </summary>
        private void UpgradeDocumentType(DbDocument document)
        {
            if (string.IsNullOrEmpty(document.DocumentFilePath))
                return;

            var extensionPosition = document.DocumentFilePath.LastIndexOf(".", StringComparison.Ordinal);
            if (extensionPosition < 0)
                return;

            DocumentType documentType;
            if (Enum.TryParse(document.DocumentFilePath.Substring(extensionPosition + 1), true, out documentType))
            {
                document.DocumentTypeName = documentType.ToString();
            }
        }

        /// <summary>
        /// Adds one Support document for each protocol support file found under the package's
        /// fdipackage folder. Nothing is added if the catalogue cannot be read.
        /// </summary>
        private void AddProtocolSupportedDocuments(DbDeviceType deviceType)
        {
            Catalog catalog;
            if (!TryGetCatalog(deviceType, out catalog))
                return;

            var device = GetCatalogDeviceType(catalog, deviceType);

            // The warning depends on the catalogue listing support files, but the folder is
            // searched whether or not it does.
            if (device.Interfaces.SelectMany(i => i.CommunicationProfileSupportFiles).Any())
            {
                _Logger.Warn("Enumerating *.gsd files for deviceType " + device.Name.First().Value);
            }

            // Trailing backslashes are trimmed so that removing this prefix from a found file
            // leaves a path that starts with a separator. For example, "C:\p\fdipackage\gsd\a.gsd"
            // becomes "\gsd\a.gsd" and then "/fdipackage/gsd/a.gsd".
            var catalogPath = _CatalogLocator.ResolveLocation(deviceType.DeploymentLocation, "/fdipackage").TrimEnd('\\');

            foreach (var fileName in
                EnumerateFiles(catalogPath, "*.gsd", "*.gse", "*.gsf", "*.gsg", "*.gsi", "*.gsp", "*.gss"))
            {
                // Files that PackageParser cannot turn into a document are skipped without adding
                // a record.
                var document = PackageParser.ParseDocument(fileName, DocumentSource.FileSystem);
                if (document == null)
                    continue;

                var path = fileName.Remove(0, catalogPath.Length);
                path = "/fdipackage" + path.Replace('\\', '/');
                document.FileName = path;
                // The document is tied to the device type through its package GUID and version,
                // and takes its GUID and source from the parsed file.
                var dbDocument = new DbDocument()
                {
                    DocumentFilePath = document.FileName,
                    DocumentSource = (int)document.DocumentSource,
                    PackageGuid = deviceType.PackageGuid,
                    PackageVersion = deviceType.PackageVersion,
                    DocumentTypeName = DocumentType.Support.ToString(),
                    DocumentGuid = document.Id
                };
                ContentTo.Documents.Add(dbDocument);
            }
        }

        /// <summary>
        /// Walks the directory tree depth-first with an explicit stack instead of recursion. It
        /// yields lazily, so the logging happens while the caller iterates. Every search pattern
        /// needs its own GetFiles call, and all files of one directory are yielded before its
        /// subdirectories are pushed. Subdirectories are then visited in the reverse of the order
        /// GetDirectories returned them.
        /// </summary>
        private IEnumerable<string> EnumerateFiles(string rootPath, params string[] searchPatterns)
        {
            var pending = new Stack<string>();
            pending.Push(rootPath);

            while (pending.Count != 0)
            {
                var path = pending.Pop();
                // Starts empty so the yield loop has a defined array even when the very first
                // GetFiles call throws.
                var next = new string[0];
                foreach (var searchPattern in searchPatterns)
                {
                    try
                    {
                        next = Directory.GetFiles(path, searchPattern);
                    }
                    catch
                    {
                        _Logger.Error("Unable to enumerate files at " + path + ".");
                    }

                    foreach (var file in next)
                        yield return file;
                }

                // When listing subdirectories fails, the error is logged and that whole subtree is
                // left unvisited.
                try
                {
                    next = Directory.GetDirectories(path);
                    foreach (var subdir in next)
                        pending.Push(subdir);
                }
                catch
                {
                    _Logger.Error("Unable to enumerate directories at " + path + ".");
                }

            }
        }

        /// <summary>
        /// Any exception from GetUipInfo, such as a missing directory during the fallback scan,
        /// becomes null, and the UIP keeps its current Information.
        /// </summary>
        private Uip TryGetUipInfo(DbDeviceType deviceType, DbUip deviceUip)
        {
            try
            {
                return GetUipInfo(deviceType, deviceUip);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The expected file name is built from the system label and version. For example, label
        /// "Main" and version "1.0.0" give "Main.1.0.0.uip", resolved under the deployment
        /// location.
        /// </summary>
        private Uip GetUipInfo(DbDeviceType deviceType, DbUip deviceUip)
        {
            var fileName = deviceUip.UipSystemLabel + "." + deviceUip.UipVersion + ".uip";
            var uipPath = _CatalogLocator.ResolveLocation(deviceType.DeploymentLocation, fileName);

            // When that file is missing, every .uip file in the same directory is parsed. The
            // first one whose Id equals the UIP GUID, ignoring case, is used; if none matches, the
            // result is null.
            if (!File.Exists(uipPath))
            {
                _Logger.Warn("Invalid uip file detected " + uipPath);
                var directory = Path.GetDirectoryName(uipPath);
                _Logger.Warn("Enumerate all available uips in directory " + directory);
                foreach (var uip in Directory.GetFiles(directory, "*.uip"))
                {
                    var parsedUip = TryParseUip(uip);
                    if (parsedUip != null && string.Compare(parsedUip.Id, deviceUip.UipGuid, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _Logger.Info("Uip found. File " + uip + " will be used");
                        return parsedUip;
                    }
                }
                _Logger.Error("Cannot find uip file " + deviceUip.UipGuid);
                return null;
            }

            // A file that exists but cannot be parsed also gives null, through TryParseUip.
            return TryParseUip(uipPath);
        }

        /// <summary>
        /// Logs the path on any parse exception and returns null, so one bad file does not end the
        /// fallback scan in GetUipInfo.
        /// </summary>
        private Uip TryParseUip(string uipPath)
        {
            try
            {
                return PackageUipOperations.ParseUip(uipPath);
            }
            catch
            {
                _Logger.Error("Unable to parse uip file " + uipPath);
                return null;
            }
        }

        /// <summary>
        /// Fills the two manufacturer fields that MapDeviceTypes leaves unset. A catalogue without
        /// a contact element gives a null contact; device types with unreadable catalogues keep
        /// both fields unset.
        /// </summary>
        private void UpgradeDeviceTypes()
        {
            foreach (var deviceType in ContentTo.DeviceTypes)
            {
                Catalog catalog;
                if (!TryGetCatalog(deviceType, out catalog))
                    continue;

                deviceType.ManufacturerUrl = catalog.ManufacturerUrl;
                deviceType.ManufacturerContact = catalog.ManufacturerContact?.Value;
            }
        }

        /// <summary>
        /// Each Map method builds new 1.3 objects field by field, so later upgrades never change
        /// ContentFrom. Fields not copied here keep their defaults until an Upgrade step sets them.
        /// </summary>
        private void MapPackages()
        {
            ContentTo.Packages = ContentFrom.Packages
                .Select(p =>
                    new DbPackage()
                    {
                        CertificateStatus = p.CertificateStatus,
                        PackageGuid = p.PackageGuid,
                        FdiTechVersion = p.FdiTechVersion,
                        PackageVersion = p.PackageVersion,
                        Imported = p.Imported,
                        PackageFileName = p.PackageFileName,
                        PackageMajorVersion = p.PackageMajorVersion,
                        SignatureStatus = p.SignatureStatus,
                        idPackage = p.idPackage,
                        idPackageType = p.idPackageType
                    }).ToList();
        }

        /// <summary>
        /// Revisions and communication interfaces are copied into new lists. Interface versions are
        /// copied unchanged here and completed later by UpgradeCommunicationInterfaces.
        /// </summary>
        private void MapDeviceTypes()
        {
            ContentTo.DeviceTypes = ContentFrom.DeviceTypes
                .Select(d =>
                    new DbDeviceType()
                    {
                        PackageGuid = d.PackageGuid,
                        DeviceTypeGuid = d.DeviceTypeGuid,
                        PackageVersion = d.PackageVersion,
                        DeploymentLocation = d.DeploymentLocation,
                        DeviceClassificationName = d.DeviceClassificationName,
                        DeviceTypeCode = d.DeviceTypeCode,
                        DeviceTypeDate = d.DeviceTypeDate,
                        EddFilePath = d.EddFilePath,
                        DeviceTypeName = d.DeviceTypeName,
                        LicenseSignature = d.LicenseSignature,
                        LicenseWildcardAssigned = d.LicenseWildcardAssigned,
                        LicenseWildcardCount = d.LicenseWildcardCount,
                        ManufacturerCode = d.ManufacturerCode,
                        ManufacturerName = d.ManufacturerName,
                        NotMaintained = d.NotMaintained,
                        idDeviceType = d.idDeviceType,
                        idLicenseDeviceType = d.idLicenseDeviceType,
                        idPackage = d.idPackage,
                        idProtocol = d.idProtocol,
                        DeviceRevisions = d.DeviceRevisions.Select(dr => new DbDeviceRevision()
                        {
                            DeviceTypeGuid = dr.DeviceTypeGuid,
                            DeviceRevision = dr.DeviceRevision,
                            idDeviceType = dr.idDeviceType
                        }).ToList(),
                        CommunicationInterfaces =
                            d.CommunicationInterfaces.Select(ci => new DbCommunicationInterface()
                            {
                                CommunicationProfileName = ci.CommunicationProfileName,
                                idCommunicationInterface = ci.idCommunicationInterface,
                                idDeviceType = ci.idDeviceType,
                                idCommunicationProfile = ci.idCommunicationProfile,
                                Version = ci.Version
                            }).ToList()
                    }).ToList();
        }

        private void MapUips()
        {
            ContentTo.Uips = ContentFrom.Uips
                .Select(u =>
                    new DbUip()
                    {
                        PackageGuid = u.PackageGuid,
                        PackageVersion = u.PackageVersion,
                        Restricted = u.Restricted,
                        FdiTechVersion = u.FdiTechVersion,
                        UipGuid = u.UipGuid,
                        AssemblyFilePath = u.AssemblyFilePath,
                        AssemblyMajorVersion = u.AssemblyMajorVersion,
                        AssemblyName = u.AssemblyName,
                        AssemblyPublicKeyToken = u.AssemblyPublicKeyToken,
                        AssemblyVersion = u.AssemblyVersion,
                        CpuArchitecture = u.CpuArchitecture,
                        RuntimeName = u.RuntimeName,
                        UipMajorVersion = u.UipMajorVersion,
                        UipStyle = u.UipStyle,
                        UipSystemLabel = u.UipSystemLabel,
                        UipVersion = u.UipVersion
                    }).ToList();
        }

        /// <summary>
        /// DocumentSource is not copied; UpgradeDocuments sets it only for the two image document
        /// types.
        /// </summary>
        private void MapDocuments()
        {
            ContentTo.Documents = ContentFrom.Documents
                .Select(d =>
                    new DbDocument()
                    {
                        PackageGuid = d.PackageGuid,
                        PackageVersion = d.PackageVersion,
                        DocumentFilePath = d.DocumentFilePath,
                        DocumentGuid = d.DocumentGuid,
                        DocumentTypeName = d.DocumentTypeName
                    }).ToList();
        }

        private void MapOptions()
        {
            ContentTo.Options = ContentFrom.Options
                .Select(o =>
                    new DbOption()
                    {
                        OptionName = o.OptionName,
                        OptionValue = o.OptionValue
                    }).ToList();
        }

        /// <summary>
        /// A missing wildcard licence stays null in the target instead of becoming an empty record.
        /// </summary>
        private void MapWildcards()
        {
            if (ContentFrom.WildcardLicense == null)
            {
                ContentTo.WildcardLicense = null;
                return;
            }

            ContentTo.WildcardLicense =
                new DbWildcardLicense()
                {
                    Assigned = ContentFrom.WildcardLicense.Assigned,
                    DeviceTypeGuid = ContentFrom.WildcardLicense.DeviceTypeGuid,
                    idDeviceType = ContentFrom.WildcardLicense.idDeviceType
                };
        }

        /// <summary>
        /// A null licence set stays null. Otherwise each of the three lists is copied only when
        /// present, and a missing one keeps whatever a new DbLicenses starts with.
        /// </summary>
        private void MapLicenses()
        {
            if (ContentFrom.Licenses == null)
            {
                ContentTo.Licenses = null;
                return;
            }

            ContentTo.Licenses = new DbLicenses();
            if (ContentFrom.Licenses.LicenseDeviceTypes != null)
            {
                ContentTo.Licenses.LicenseDeviceTypes =
                    ContentFrom.Licenses.LicenseDeviceTypes.Select(dt => new DbLicenseDeviceType()
                    {
                        DeviceTypeName = dt.DeviceTypeName,
                        ManufacturerCode = dt.ManufacturerCode,
                        Published = dt.Published,
                        NotMaintained = dt.NotMaintained,
                        idLicenseDeviceType = dt.idLicenseDeviceType,
                        DeviceTypeCode = dt.DeviceTypeCode,
                        IdProtocol = dt.IdProtocol,
                        DeviceClassification = dt.DeviceClassification,
                        Signature = dt.Signature,
                        idLicenseManufacturer = dt.idLicenseManufacturer
                    }).ToList();
            }

            if (ContentFrom.Licenses.LicenseManufacturers != null)
            {
                ContentTo.Licenses.LicenseManufacturers =
                    ContentFrom.Licenses.LicenseManufacturers.Select(lm => new DbLicenseManufacturer()
                    {
                        ManufacturerCode = lm.ManufacturerCode,
                        ManufacturerName = lm.ManufacturerName,
                        IdProtocol = lm.IdProtocol

                    }).ToList();
            }

            if (ContentFrom.Licenses.Licenses != null)
            {
                ContentTo.Licenses.Licenses = ContentFrom.Licenses.Licenses.Select(l => new DbLicense()
                {
                    Version = l.Version,
                    Imported = l.Imported,
                    Published = l.Published
                }).ToList();
            }
        }
    }
}
