/*
 * Reads an Open Packaging Conventions package read-only and turns its catalog into a PackageInfo.
 * ReadPackageContent locates the catalog through a package-level relationship and parses it with
 * CatalogParser. It then sorts the package and catalog relationships into lists by type, and
 * LoadRelationships rewrites relationship ids in the catalog DTO, in place, into part URIs or
 * null. ParseDeviceTypes then builds DeviceType objects from the rewritten DTO. The helpers share
 * _PackageInfo and the relationship lists, so they only work after ReadPackageContent has assigned
 * those fields, and the Load step must come before the Parse step.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    using Common = ZenbeFen.FdiDtm.Common;
    using RelationshipTypes = ZenbeFen.DtmManager.Infrastructure.PackageManagement.RelationshipSources;
    using DeviceType = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType;

    internal class PackageParser
    {
        #region Construction

        /// <summary>
        /// Only the path is checked for null. The logger is stored unchecked and is only used when
        /// a manufacturer or device model code fails to parse.
        /// </summary>
        public PackageParser([NotNull] string packagePath, int eddGuidVersion, ILoggerFacade logger)
        {
            if (packagePath == null)
            {
                throw new ArgumentNullException(nameof(packagePath));
            }

            _EddGuidVersion = eddGuidVersion;
            _PackagePath = packagePath;
            this._Logger = logger;
        }

        #endregion

        #region private interface

        /// <summary>
        /// A missing catalog relationship or catalog part gives NotAnEddPackage, and a
        /// BrokenCatalogException gives ParseError. Exceptions from Package.Open, or from any other
        /// step, reach the caller. The package stays open only for this call, so every part lookup
        /// must happen inside the using block.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = ExceptionHandling.TryParse)]
        public PackageInfo ReadPackageContent()
        {
            using (var package = Package.Open(_PackagePath, FileMode.Open, FileAccess.Read))
            {
                var packageRelationships = package.GetRelationships();
                // Read catalog
                var relationship = packageRelationships.FirstOrDefault(r => r.RelationshipType == RelationshipTypes.Catalog);
                if (relationship == null)
                {
                    // Incorrect package structure
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = Interfaces.DataObjects.PackageState.NotAnEddPackage
                    };
                }

                // The target URI is relative to the relationship source, so it is resolved against
                // the source to get an absolute part URI for GetPart.
                var catalogPartUri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
                PackagePart catalogPart;
                if (!TryGetPart(package, catalogPartUri, out catalogPart))
                {
                    // Catalog missing
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = Interfaces.DataObjects.PackageState.NotAnEddPackage
                    };
                }

                // An empty catalog part yields null here, and that null is passed on to
                // CatalogParser.Parse.
                var catalog = GetPartContent(catalogPart);

                var catalogParser = new CatalogParser();
                Catalog catalogDto;
                try
                {
                    catalogDto = catalogParser.Parse(catalog);
                }
                catch (BrokenCatalogException)
                {
                    return new PackageInfo(_PackagePath)
                    {
                        PackageState = Interfaces.DataObjects.PackageState.ParseError
                    };
                }

                // The result is stored in a field because the Load and Parse helpers below read
                // and change it rather than taking it as a parameter.
                _PackageInfo = new PackageInfo(catalogDto.PackageType, _PackagePath)
                {
                    Catalog = catalogDto,
                    ManufacturerName = catalogDto.ManufacturerName,
                    ManufacturerContact = catalogDto.ManufacturerContact?.Value,
                    ManufacturerUrl = catalogDto.ManufacturerUrl
                };

                // UIPs come from package-level relationships. EDDs, images, documents and protocol
                // files come from relationships on the catalog part, so the two sets of
                // relationships are searched separately.
                _PackageUips = packageRelationships.Where(r => r.RelationshipType == RelationshipTypes.Uip).ToList();

                var catalogPartRelationships = catalogPart.GetRelationships();
                _CatalogEdds =
                    catalogPartRelationships.Where(r => r.RelationshipType == RelationshipTypes.Edd).ToList();
                _CatalogImages =
                    catalogPartRelationships.Where(r => r.RelationshipType == RelationshipTypes.AttachmentImage)
                        .ToList();
                _CatalogDocuments =
                    catalogPartRelationships.Where(
                        r => r.RelationshipType == RelationshipTypes.AttachmentDocu).ToList();
                _CatalogProtocolSupportedFiles =
                    catalogPartRelationships.Where(
                        r => r.RelationshipType == RelationshipTypes.AttachmentProtocol).ToList();

                // This must run before ParseDeviceTypes, because it replaces ids in catalogDto
                // with resolved part paths, and ParseDeviceTypes reads those paths.
                LoadRelationships();

                this._PackageInfo.Devices = ParseDeviceTypes();
                this._PackageInfo.PackageState = Interfaces.DataObjects.PackageState.ValidNotImported;
                // catalogDto.ManufacturerImage has already been rewritten by
                // LoadManufacturerImage, so it holds the resolved URI or null, not the catalog id.
                this._PackageInfo.ManufacturerImage = catalogDto.ManufacturerImage;

                // The certificate may be attached to the package or to the catalog part.
                // Package-level relationships come first in the union, so a package-level
                // certificate wins when both exist.
                ParseRegistrationCert(package,
                    packageRelationships.Where(r => r.RelationshipType == RelationshipTypes.AttachmentRegistrationCert)
                    .Union(catalogPartRelationships.Where(r => r.RelationshipType == RelationshipTypes.AttachmentRegistrationCert))
                    .ToList());
                return _PackageInfo;
            }
        }

        /// <summary>
        /// Any failure is reported as NotPresent with a null certificate: no matching relationship,
        /// no target part, or any exception thrown by the parser. Only a successful parse sets Ok.
        /// </summary>
        private void ParseRegistrationCert(Package package, List<PackageRelationship> relationships)
        {
            var certRelationship = relationships.FirstOrDefault(
                r => r.RelationshipType == RelationshipTypes.AttachmentRegistrationCert);
            if (certRelationship == null)
            {
                _PackageInfo.CertificateStatus = CertificateStatus.NotPresent;
                _PackageInfo.RegistrationCert = null;
                return;
            }

            var certPartUri = PackUriHelper.ResolvePartUri(
                certRelationship.SourceUri, certRelationship.TargetUri);

            PackagePart certPart;
            if (!TryGetPart(package, certPartUri, out certPart))
            {
                _PackageInfo.CertificateStatus = CertificateStatus.NotPresent;
                _PackageInfo.RegistrationCert = null;
                return;
            }

            var cert = GetPartContent(certPart);

            var registrationCertParser = new RegistrationCertParser();
            try
            {
                _PackageInfo.RegistrationCert = registrationCertParser.Parse(cert);
                _PackageInfo.CertificateStatus = CertificateStatus.Ok;
            }
            catch
            {
                _PackageInfo.CertificateStatus = CertificateStatus.NotPresent;
                _PackageInfo.RegistrationCert = null;
            }
        }

        /// <summary>
        /// The package-level items are resolved first, then each catalog device type, all by
        /// mutating the catalog DTO held in _PackageInfo.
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
            foreach (var deviceType in _PackageInfo.Catalog.DeviceTypes)
            {
                LoadDeviceAttachments(deviceType);
                LoadDeviceEdd(deviceType);
            }
        }

        /// <summary>
        /// The catalog stores a relationship id here. It is replaced by the absolute part URI, or
        /// set to null when no image relationship has that id or the target part does not exist.
        /// </summary>
        private void LoadManufacturerImage()
        {
            var id = _PackageInfo.Catalog.ManufacturerImage;
            var relationship =
                _CatalogImages.FirstOrDefault(r => r.Id == id);
            if (relationship == null)
            {
                _PackageInfo.Catalog.ManufacturerImage = null;
                return;
            }

            var uri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
            PackagePart part;
            if (!TryGetPart(relationship.Package, uri, out part))
            {
                _PackageInfo.Catalog.ManufacturerImage = null;
                return;
            }

            _PackageInfo.Catalog.ManufacturerImage = uri.OriginalString;
        }

        /// <summary>
        /// A null is added for a UIP whose part is missing. This keeps exactly one entry per UIP
        /// relationship in Uips, in relationship order.
        /// </summary>
        private void LoadUips()
        {
            foreach (var uipRelationship in this._PackageUips)
            {
                var uri = PackUriHelper.ResolvePartUri(uipRelationship.SourceUri, uipRelationship.TargetUri);
                PackagePart uipPart;
                if (TryGetPart(uipRelationship.Package, uri, out uipPart))
                {
                    this._PackageInfo.Uips.Add(uipPart.Uri.OriginalString);
                }
                else
                {
                    this._PackageInfo.Uips.Add(null);
                }
            }
        }

        /// <summary>
        /// Package.GetPart throws InvalidOperationException when no part exists at the URI, and
        /// only that exception is turned into false. Other exceptions, for example from a malformed
        /// URI, are not caught.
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

        private void LoadDeviceAttachments(Common.DeviceType deviceType)
        {
            LoadDeviceImages(deviceType);
            LoadDeviceDocuments(deviceType);
            LoadProtocolSupportedFiles(deviceType);
        }

        /// <summary>
        /// Each entry is replaced in place, so the list keeps its length and order. For example, a
        /// document id whose relationship targets /docs/manual.pdf becomes "/docs/manual.pdf",
        /// while an unknown id or a missing part becomes null.
        /// </summary>
        private void LoadDeviceDocuments(Common.DeviceType deviceType)
        {
            for (var i = 0; i < deviceType.Documents.Count; i++)
            {
                var id = deviceType.Documents[i];
                var relationship = _CatalogDocuments.FirstOrDefault(r => r.Id == id);
                if (relationship == null)
                {
                    deviceType.Documents[i] = null;
                    continue;
                }
                var uri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
                PackagePart part;
                if (TryGetPart(relationship.Package, uri, out part))
                {
                    deviceType.Documents[i] = uri.OriginalString;
                }
                else
                {
                    deviceType.Documents[i] = null;
                }
            }
        }

        /// <summary>
        /// Images are resolved the same way as documents, but against the catalog image
        /// relationships.
        /// </summary>
        private void LoadDeviceImages(Common.DeviceType deviceType)
        {
            for (var i = 0; i < deviceType.Images.Count; i++)
            {
                var id = deviceType.Images[i];
                var relationship = _CatalogImages.FirstOrDefault(r => r.Id == id);
                if (relationship == null)
                {
                    deviceType.Images[i] = null;
                    continue;
                }
                var uri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
                PackagePart part;
                if (TryGetPart(relationship.Package, uri, out part))
                {
                    deviceType.Images[i] = uri.OriginalString;
                }
                else
                {
                    deviceType.Images[i] = null;
                }
            }
        }

        /// <summary>
        /// Support files are listed per communication interface, so each interface's list is
        /// rewritten in place, with null for unresolved ids.
        /// </summary>
        private void LoadProtocolSupportedFiles(Common.DeviceType deviceType)
        {
            foreach (var commInterface in deviceType.Interfaces)
            {
                for (var i = 0; i < commInterface.CommunicationProfileSupportFiles.Count; i++)
                {
                    var id = commInterface.CommunicationProfileSupportFiles[i];
                    var relationship = _CatalogProtocolSupportedFiles.FirstOrDefault(r => r.Id == id);
                    if (relationship == null)
                    {
                        commInterface.CommunicationProfileSupportFiles[i] = null;
                        continue;
                    }
                    var uri = PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri);
                    PackagePart part;
                    if (TryGetPart(relationship.Package, uri, out part))
                    {
                        commInterface.CommunicationProfileSupportFiles[i] = uri.OriginalString;
                    }
                    else
                    {
                        commInterface.CommunicationProfileSupportFiles[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// The returned path has its leading slash removed, so "/edd/device.edd" becomes
        /// "edd/device.edd". It returns null when the id has no EDD relationship or the target part
        /// is missing.
        /// </summary>
        private string GetEddFilePath(string id)
        {
            var eddAttachmentRelationship = _CatalogEdds.FirstOrDefault(r => r.Id == id);
            if (eddAttachmentRelationship == null)
            {
                return null;
            }

            var eddAttachmentPartUri = PackUriHelper.ResolvePartUri(
                eddAttachmentRelationship.SourceUri, eddAttachmentRelationship.TargetUri);

            PackagePart part;
            if (TryGetPart(eddAttachmentRelationship.Package, eddAttachmentPartUri, out part))
            {
                return part.Uri.OriginalString.TrimStart(new[] { '/' });
            }

            return null;
        }

        /// <summary>
        /// A zero-length stream returns null instead of an empty string. StreamReader detects the
        /// text encoding from a byte order mark and otherwise assumes UTF-8.
        /// </summary>
        private static string GetPartContent(PackagePart part)
        {
            using (var stream = part.GetStream())
            {
                if (stream.Length <= 0)
                {
                    return null;
                }

                var reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// This produces one DeviceType per catalog device type, in catalog order.
        /// </summary>
        private ICollection<DeviceType> ParseDeviceTypes()
        {
            var deviceTypes = new List<DeviceType>();
            foreach (var xml in _PackageInfo.Catalog.DeviceTypes)
            {
                var deviceType = ParseDeviceType(xml);
                deviceTypes.Add(deviceType);
            }
            return deviceTypes;
        }

        /// <summary>
        /// The order of the steps matters. The codes must be set before GetDeviceTypeId, which
        /// reads them from deviceType. EddFilePath is whatever LoadDeviceEdd left in the DTO: a
        /// package-relative path or null.
        /// </summary>
        private DeviceType ParseDeviceType(Common.DeviceType deviceTypeXml)
        {
            var deviceType = new DeviceType();

            deviceType.Name = GetDeviceTypeName(deviceTypeXml);
            deviceType.EddFilePath = deviceTypeXml.Edd;
            deviceType.CommunicationInterfaces = GetCommInterfaces(deviceTypeXml);
            deviceType.Classification = deviceTypeXml.ClassificationId.ToString();

            int deviceTypeCode;
            deviceType.DeviceTypeCodeValid = TryGetDeviceTypeCode(deviceTypeXml, out deviceTypeCode);
            deviceType.DeviceTypeCode = deviceTypeCode;
            int manufacturerCode;
            deviceType.ManufacturerCodeValid = TryGetManufacturerCode(deviceTypeXml, out manufacturerCode);
            deviceType.ManufacturerCode = manufacturerCode;

            // This is null when none of the device's interfaces lists a profile that maps to a
            // known communication protocol.
            deviceType.Id = GetDeviceTypeId(this._PackageInfo, deviceType, deviceTypeXml, this._EddGuidVersion);

            // DeviceRevisionOrigins keeps every raw catalog string, while the two derived lists
            // keep only the strings that parse. Their counts can therefore be smaller than the
            // origins count.
            var rev = GetDeviceRevisions(deviceTypeXml);
            deviceType.DeviceRevisionOrigins = deviceTypeXml.SupportedDeviceRevisions;
            deviceType.DeviceRevisions = rev.Select(x => x.Revision).ToList();
            deviceType.DeviceRevisionVersions = rev.Select(x => x.Version).ToList();

            // Documents are appended in a fixed order: images, documentation, the manufacturer
            // image, then protocol support files.
            this.ParseImages(deviceTypeXml, deviceType);
            this.ParseDocuments(deviceTypeXml, deviceType);
            this.ParseManufacturerImage(deviceType);
            this.ParseProtocolSupportedFiles(deviceTypeXml, deviceType);

            return deviceType;
        }

        private void ParseImages(Common.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            foreach (var image in deviceTypeXml.Images)
            {
                // The image entries are already resolved part URIs or nulls at this point, and
                // ParseDocument returns null for those nulls.
                var doc = ParseDocument(image, DocumentSource.CatalogRelationshipImages);

                deviceType.Documents.Add(doc);
            }
        }

        private void ParseDocuments(Common.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            foreach (var document in deviceTypeXml.Documents)
            {
                var doc = ParseDocument(document, DocumentSource.CatalogRelationshipDocumentation);
                deviceType.Documents.Add(doc);
            }
        }

        /// <summary>
        /// Each call creates a fresh random GUID as the document id, so parsing the same file twice
        /// gives different ids. The result is null for an empty name or an extension that does not
        /// match a DocumentType member.
        /// </summary>
        public static Document ParseDocument(string fileName, DocumentSource source)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            DocumentType type;
            if (!TryGetDocumentType(fileName, out type))
            {
                return null;
            }

            return new Document
            {
                Id = System.Guid.NewGuid().ToString(),
                FileName = fileName,
                DocumentType = type.ToString(),
                DocumentSource = source
            };
        }

        /// <summary>
        /// The extension is matched case-insensitively against the DocumentType member names after
        /// its dot is removed. For example, "/img/logo.PNG" gives "PNG", which matches a member
        /// named Png if one exists. A name with no extension returns false.
        /// </summary>
        public static bool TryGetDocumentType(string fileName, out DocumentType documentType)
        {
            documentType = DocumentType.Other;

            var extension = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            extension = extension.TrimStart(new[] { '.' });

            if (Enum.TryParse(extension, true, out documentType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The catalog has a single manufacturer image, so the same file is added as a separate
        /// document, with its own GUID, to every device type.
        /// </summary>
        private void ParseManufacturerImage(DeviceType deviceType)
        {
            if (string.IsNullOrEmpty(this._PackageInfo.Catalog.ManufacturerImage))
            {
                return;
            }

            var doc = ParseDocument(this._PackageInfo.Catalog.ManufacturerImage, DocumentSource.CatalogElementManufacturerImage);
            deviceType.Documents.Add(doc);
        }

        private void ParseProtocolSupportedFiles(Common.DeviceType deviceTypeXml, DeviceType deviceType)
        {
            if (deviceTypeXml.Interfaces == null)
            {
                return;
            }

            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                foreach (var file in commInterface.CommunicationProfileSupportFiles)
                {
                    var doc = ParseDocument(file, DocumentSource.CatalogRelationshipProtocolSupportFiles);
                    deviceType.Documents.Add(doc);
                }
            }
        }

        /// <summary>
        /// This replaces the catalog EDD relationship id on the DTO with the resolved
        /// package-relative path, or with null.
        /// </summary>
        private void LoadDeviceEdd(Common.DeviceType deviceTypeXml)
        {
            var eddFilePath = GetEddFilePath(deviceTypeXml.Edd);
            deviceTypeXml.Edd = eddFilePath;
        }

        /// <summary>
        /// Only the first interface whose Manufacturer starts with lowercase "0x" decides the
        /// result, and later interfaces are not examined. For example, "0x1A2B" yields 6699 and
        /// true. A value with no such interface returns false with the code left at 0.
        /// </summary>
        private bool TryGetManufacturerCode(Common.DeviceType deviceTypeXml, out int manufacturerCode)
        {
            manufacturerCode = 0;
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var manufacturer = commInterface.Manufacturer;
                if (!string.IsNullOrEmpty(manufacturer) && manufacturer.StartsWith("0x"))
                {
                    var isParsedCorrectly = int.TryParse(manufacturer.Substring(2), NumberStyles.AllowHexSpecifier,
                        CultureInfo.InvariantCulture,
                        out manufacturerCode);

                    if (!isParsedCorrectly)
                    {
                        var message = "Error parsing commInterface.Manufacturer '" + commInterface.Manufacturer + "'";
                        this._Logger.Error(message, null);
                    }

                    return isParsedCorrectly;
                }
            }
            return false;
        }

        /// <summary>
        /// Like the manufacturer code, the first interface whose DeviceModel starts with "0x"
        /// decides the result. For example, "0x00FF" yields 255, and a failed parse is logged and
        /// returns false.
        /// </summary>
        private bool TryGetDeviceTypeCode(Common.DeviceType deviceTypeXml, out int deviceTypeCode)
        {
            deviceTypeCode = 0;
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var deviceModel = commInterface.DeviceModel;
                if (!string.IsNullOrEmpty(deviceModel) && deviceModel.StartsWith("0x"))
                {
                    var isParsedCorrectly = int.TryParse(deviceModel.Substring(2), NumberStyles.HexNumber,
                        CultureInfo.  InstalledUICulture,
                        out deviceTypeCode);

                    if (!isParsedCorrectly)
                    {
                        var message = "Expected value beginning with '0x' an containing hex value, was '" + deviceModel + "'";
                        this._Logger.Error(message, null);
                    }

                    return isParsedCorrectly;
                }
            }
            return false;
        }

        /// <summary>
        /// The major version of the catalog package version feeds the GUID. For example, "2.1.*"
        /// becomes "2.1.0", which gives major 2. A version that does not parse falls back to new
        /// Version(), which gives major 0. The codes come from deviceType, so they are 0 when they
        /// could not be parsed.
        /// </summary>
        private string GetDeviceTypeId(PackageInfo packageInfo, DeviceType deviceType, Common.DeviceType deviceTypeXml, int eddGuidVersion)
        {
            var communicationProtocol = FindSupportedCommunicationProtocol(deviceTypeXml.Interfaces);

            if (communicationProtocol == CommunicationProtocol.Unknown)
            {
                return null;
            }

            Version version;
            if (!Version.TryParse(packageInfo.Catalog.Version.Replace('*', '0'), out version))
            {
                version = new Version();
            }

            var gid = new EddGuid(
                deviceType.ManufacturerCode,
                deviceType.DeviceTypeCode,
                eddGuidVersion,
                EddGuidType.CommonDataType,
                communicationProtocol,
                1,
                version.Major);

            return gid.ToString().ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The inner break only leaves the profile loop, so the second check is needed to stop the
        /// interface loop as well. Profile names are matched case-sensitively, and profiles that do
        /// not parse or map to Unknown are skipped.
        /// </summary>
        private static CommunicationProtocol FindSupportedCommunicationProtocol(List<Common.CommunicationInterface> communicationInterfaces)
        {
            var communicationProtocol = CommunicationProtocol.Unknown;
            foreach (var communicationInterface in communicationInterfaces)
            {
                foreach (var communicationProfileStr in communicationInterface.CommunicationProfiles)
                {
                    CommunicationProfile profile;
                    if (Enum.TryParse(communicationProfileStr, out profile))
                    {
                        communicationProtocol = profile.ToCommunicationProtocol();
                        if (communicationProtocol != CommunicationProtocol.Unknown)
                        {
                            break;
                        }
                    }
                }

                if (communicationProtocol != CommunicationProtocol.Unknown)
                {
                    break;
                }
            }

            return communicationProtocol;
        }

        /// <summary>
        /// The first non-empty name value is the fallback, and the first entry whose lang contains
        /// "en" replaces it and ends the search. For example, [de "Sensor", en "Sensor EN"] gives
        /// "Sensor EN", and a German-only list gives "Sensor".
        /// </summary>
        private string GetDeviceTypeName(Common.DeviceType deviceTypeXml)
        {
            string deviceName = null;
            foreach (var name in deviceTypeXml.Name)
            {
                if (string.IsNullOrEmpty(deviceName))
                {
                    deviceName = name.Value;
                }
                if (!string.IsNullOrEmpty(name.lang) && name.lang.Contains("en"))
                {
                    deviceName = name.Value;
                    break;
                }
            }
            return deviceName;
        }

        /// <summary>
        /// One entry is made for each pair of interface and profile. An interface with two profiles
        /// gives two entries sharing its version and device model, and an interface with no
        /// profiles gives none.
        /// </summary>
        private List<Interfaces.DataObjects.DataContainer.DeviceTypeSet.CommunicationInterface> GetCommInterfaces(Common.DeviceType deviceTypeXml)
        {
            var interfaces = new List<Interfaces.DataObjects.DataContainer.DeviceTypeSet.CommunicationInterface>();
            foreach (var commInterface in deviceTypeXml.Interfaces)
            {
                var version = commInterface.Version.Replace('*', '0');

                var deviceType = commInterface.DeviceModel;
                foreach (var communicationProfile in commInterface.CommunicationProfiles)
                {
                    var item = new Interfaces.DataObjects.DataContainer.DeviceTypeSet.CommunicationInterface()
                    {
                        Profile = communicationProfile,
                        Version = version,
                        DeviceType = deviceType
                    };
                    interfaces.Add(item);
                }
            }
            return interfaces;
        }

        /// <summary>
        /// A bare integer such as "3" becomes "3.0.0", because Version.TryParse needs at least two
        /// components. Wildcards become zeros, so "1.*" becomes "1.0". The revision string is the
        /// major version as two-digit uppercase hex: for example, "12" gives "0x0C". Empty or
        /// unparseable entries are skipped.
        /// </summary>
        private List<DeviceRevision> GetDeviceRevisions(Common.DeviceType deviceTypeXml)
        {
            var result = new List<DeviceRevision>();
            foreach (var supportedDeviceRevision in deviceTypeXml.SupportedDeviceRevisions)
            {
                if (string.IsNullOrEmpty(supportedDeviceRevision))
                {
                    continue;
                }

                var ver = supportedDeviceRevision.Replace('*', '0');
                int intVer;
                if (int.TryParse(ver, out intVer))
                {
                    ver += ".0.0";
                }

                Version version;
                if (!Version.TryParse(ver, out version))
                {
                    continue;
                }

                var item = new DeviceRevision()
                {
                    Revision = $"0x{version.Major.ToString("X2")}",
                    Version = version
                };

                result.Add(item);
            }
            return result;
        }

        #endregion

        #region Private fields

        private readonly string _PackagePath;
        private readonly int _EddGuidVersion;
        private readonly ILoggerFacade _Logger;
        /// <summary>
        /// This is replaced by each ReadPackageContent call. The Load and Parse helpers assume it
        /// is already set and holds a catalog.
        /// </summary>
        private PackageInfo _PackageInfo;
        /// <summary>
        /// These lists are filtered by relationship type and filled before LoadRelationships. The
        /// catalog-level lists are searched by relationship id, and the UIP list is read in order.
        /// </summary>
        private List<PackageRelationship> _CatalogImages;
        private List<PackageRelationship> _CatalogEdds;
        private List<PackageRelationship> _CatalogDocuments;
        private List<PackageRelationship> _CatalogProtocolSupportedFiles;
        private List<PackageRelationship> _PackageUips;

        #endregion
    }
}
