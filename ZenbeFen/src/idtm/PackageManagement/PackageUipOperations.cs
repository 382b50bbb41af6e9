/*
 * Reads UIP packages, which are Open Packaging Convention files, and turns their catalog part into
 * a DeviceTypeSet.Uip. ParseUip opens the package read-only and pulls the part with the UIP
 * catalog content type out as text through ExtractFileByContentType. It closes the package and
 * then maps the deserialized Uip onto the device type set model. Part lookups match the first part
 * whose content type equals the given string exactly.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using ZenbeFen.idtm.CatalogManagement;
using DeviceTypeSet = ZenbeFen.idtm.CatalogManagement.DeviceTypeSet;

using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.idtm.PackageManagement
{
    public class PackageUipOperations
    {
        // content type uip = "application/vnd.fdi.package.uip.catalog+xml"
        const string UipCatalogContentType = "application/vnd.fdi.package.uip.catalog+xml";

        // gets the uri of the first package part with the given content type
        public static string GetFirstPackagePartTarget(Package package, string contentType)
        {
            var packageParts = package.GetParts();
            var part = packageParts.FirstOrDefault(p => p != null && p.ContentType == contentType);
            if ((part != null) && (part.Uri != null))
                return part.Uri.OriginalString;

            // A missing part, or one without a URI, yields an empty string, whereas
            // ExtractFileByContentType yields null.
            return string.Empty;
        }

        // decompress
        public static void DecompressUip(DeviceTypeSet.Uip uipInfo, string targetFolder)
        {
            // Passes the target folder first and then the original file name that ParseUip
            // recorded on the UIP.
            PackageDecompressor.DecompressUip(targetFolder, uipInfo.OriginalFileName);
        }

        // parse uip
        public static DeviceTypeSet.Uip ParseUip(string fileName)
        {
            string content;
            using (var package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                content = ExtractFileByContentType(package, UipCatalogContentType);
            }
            // The catalog text is parsed only after the package has been closed; a missing catalog
            // part leaves content null.
            var info = Parse(content);
            info.OriginalFileName = fileName;
            return info;
        }

        private static DeviceTypeSet.Uip Parse(string xml)
        {
            var result = new DeviceTypeSet.Uip();
            XmlSerializer xs;
            Uip uip;
            using (XmlReader xmlReader = new XmlTextReader(xml, XmlNodeType.Document, null) { XmlResolver = null })
            {
                xs = new XmlSerializer(typeof(Uip));
                uip = (Uip)xs.Deserialize(xmlReader);
            }
            // Each value comes from the first variant that has one, so with variants whose start
            // element names are null and "ui.dll", the assembly path is "ui.dll".
            var runtimeAssemblyPathOption1 = uip.UIPVariants.Select(x => x.StartElementName)
                .FirstOrDefault(x => x != null);
            var profile = uip.UIPVariants.Select(x => x.RuntimeId)
                .FirstOrDefault(x => x != null);
            // When no variant names a CPU, the UIP is recorded as "anyCPU".
            var cpuInfo = uip.UIPVariants.Select(x => x.CpuInformation)
                .FirstOrDefault(x => x != null)
                ?? "anyCPU";

            result.Id = uip.UipId;
            result.Name = uip.Name;
            result.Style = uip.UipStyle.ToString();
            result.SystemLabel = uip.Name;
            result.IsRestricted = false; // unknown

            // The same start element name serves as both the absolute and the relative path.
            result.Assembly = new DeviceTypeSet.Assembly()
            {
                AbsolutePath = runtimeAssemblyPathOption1,
                RelativePath = runtimeAssemblyPathOption1
            };

            // Version.Parse throws on text such as "1.x", so one malformed version in the header
            // or in any variant aborts the whole parse.
            result.Version = Version.Parse(uip.Version);
            result.FdiVersionSupported = Version.Parse(uip.FdiVersionSupported);
            result.Information = uip.Additional;
            result.Runtime = profile;
            result.CpuInformation = cpuInfo;

            foreach (var v in uip.UIPVariants)
            {
                result.UipVariants.Add(new DeviceTypeSet.UipVariant()
                {
                    PlatformId = v.PlatformId,
                    Version = Version.Parse(v.Version),
                });
            }

            return result;
        }

        // read inside the uip and get the string of specified <content type>
        public static string ExtractFileByContentType(Package package, string contentType)
        {
            string content = null;
            var packageParts = package.GetParts();
            var part = packageParts.FirstOrDefault(p => p != null && p.ContentType == contentType);
            if (part != null)
            {
                using (var stream = part.GetStream())
                {
                    // An empty part yields null, just like a missing one.
                    if (stream.Length > 0)
                    {
                        var streamReader = new StreamReader(stream);
                        content = streamReader.ReadToEnd();
                    }
                }
            }
            return content;
        }
    }
}
