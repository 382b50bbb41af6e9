/*
 * Reads the UIP catalog out of an OPC package file and turns it into a Uip description, then hands
 * that description's file to PackageDecompressor for extraction. ParseUip opens the package
 * read-only, pulls the catalog XML by content type and deserializes it into FdiDtm.Common.Uip. It
 * then copies selected values and records the source file name, which DecompressUip needs. Both
 * part lookups take the first part whose content type matches.
 */
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// Uip operations.
    /// </summary>
    public class PackageUipOperations
    {
        /// <summary>
        /// Content type that marks the UIP catalog part inside a package.
        /// </summary>
        private const string UipCatalogContentType = "application/vnd.fdi.package.uip.catalog+xml";

        /// <summary>
        /// Gets UIP target path.
        /// </summary>
        /// <param name="package">FDI package.</param>
        /// <param name="contentType">Package part content type.</param>
        /// <returns>Target path.</returns>
        public static string GetFirstPackagePartTarget(Package package, string contentType)
        {
            // The part's URI is returned as written in the package, or an empty string when no
            // part has this content type.
            var part = package.GetParts().FirstOrDefault(p => p != null && p.ContentType == contentType);
            if (part?.Uri != null)
            {
                return part.Uri.OriginalString;
            }

            return string.Empty;
        }

        /// <summary>
        /// Decompresses uip package to target path.
        /// </summary>
        /// <param name="uipInfo">Uip package.</param>
        /// <param name="targetFolder">Target folder.</param>
        public static void DecompressUip(Uip uipInfo, string targetFolder)
        {
            // The source file comes from OriginalFileName, which ParseUip sets, so the Uip must
            // carry that name.
            PackageDecompressor.DecompressUip(targetFolder, uipInfo.OriginalFileName);
        }

        /// <summary>
        /// Parses Uip.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public static Uip ParseUip(string fileName)
        {
            string uipXml;

            // The package is disposed before parsing, since only the catalog text is needed
            // afterward.
            using (var package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                uipXml = ExtractFileByContentType(package, UipCatalogContentType);
            }

            var uip = Parse(uipXml);
            uip.OriginalFileName = fileName;
            return uip;
        }

        private static Uip Parse(string xml)
        {
            var uip = new Uip();

            // The string is read as XML content, not as a file path, and a null XmlResolver keeps
            // external entities and DTDs from being fetched.
            using (XmlReader xmlReader = new XmlTextReader(xml, XmlNodeType.Document, null) { XmlResolver = null })
            {
                var serializer = new XmlSerializer(typeof(FdiDtm.Common.Uip));
                var uipFile = (FdiDtm.Common.Uip)serializer.Deserialize(xmlReader);

                // Each value is the first non-null one across all variants: StartElementName fills
                // both assembly paths, and RuntimeId becomes Runtime.
                var runtime = uipFile.UIPVariants.Select(x => x.StartElementName).FirstOrDefault(x => x != null);
                var assemblyName = uipFile.UIPVariants.Select(x => x.RuntimeId).FirstOrDefault(x => x != null);
                // When no variant states CPU information, "anyCPU" is used.
                var cpuInformation = uipFile.UIPVariants.Select(x => x.CpuInformation).FirstOrDefault(x => x != null) ??
                                     "anyCPU";

                uip.Id = uipFile.UipId;
                uip.Name = uipFile.Name;
                uip.Style = uipFile.UipStyle.ToString();
                uip.SystemLabel = uipFile.Name;
                uip.IsRestricted = false;
                uip.Assembly = new Assembly
                {
                    AbsolutePath = runtime,
                    RelativePath = runtime,
                };
                // Version.Parse throws on malformed version text, including that of any single
                // variant below, which aborts the whole parse.
                uip.Version = Version.Parse(uipFile.Version);
                uip.FdiVersionSupported = Version.Parse(uipFile.FdiVersionSupported);
                uip.Information = uipFile.Additional;
                uip.Runtime = assemblyName;
                uip.CpuInformation = cpuInformation;
                foreach (var variant in uipFile.UIPVariants)
                {
                    uip.UipVariants.Add(new UipVariant
                    {
                        PlatformId = variant.PlatformId,
                        Version = Version.Parse(variant.Version)
                    });
                }
            }
            return uip;
        }

        public static string ExtractFileByContentType(Package package, string contentType)
        {
            string result = null;
            var part = package.GetParts().FirstOrDefault(p => p != null && p.ContentType == contentType);
            if (part != null)
            {
                using (var stream2 = part.GetStream())
                {
                    // A missing part or an empty stream leaves the result null.
                    if (stream2.Length > 0)
                    {
                        result = new StreamReader(stream2).ReadToEnd();
                    }
                }
            }
            return result;
        }
    }
}
