/*
 * Reads UIP packages: ParseUip opens the package file read-only, takes the part whose content type
 * marks the UIP catalog, deserializes that XML and maps it onto a CatalogManagement Uip, recording
 * the file name so DecompressUip can later unpack the same file. PackageUipInfo is a separate
 * immutable record of a UIP's assembly path, label, style and restriction flag, and its two
 * runtime ids are the values AssemblyInfoRetriever.GetInfo switches on.
 */
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.CatalogManagement;
using static ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet;
using Uip = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.Uip;
using UipVariant = ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet.UipVariant;

namespace ZenbeFen.iDtm.PackageManagement
{
    public sealed class PackageUipInfo
    {
    	public const string RuntimeHtml1 = "FdiHtml1";
	    public const string RuntimeClr4 = ".NET Framework CLR4";


        public PackageUipInfo(string assemblyPath, string systemLabel, UipStyle style, bool isRestricted)
        {
            SystemLabel = systemLabel;
            Style = style;
            AssemblyPath = assemblyPath;
		    IsRestricted= isRestricted;
        }

        public string AssemblyPath { get; private set; } // e.g. subfolder/my.dll
        public string SystemLabel { get; private set; }
        public UipStyle Style { get; private set; }  //Gui oder remote
        public bool IsRestricted { get; private set; }
    }

    public class PackageUipOperations
    {
        const string UipCatalogContentType = "application/vnd.fdi.package.uip.catalog+xml";

        /// <summary>
        /// Relies on OriginalFileName, which ParseUip sets only after a successful parse, so
        /// uipInfo should come from ParseUip.
        /// </summary>
        public static void DecompressUip(Uip uipInfo, string targetFolder)
        {
          
            PackageDecompressor.DecompressUip(targetFolder, uipInfo.OriginalFileName);
        }

        /// <summary>
        /// Reports a missing file or a parse failure by returning false with error filled; on
        /// success error stays null and uipInfo is complete.
        /// </summary>
        public static bool ParseUip(string fileName, out Uip uipInfo, out string error)
        {
            uipInfo = null;
            error = null;
            if (!File.Exists(fileName))
            {
                error += "File " + fileName + " does not exist";
                return false;
            }

            string xml;
            // The package is closed before parsing; only the extracted XML text, or null when no
            // catalog part was found, is carried on.
            using (Package package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                xml = ExtractFileByContentType(package, UipCatalogContentType);
            }
            try
            {
                uipInfo = Parse(xml);
                uipInfo.OriginalFileName = fileName;
            }
            catch (System.Exception e)
            {
                // The error lists the inner message first, then the outer message and the raw XML,
                // so a serializer failure shows its underlying cause.
                if (e.InnerException!=null )
                {
                    error = e.InnerException.Message + System.Environment.NewLine;
                }
                error += e.Message + " by parsing xml file "+System.Environment.NewLine + xml;
                return false;
            }
            return true;
        }

   
        private static Uip Parse(string xml)
        {
            var uipInfo = new Uip();

            ZenbeFen.FdiDtm.Common.Uip deserialized;
            using (XmlTextReader textReader = new XmlTextReader(xml, XmlNodeType.Document, null))
            {
                textReader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer(typeof(ZenbeFen.FdiDtm.Common.Uip));
                deserialized = (ZenbeFen.FdiDtm.Common.Uip)serializer.Deserialize(textReader);
            }

            // Each of these takes the first non-null value across all variants, e.g. start
            // elements null and ui/app.dll give ui/app.dll; cpuInformation falls back to anyCPU
            // when no variant has one.
            var uipStartElementName = deserialized.UIPVariants.Select(x => x.StartElementName).FirstOrDefault(x => x != null);
            var uipRuntime = deserialized.UIPVariants.Select(x => x.RuntimeId).FirstOrDefault(x => x != null);
            var cpuInformation = deserialized.UIPVariants.Select(x => x.CpuInformation).FirstOrDefault(x => x != null) ?? "anyCPU";

            uipInfo.Id = deserialized.UipId;
            uipInfo.Name = deserialized.Name;
            uipInfo.Style = deserialized.UipStyle.ToString();
            uipInfo.SystemLabel = deserialized.Name;
            uipInfo.IsRestricted = false;
            uipInfo.Assembly = new Assembly() { AbsolutePath = uipStartElementName, RelativePath = uipStartElementName };
            // Version.Parse needs at least major and minor parts, so a value such as 1 throws;
            // ParseUip catches that and reports it.
            uipInfo.Version = System.Version.Parse(deserialized.Version);
            uipInfo.FdiVersionSupported = System.Version.Parse(deserialized.FdiVersionSupported);
            uipInfo.Information = deserialized.Additional;
            uipInfo.Runtime = uipRuntime;
            uipInfo.CpuInformation = cpuInformation;

            // One UipVariant per deserialized variant, in document order, keeping only its
            // platform id and parsed version.
            foreach (var variant in deserialized.UIPVariants)
            {
                uipInfo.UipVariants.Add(new UipVariant()
                {
                    PlatformId = variant.PlatformId,
                    Version = System.Version.Parse(variant.Version)
                });
            }
            return uipInfo;
        }

        public static string ExtractFileByContentType(Package package, string contentType)
        {
            string xmlContent = null;

            System.IO.Packaging.PackagePartCollection pkgParts = package.GetParts();
            // Only the first part with an exactly matching content type is read; the result is
            // null when no part matches or that part is empty.
            PackagePart pkgPart = pkgParts.FirstOrDefault(p=>p!=null && p.ContentType == contentType);
            if (pkgPart != null)
            {
                using (Stream packageStream = pkgPart.GetStream())
                {
                    if (packageStream.Length > 0)
                    {
                        StreamReader sRead = new StreamReader(packageStream);
                        xmlContent = sRead.ReadToEnd();
                    }
                }
            }
            return xmlContent;
        }
    }
}
