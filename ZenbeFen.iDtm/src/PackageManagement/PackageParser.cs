/*
 * Reads a package file in Open Packaging Conventions form and turns its catalog into a PackageInfo
 * with one DeviceTypeSet entry per catalog device type. ReadPackageContent finds the catalog part
 * through a package-level relationship and parses it. It then sorts the relationships by type into
 * the list fields. The Load methods rewrite the relationship ids held in the parsed catalog
 * (images, documents, support files, EDD, manufacturer image) into part paths, or into null where
 * a relationship or part is missing. Only after that do the Parse methods build the DeviceTypeSet
 * entries from those paths, so loading must run first. The registration certificate is read last
 * and sets only the certificate fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.iDtm.CatalogManagement;
using static ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet;
using DeviceTypes = ZenbeFen.FdiDtm.Common;
using DeviceType = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.DeviceType;
using CommunicationInterface = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.CommunicationInterface;
using Document = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.Document;
using DocumentType = ZenbeFen.iDtm.CatalogManagement.DocumentType;

namespace ZenbeFen.iDtm.PackageManagement
{
    /// <summary>
    /// Calls on one instance share these fields: each ReadPackageContent call overwrites
    /// _PackageInfo and the relationship lists, and the Load and Parse methods read them.
    /// </summary>
    internal class PackageParser
    {
        private readonly string _PackagePath;
        /// <summary>
        /// Passed unchanged to each EddGuid built in GetDeviceTypeId.
        /// </summary>
        private readonly int _EddGuidVersion;
        /// <summary>
        /// Receives catalog parse errors and failed hex code parses; the parser does not throw for
        /// these.
        /// </summary>
        private readonly ParserLogger _Logger;
        /// <summary>
        /// Built in ReadPackageContent once the catalog parses. Every Load and Parse method reads
        /// or writes it, so none of them works before that point.
        /// </summary>
        private PackageInfo _PackageInfo;
        private List<PackageRelationship> _CatalogImages;
        /// <summary>
        /// These lists are filled in ReadPackageContent from the catalog part's relationships,
        /// except the UIP list, which comes from the package root. The Load methods search them by
        /// relationship Id.
        /// </summary>
        private List<PackageRelationship> _CatalogEdds;
        private List<PackageRelationship> _CatalogDocuments;
        private List<PackageRelationship> _CatalogProtocolSupportedFiles;
        private List<PackageRelationship> _PackageUips;

        public PackageParser(string packagePath, int eddGuidVersion, ParserLogger logger)
        {
            _PackagePath = packagePath;
            _EddGuidVersion = eddGuidVersion;
            _Logger = logger;
        }

        public PackageInfo ReadPackageContent()
        {
            // Opened read-only. Every part lookup below runs inside this using block, because each
            // relationship's Package is this instance.
            using (var package = Package.Open(_PackagePath, FileMode.Open, FileAccess.Read))
            {
                var packageRelationships = package.GetRelationships();
                // Only the first package-level catalog relationship is used; without one the
                // package counts as InvalidStructure.
                var catalogReference = packageRelationships.FirstOrDefault(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/package-catalog");
                if (catalogReference == null)
                {
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = PackageState.InvalidStructure,
                    };
                }

                var catalogPartUri = PackUriHelper.ResolvePartUri(catalogReference.SourceUri, catalogReference.TargetUri);
                PackagePart catalogPart;
                if (TryGetPart(package, catalogPartUri, out catalogPart) == false)
                {
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = PackageState.InvalidStructure
                    };
                }

                // A zero-length part yields null content here, and that null is passed on to the
                // catalog parser.
                var catalogContent = GetPartContent(catalogPart);
                var catalogParser = new CatalogParser();
                DeviceTypes.Catalog catalog;
                try
                {
                    string error;
                    // A parse failure comes back in one of two ways: a non-null error string,
                    // which is logged, or a BrokenCatalogException, which is not. Both give
                    // Broken.
                    catalog = catalogParser.Parse(catalogContent, out error);
                    if (error != null)
                    {
                        _Logger.Error(this, "Error parsing " + _PackagePath + ": " + error);

                        return new PackageInfo(_PackagePath)
                        {
                            PackageState = PackageState.Broken
                        };
                    }
                }
                catch (BrokenCatalogException)
                {
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = PackageState.Broken
                    };
                }

                // From here on the Load and Parse methods work on this shared instance.
                _PackageInfo = new PackageInfo(catalog.PackageType, _PackagePath)
                {
                    Catalog = catalog,
                    ManufacturerName = catalog.ManufacturerName,
                    ManufacturerContact = catalog.ManufacturerContact?.Value,
                    ManufacturerUrl = catalog.ManufacturerUrl
                };

                // UIP relationships hang off the package root, while the other four kinds hang off
                // the catalog part.
                _PackageUips = packageRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/uip").ToList();

                var partRelationships = catalogPart.GetRelationships();
                _CatalogEdds = partRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/edd").ToList();
                _CatalogImages = partRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-image").ToList();
                _CatalogDocuments = partRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-documentation").ToList();
                _CatalogProtocolSupportedFiles = partRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-protocol").ToList();

                // Must run before ParseDeviceTypes: it replaces the relationship ids in the
                // catalog with part paths, which ParseDocument then reads as file names.
                LoadRelationships();
                _PackageInfo.Devices = ParseDeviceTypes();
                // Valid is set even when some attachments or EDDs did not resolve; those show up
                // only as null entries.
                _PackageInfo.PackageState = PackageState.Valid;

                // Read after LoadRelationships, so this is the resolved part path or null, not the
                // relationship id.
                _PackageInfo.ManufacturerImage = catalog.ManufacturerImage;

                // Package-level certificate relationships come first in the union, so a
                // package-level one is picked before one on the catalog part.
                ParseRegistrationCert(package, packageRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert")
                    .Union(partRelationships.Where(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert")).ToList());
                return _PackageInfo;
            }
        }

        /// <summary>
        /// Sets CertificateStatus to Unknown when a certificate part parses. In every other case it
        /// sets Invalid and leaves RegistrationCert null.
        /// </summary>
        private void ParseRegistrationCert(Package package, List<PackageRelationship> relationships)
        {
            var certRelationship = relationships.FirstOrDefault(r => r.RelationshipType == "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert");
            if (certRelationship == null)
            {
                _PackageInfo.CertificateStatus = CertificateStatus.Invalid;
                _PackageInfo.RegistrationCert = null;
                return;
            }

            var certPartUri = PackUriHelper.ResolvePartUri(certRelationship.SourceUri, certRelationship.TargetUri);
            PackagePart certPart;
            if (TryGetPart(package, certPartUri, out certPart) == false)
            {
                _PackageInfo.CertificateStatus = CertificateStatus.Invalid;
                _PackageInfo.RegistrationCert = null;
                return;
            }

            var certContent = GetPartContent(certPart);
            var certParser = new RegistrationCertParser();
            try
            {
                _PackageInfo.RegistrationCert = certParser.Parse(certContent);
                // Unknown rather than a valid state: parsing only reads the certificate, and
                // nothing here checks it.
                _PackageInfo.CertificateStatus = CertificateStatus.Unknown;
            }
            catch
            {
                // Any exception ends here, including the DtmException that RegistrationCertParser
                // throws.
                _PackageInfo.CertificateStatus = CertificateStatus.Invalid;
                _PackageInfo.RegistrationCert = null;
            }
        }

        /// <summary>
        /// Package-level items are loaded first, then the items of each device type.
        /// </summary>
        private void LoadRelationships()
        {
            LoadPackageRelationships();
            LoadDeviceRelationships();
        }

        private void LoadPackageRelationships()
        {
            LoadManufacturerImage();
            LoadUips();
        }

        private void LoadDeviceRelationships()
        {
            // Works on the catalog's own device type objects, so the replacements are visible to
            // ParseDeviceTypes later.
            foreach (var deviceType in _PackageInfo.Catalog.DeviceTypes)
            {
                LoadDeviceAttachments(deviceType);
                LoadDeviceEdd(deviceType);
            }
        }

        private void LoadManufacturerImage()
        {
            // Before this runs, the catalog field holds a relationship id. Afterwards it holds the
            // resolved part path, or null if no image relationship has that id or the part is
            // missing.
            var relationshipId = _PackageInfo.Catalog.ManufacturerImage;
            var imagePackageRelationship = _CatalogImages.FirstOrDefault(r => r.Id == relationshipId);
            if (imagePackageRelationship == null)
            {
                _PackageInfo.Catalog.ManufacturerImage = null;
            }
            else
            {
                var imagePartUri = PackUriHelper.ResolvePartUri(imagePackageRelationship.SourceUri, imagePackageRelationship.TargetUri);
                PackagePart imagePart;
                if (TryGetPart(imagePackageRelationship.Package, imagePartUri, out imagePart))
                {
                    _PackageInfo.Catalog.ManufacturerImage = imagePartUri.OriginalString;
                }
                else
                {
                    _PackageInfo.Catalog.ManufacturerImage = null;
                }
            }
        }

        private void LoadUips()
        {
            // A UIP whose part is missing still adds a null entry, so Uips keeps one entry per UIP
            // relationship, in relationship order.
            foreach (var packageRelationship in _PackageUips)
            {
                Uri uipPartUri = PackUriHelper.ResolvePartUri(packageRelationship.SourceUri, packageRelationship.TargetUri);
                PackagePart part;
                string path = TryGetPart(packageRelationship.Package, uipPartUri, out part) ? part.Uri.OriginalString : null;
                _PackageInfo.Uips.Add(path);
            }
        }

        /// <summary>
        /// Package.GetPart throws InvalidOperationException when no part has that URI; this turns
        /// the throw into false with part set to null. Other exceptions still propagate.
        /// </summary>
        private bool TryGetPart(Package package, Uri uri, out PackagePart part)
        {
            try
            {
                part = package.GetPart(uri);
            }
            catch (InvalidOperationException)
            {
                part = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each of the three rewrites its list in place and keeps every entry at its index.
        /// </summary>
        private void LoadDeviceAttachments(DeviceTypes.DeviceType deviceType)
        {
            LoadDeviceImages(deviceType);
            LoadDeviceDocuments(deviceType);
            LoadProtocolSupportedFiles(deviceType);
        }

        private void LoadDeviceDocuments(DeviceTypes.DeviceType deviceType)
        {
            // Entries are replaced by index and never removed. An id with no matching relationship
            // or part leaves a null at its position: ids [a, b] with only a resolvable become
            // [path of a, null].
            for (var index = 0; index < deviceType.Documents.Count; index++)
            {
                var relationshipId = deviceType.Documents[index];
                var packageRelationship = _CatalogDocuments.FirstOrDefault(r => r.Id == relationshipId);
                if (packageRelationship == null)
                {
                    deviceType.Documents[index] = null;
                    continue;
                }

                var imagePartUri = PackUriHelper.ResolvePartUri(packageRelationship.SourceUri, packageRelationship.TargetUri);
                PackagePart imagePart;
                if (TryGetPart(packageRelationship.Package, imagePartUri, out imagePart))
                {
                    deviceType.Documents[index] = imagePartUri.OriginalString;
                }
                else
                {
                    deviceType.Documents[index] = null;
                }
            }
        }

        private void LoadDeviceImages(DeviceTypes.DeviceType deviceType)
        {
            // Same in-place rewrite as LoadDeviceDocuments, but looked up in the image
            // relationships.
            for (var index = 0; index < deviceType.Images.Count; index++)
            {
                var relationshipId = deviceType.Images[index];
                var packageRelationship = _CatalogImages.FirstOrDefault(r => r.Id == relationshipId);
                if (packageRelationship == null)
                {
                    deviceType.Images[index] = null;
                    continue;
                }

                var imagePartUri = PackUriHelper.ResolvePartUri(packageRelationship.SourceUri, packageRelationship.TargetUri);
                PackagePart imagePart;
                if (TryGetPart(packageRelationship.Package, imagePartUri, out imagePart))
                {
                    deviceType.Images[index] = imagePartUri.OriginalString;
                }
                else
                {
                    deviceType.Images[index] = null;
                }
            }
        }

        private void LoadProtocolSupportedFiles(DeviceTypes.DeviceType deviceType)
        {
            // Each interface's support file list is rewritten in place, looked up in the protocol
            // relationships.
            foreach (var communicationInterface in deviceType.Interfaces)
            {
                for (var index = 0; index < communicationInterface.CommunicationProfileSupportFiles.Count; index++)
                {
                    var relationshipId = communicationInterface.CommunicationProfileSupportFiles[index];
                    var packageRelationship = _CatalogProtocolSupportedFiles.FirstOrDefault(r => r.Id == relationshipId);
                    if (packageRelationship == null)
                    {
                        communicationInterface.CommunicationProfileSupportFiles[index] = null;
                        continue;
                    }

                    var imagePartUri = PackUriHelper.ResolvePartUri(packageRelationship.SourceUri, packageRelationship.TargetUri);
                    PackagePart imagePart;
                    if (TryGetPart(packageRelationship.Package, imagePartUri, out imagePart))
                    {
                        communicationInterface.CommunicationProfileSupportFiles[index] = imagePartUri.OriginalString;
                    }
                    else
                    {
                        communicationInterface.CommunicationProfileSupportFiles[index] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the EDD part path without its leading slash, so /edd/dev.fm8 becomes
        /// edd/dev.fm8; the other attachment paths keep the slash. Returns null if the id matches
        /// no EDD relationship or the part is missing.
        /// </summary>
        private string GetEddFilePath(string id)
        {
            var packageRelationship = _CatalogEdds.FirstOrDefault(r => r.Id == id);
            if (packageRelationship == null)
            {
                return null;
            }

            var imagePartUri = PackUriHelper.ResolvePartUri(packageRelationship.SourceUri, packageRelationship.TargetUri);
            PackagePart imagePart;
            if (TryGetPart(packageRelationship.Package, imagePartUri, out imagePart))
            {
                return imagePart.Uri.OriginalString.TrimStart('/');
            }

            return null;
        }

        /// <summary>
        /// A zero-length part gives null, not an empty string. StreamReader takes the encoding from
        /// a byte order mark and otherwise reads UTF-8.
        /// </summary>
        private static string GetPartContent(PackagePart part)
        {
            using (var inputStream = part.GetStream())
            {
                if (inputStream.Length <= 0)
                {
                    return null;
                }

                var reader = new StreamReader(inputStream);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// One DeviceTypeSet entry per catalog device type, in catalog order.
        /// </summary>
        private List<DeviceType> ParseDeviceTypes()
        {
            var deviceTypes = new List<DeviceType>();
            foreach (var deviceType in _PackageInfo.Catalog.DeviceTypes)
            {
                var type = ParseDeviceType(deviceType);
                deviceTypes.Add(type);
            }

            return deviceTypes;
        }

        /// <summary>
        /// Order matters here: both codes must be set before GetDeviceTypeId, which builds the id
        /// from them. A code that did not parse is 0 with its Valid flag false, and that 0 still
        /// goes into the id.
        /// </summary>
        private DeviceType ParseDeviceType(DeviceTypes.DeviceType deviceTypeXml)
        {
            var deviceType = new DeviceType();
            deviceType.Name = GetDeviceTypeName(deviceTypeXml);
            // LoadDeviceEdd has already rewritten this to a part path or null.
            deviceType.EddFilePath = deviceTypeXml.Edd;
            deviceType.CommunicationInterfaces = GetCommInterfaces(deviceTypeXml);
            deviceType.Classification = deviceTypeXml.ClassificationId.ToString();
            int deviceTypeCode;
            deviceType.DeviceTypeCodeValid = TryGetDeviceTypeCode(deviceTypeXml, out deviceTypeCode);
            deviceType.DeviceTypeCode = deviceTypeCode;
            int manufacturerCode;
            deviceType.ManufacturerCodeValid = TryGetManufacturerCode(deviceTypeXml, out manufacturerCode);
            deviceType.ManufacturerCode = manufacturerCode;
            deviceType.Id = GetDeviceTypeId(_PackageInfo, deviceType, deviceTypeXml);
            var packageDeviceRevisions = GetDeviceRevisions(deviceTypeXml);
            // Keeps the raw revision strings. The two lists below hold only the revisions
            // GetDeviceRevisions could parse, so their counts can differ from this one.
            deviceType.DeviceRevisionOrigins = deviceTypeXml.SupportedDeviceRevisions;
            deviceType.DeviceRevisions = packageDeviceRevisions.Select(x => x.Revision).ToList();
            deviceType.DeviceRevisionVersions = packageDeviceRevisions.Select(x => x.Version).ToList();
            // CommandAdd stores these rows; a catalog without ListOfSupportedUips gives an empty list.
            deviceType.SupportedUips = (deviceTypeXml.SupportedUips ?? new List<DeviceTypes.SupportedUip>())
                .Select(x => new DeviceTypeSet.SupportedUip { UipGuid = x.UipGuid, Name = x.Name, Optional = x.Optional, Version = x.Version })
                .ToList();

            // All four methods append to one Documents list: images first, then documents, the
            // manufacturer image and support files. A null ParseDocument result is appended as
            // null.
            ParseImages(deviceTypeXml, deviceType);
            ParseDocuments(deviceTypeXml, deviceType);
            ParseManufacturerImage(deviceType);
            ParseProtocolSupportedFiles(deviceTypeXml, deviceType);

            return deviceType;
        }

        private void ParseImages(DeviceTypes.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            foreach (var fileName in deviceTypeXml.Images)
            {
                var document = ParseDocument(fileName, DocumentSource.Images);
                deviceType.Documents.Add(document);
            }
        }

        private void ParseDocuments(DeviceTypes.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            foreach (var fileName in deviceTypeXml.Documents)
            {
                var document = ParseDocument(fileName, DocumentSource.Documents);
                deviceType.Documents.Add(document);
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, which is what an unresolved attachment became
        /// during loading, and for an extension that maps to no DocumentType. Each call makes a new
        /// random Id, so parsing the same package twice gives different ids.
        /// </summary>
        public static Document ParseDocument(string fileName, DocumentSource source)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            DocumentType type;
            if (TryGetDocumentType(fileName, out type) == false)
            {
                return null;
            }

            var document = new Document
            {
                Id = Guid.NewGuid().ToString(),
                FileName = fileName,
                DocumentType = type.ToString(),
                DocumentSource = source
            };

            return document;
        }

        /// <summary>
        /// The extension is matched against DocumentType names, ignoring case: image.png gives
        /// .png, then png, then PNG. A name with no extension returns false and leaves PNG in
        /// documentType; a failed Enum.TryParse sets it to the enum's default instead.
        /// </summary>
        public static bool TryGetDocumentType(string fileName, out DocumentType documentType)
        {
            documentType = DocumentType.PNG;
            var extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            extension = extension.TrimStart('.');
            return Enum.TryParse(extension, true, out documentType);
        }

        private void ParseManufacturerImage(DeviceType deviceType)
        {
            // This is null after LoadManufacturerImage when the id did not resolve.
            if (string.IsNullOrEmpty(_PackageInfo.Catalog.ManufacturerImage))
            {
                // no image set
                return;
            }

            // The same manufacturer image is added to the Documents of every device type.
            var document = ParseDocument(_PackageInfo.Catalog.ManufacturerImage, DocumentSource.ManufacturerImage);
            deviceType.Documents.Add(document);
        }

        private void ParseProtocolSupportedFiles(DeviceTypes.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            if (deviceTypeXml.Interfaces == null)
            {
                return;
            }

            foreach (var communicationInterface in deviceTypeXml.Interfaces)
            {
                foreach (var fileName in communicationInterface.CommunicationProfileSupportFiles)
                {
                    var document = ParseDocument(fileName, DocumentSource.CommunicationProfileSupportFiles);
                    deviceType.Documents.Add(document);
                }
            }
        }

        private void LoadDeviceEdd(DeviceTypes.DeviceType deviceTypeXml)
        {
            // Replaces the relationship id in the catalog with the part path, so ParseDeviceType
            // later copies a path, not an id.
            var eddFilePath = GetEddFilePath(deviceTypeXml.Edd);
            deviceTypeXml.Edd = eddFilePath;
        }

        /// <summary>
        /// Only values starting with lowercase "0x" are read. The first hex value that parses
        /// gives true. The method returns false early, after logging, on the
        /// first hex value that cannot be parsed.
        /// </summary>
        private bool TryGetManufacturerCode(DeviceTypes.DeviceType deviceTypeXml, out int manufacturerCode)
        {
            manufacturerCode = 0;
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var manufacturerCodeText = commInterface.Manufacturer;
                if (string.IsNullOrEmpty(manufacturerCodeText))
                {
                    continue;
                }

                if (manufacturerCodeText.StartsWith("0x"))
                {
                    // For example, 0x1A2B gives 6699. AllowHexSpecifier accepts no whitespace
                    // around the digits, and values without the 0x prefix are skipped without
                    // logging.
                    var success = int.TryParse(manufacturerCodeText.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out manufacturerCode);
                    if (success)
                    {
                        return true;
                    }

                    var msg = "Error parsing commInterface.Manufacturer '" + commInterface.Manufacturer + "'";
                    _Logger.Error(this, msg);
                    return success;
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the same rule as TryGetManufacturerCode but reads each interface's DeviceModel.
        /// The first value with a lowercase 0x prefix decides the result: true if its hex parses,
        /// false after logging if not.
        /// </summary>
        private bool TryGetDeviceTypeCode(DeviceTypes.DeviceType deviceTypeXml, out int deviceTypeCode)
        {
            deviceTypeCode = 0;
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var deviceTypeCodeText = commInterface.DeviceModel;
                if (string.IsNullOrEmpty(deviceTypeCodeText))
                {
                    continue;
                }

                if (deviceTypeCodeText.StartsWith("0x"))
                {
                    // HexNumber also accepts whitespace around the digits. Eight hex digits fill
                    // the int, so 0x00FF gives 255 while 0xFFFFFFFF gives -1, and more than eight
                    // digits fail.
                    var success = int.TryParse(deviceTypeCodeText.Substring(2), NumberStyles.HexNumber, CultureInfo.InstalledUICulture, out deviceTypeCode);
                    if (success)
                    {
                        return true;
                    }

                    var msg = "Expected value beginning with '0x' an containing hex value, was '" + deviceTypeCodeText + "'";
                    _Logger.Error(this, msg);
                    return success;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when no interface profile maps to a known protocol. Otherwise it returns an
        /// upper-case EddGuid string built from both codes, the protocol and the major number of
        /// the catalog version.
        /// </summary>
        private string GetDeviceTypeId(PackageInfo packageInfo, DeviceType deviceType, DeviceTypes.DeviceType deviceTypeXml)
        {
            var commProtocol = FindSupportedCommunicationProtocol(deviceTypeXml.Interfaces);
            if (commProtocol == CommunicationProtocol.Unknown)
            {
                return null;
            }

            Version packageVersion;
            // Wildcards become zero before parsing, so 2.1.* becomes 2.1.0 with major 2.
            // Version.TryParse needs at least two parts, so a bare 2, or any version that still
            // fails, falls back to 0.0 with major 0.
            if (Version.TryParse(packageInfo.Catalog.Version.Replace('*', '0'), out packageVersion) == false)
            {
                packageVersion = new Version();
            }

            var eddGuid = new EddGuid(deviceType.ManufacturerCode, deviceType.DeviceTypeCode, _EddGuidVersion, EddGuidType.DeviceType, commProtocol, 1, packageVersion.Major);
            return eddGuid.ToString().ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the protocol of the first profile name that parses as a CommunicationProfile,
        /// case-sensitively, and maps to a known protocol, checking interfaces in order. Returns
        /// Unknown when none does, including for an empty list.
        /// </summary>
        public static CommunicationProtocol FindSupportedCommunicationProtocol(List<DeviceTypes.CommunicationInterface> communicationInterfaces)
        {
            var commProt = CommunicationProtocol.Unknown;
            foreach (var deviceTypeCommInterface in communicationInterfaces)
            {
                foreach (var commProfileName in deviceTypeCommInterface.CommunicationProfiles)
                {
                    CommunicationProfile profile;
                    if (Enum.TryParse(commProfileName, out profile))
                    {
                        commProt = profile.ToCommunicationProtocol();
                        if (commProt != CommunicationProtocol.Unknown)
                        {
                            break;
                        }
                    }
                }

                // Carries the inner loop's break out to the outer loop.
                if (commProt != CommunicationProtocol.Unknown)
                {
                    break;
                }
            }

            return commProt;
        }

        /// <summary>
        /// Keeps the first non-empty value as a fallback and switches to the first entry whose lang
        /// contains en. For example, [de: Gerät, en-US: Device] gives Device, and an empty Name
        /// list gives null.
        /// </summary>
        private string GetDeviceTypeName(DeviceTypes.DeviceType deviceTypeXml)
        {
            string name = null;
            foreach (var localizedString in deviceTypeXml.Name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = localizedString.Value;
                }

                if (string.IsNullOrEmpty(localizedString.lang))
                {
                    continue;
                }

                if (localizedString.lang.Contains("en"))
                {
                    name = localizedString.Value;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Flattens interfaces into one entry per profile. An interface with two profiles yields
        /// two entries that share its DeviceModel and its version, with * replaced by 0.
        /// </summary>
        private List<CommunicationInterface> GetCommInterfaces(DeviceTypes.DeviceType deviceTypeXml)
        {
            var commInterfaces = new List<CommunicationInterface>();
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var version = commInterface.Version.Replace('*', '0');
                var deviceType = commInterface.DeviceModel;
                foreach (var key in commInterface.CommunicationProfiles)
                {
                    var iface = new CommunicationInterface
                    {
                        Profile = key,
                        Version = version,
                        DeviceType = deviceType
                    };
                    commInterfaces.Add(iface);
                }
            }

            return commInterfaces;
        }

        private List<DeviceRevision> GetDeviceRevisions(DeviceTypes.DeviceType deviceTypeXml)
        {
            var revisions = new List<DeviceRevision>();

            foreach (var supportedRevision in deviceTypeXml.SupportedDeviceRevisions)
            {
                if (string.IsNullOrEmpty(supportedRevision))
                {
                    continue;
                }

                // A bare number gets .0.0 because Version.TryParse needs at least two parts: 3
                // becomes 3.0.0, giving Revision 0x03, and 1.* becomes 1.0, giving 0x01. Strings
                // that still fail to parse are dropped.
                var revision = supportedRevision.Replace('*', '0');
                int number;
                if (int.TryParse(revision, out number))
                {
                    revision = revision + ".0.0";
                }

                Version version;
                if (Version.TryParse(revision, out version) == false)
                {
                    continue;
                }

                // Only the major number forms Revision, written as at least two upper-case hex
                // digits: 10 gives 0x0A and 300 gives 0x12C.
                var rev = new DeviceRevision
                {
                    Revision = "0x" + version.Major.ToString("X2"),
                    Version = version
                };
                revisions.Add(rev);
            }

            return revisions;
        }
    }
}
