/*
 * Builds a small FDI device package on disk with System.IO.Packaging. Write creates the OPC
 * package and adds catalog.xml from the Catalog template and the EDD part, plus a nested UIP
 * package and a PDF manual when asked for. Each part is wired to the package or to the catalog
 * part through relationship types under the FDI relationship prefix. The catalog names the EDD and
 * the manual by the relationship ids edd1 and doc1, so those ids and the template's Edd and
 * Document elements must stay in step. The parameters vary the package id, version, manufacturer,
 * device model and which optional parts are present.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Text;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Writes a small FDI device package (.fdix, an OPC package): catalog.xml for one HART device type, its EDD and a
    /// PDF manual as catalog attachments. No signature and no registration certificate.
    /// </summary>
    internal static class FdiPackageFile
    {
        /// <summary>
        /// Prefix of every relationship type written here; the suffix names the role, such as
        /// package-catalog, edd or uip.
        /// </summary>
        private const string Relationships = "http://fdi-cooperation.com/2010/relationships/";

        /// <summary>
        /// Returns folder/name.fdix. FileMode.Create overwrites a package with the same name, so
        /// two packages in one folder need distinct names. A null packageId gets a fresh GUID, so
        /// repeated writes are distinct packages unless a test passes the same id.
        /// </summary>
        public static string Write(string folder, string name = "device", string packageId = null, string version = "1.0.0",
            int manufacturer = 0x1A, int deviceModel = 0x2B, bool withManual = true, string uipId = null)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name + ".fdix");
            using (var package = Package.Open(path, FileMode.Create))
            {
                var catalog = package.CreatePart(new Uri("/catalog.xml", UriKind.Relative), "text/xml");
                Write(catalog, Catalog(packageId ?? Guid.NewGuid().ToString(), version, manufacturer, deviceModel, withManual));
                package.CreateRelationship(catalog.Uri, TargetMode.Internal, Relationships + "package-catalog");

                var edd = package.CreatePart(new Uri("/edd/device.fm8", UriKind.Relative), "application/octet-stream");
                Write(edd, "tokenized EDD of " + name);
                // This relationship hangs off the catalog part, not the package, so its URI is
                // relative to /catalog.xml; its id edd1 is the one the catalog's Edd element
                // names.
                catalog.CreateRelationship(new Uri("edd/device.fm8", UriKind.Relative), TargetMode.Internal, Relationships + "edd", "edd1");

                if (uipId != null)
                {
                    // The UIP part's content is a complete OPC package of its own, which WriteUip
                    // writes into the part's stream.
                    var uip = package.CreatePart(new Uri("/UIP/device.uip", UriKind.Relative), "application/octet-stream");
                    using (var stream = uip.GetStream())
                        WriteUip(stream, uipId);
                    package.CreateRelationship(uip.Uri, TargetMode.Internal, Relationships + "uip");
                }

                if (withManual)
                {
                    var manual = package.CreatePart(new Uri("/attachments/manual.pdf", UriKind.Relative), "application/pdf");
                    Write(manual, "%PDF manual");
                    // The id doc1 must match the Document element that Catalog emits when
                    // withManual is true.
                    catalog.CreateRelationship(new Uri("attachments/manual.pdf", UriKind.Relative), TargetMode.Internal,
                        Relationships + "attachment-documentation", "doc1");
                }
            }
            // The path is returned only after the using block has disposed the package, so the
            // file is complete on disk.
            return path;
        }

        /// <summary>
        /// A UIP (itself an OPC package): its UipCatalog and UIP/ui.zip holding the UIP assembly (a copy of this one).
        /// </summary>
        private static void WriteUip(Stream target, string uipId)
        {
            // Disposing this nested package flushes its parts into the outer part's stream before
            // the caller's using closes that stream.
            using (var uip = Package.Open(target, FileMode.Create))
            {
                // The import tests expect the UIP to be installed under UIPs/<UipId>, and
                // StartElementName must equal the zip entry name TestUi.dll.
                Write(uip.CreatePart(new Uri("/UIP/UipCatalog.xml", UriKind.Relative), "application/vnd.fdi.package.uip.catalog+xml"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<p:UipCatalog xmlns:p=""http://fdi-cooperation.com/2010/package"">
  <UipId>{uipId}</UipId>
  <Name>TestUi</Name>
  <Version>1.0.0</Version>
  <FdiVersionSupported>1.1.0</FdiVersionSupported>
  <Style>WINDOW</Style>
  <ListOfUipVariants>
    <UipVariant><Variant>v1</Variant><Version>1.0.0</Version><PlatformId>Workstation</PlatformId><RuntimeId>.NET Framework CLR4</RuntimeId><StartElementName>TestUi.dll</StartElementName></UipVariant>
  </ListOfUipVariants>
</p:UipCatalog>");
                using (var stream = uip.CreatePart(new Uri("/UIP/ui.zip", UriKind.Relative), "application/zip").GetStream())
                using (var zip = new Ionic.Zip.ZipFile())
                {
                    // Any real assembly file can serve as the UIP start element; this test
                    // assembly is used because its location is known at run time.
                    zip.AddEntry("TestUi.dll", File.ReadAllBytes(typeof(FdiPackageFile).Assembly.Location));
                    zip.Save(stream);
                }
            }
        }

        /// <summary>
        /// Manufacturer and device model are written in hex without leading zeros: deviceModel 0x2B
        /// gives the name "Test Transmitter 2B" and DeviceModel 0x2B, which is the name the tests
        /// compare against.
        /// </summary>
        private static string Catalog(string packageId, string version, int manufacturer, int deviceModel, bool withManual)
        {
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<p:Catalog xmlns:p=""http://fdi-cooperation.com/2010/package"">
  <PackageId>{packageId}</PackageId>
  <PackageType>Device</PackageType>
  <Version>{version}</Version>
  <FdiVersionSupported>1.1.0</FdiVersionSupported>
  <ManufacturerName>Test Manufacturer</ManufacturerName>
  <ManufacturerUrl>http://127.0.0.1/</ManufacturerUrl>
  <ListOfDeviceTypes>
    <DeviceType>
      <Name><value xml:lang=""en"">Test Transmitter {deviceModel:X}</value></Name>
      <ClassificationId>SENSOR_PRESSURE</ClassificationId>
      <ListOfInterfaces>
        <Interface>
          <ListOfCommunicationProfiles><CommunicationProfile>hart_fsk</CommunicationProfile></ListOfCommunicationProfiles>
          <Version>7.0</Version>
          <Manufacturer>0x{manufacturer:X}</Manufacturer>
          <DeviceModel>0x{deviceModel:X}</DeviceModel>
          <CommunicationRole>SERVER</CommunicationRole>
        </Interface>
      </ListOfInterfaces>
      <Edd>edd1</Edd>
      <ListOfSupportedDeviceRevisions><DeviceRevision>1</DeviceRevision></ListOfSupportedDeviceRevisions>
      <ListOfImages />
      <ListOfDocuments>{(withManual ? "<Document>doc1</Document>" : "")}</ListOfDocuments>
    </DeviceType>
  </ListOfDeviceTypes>
</p:Catalog>";
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes emits no byte-order mark, so the part holds exactly the given
        /// text; disposing the stream flushes it into the package.
        /// </summary>
        private static void Write(PackagePart part, string text)
        {
            using (var stream = part.GetStream())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
