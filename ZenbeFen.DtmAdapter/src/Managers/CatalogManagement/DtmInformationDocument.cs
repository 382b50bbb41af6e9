/*
 * Builds the FDT 1.2 DTMInformation document as UTF-8 text. It writes the DTM's identity, taken
 * from the configuration resolved through the environment's IoC container, and then one
 * DtmDeviceType element per device type configuration, each written by DtmDeviceTypeElement.Write
 * into the same writer.
 */
namespace ZenbeFen.DtmAdapter.Managers.CatalogManagement
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    /// <summary>
    /// The FDT 1.2 DTMInformation document (IDtmInformation.GetInformation): the DTM's identity (name, vendor and
    /// version of the DTM type's configuration) and the device types it supports.
    /// </summary>
    internal static class DtmInformationDocument
    {
        private const string FdtNamespace = "x-schema:FDTDataTypesSchema.xml";

        public static string ToXml(IDtmAdapterEnvironment env, DtmResourceConverter dtmResourceConverter, IEnumerable<DeviceTypeConfiguration> deviceTypeConfigurations)
        {
            // Without a byte order mark, the returned string starts with the XML declaration
            // rather than a U+FEFF character.
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), ConformanceLevel = ConformanceLevel.Document };
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("FDT", "x-schema:DTMInformationSchema.xml");
                    // Declaring the fdt prefix on the root lets the nested VersionInformation and
                    // DtmDeviceType elements reuse it instead of repeating the namespace
                    // declaration.
                    writer.WriteAttributeString("xmlns", "fdt", null, FdtNamespace);

                    var identity = env.IoC.GetInstance<IDtmConfiguration>().DtmIdentity;
                    writer.WriteStartElement("DtmInfo", "x-schema:DTMInformationSchema.xml");
                    writer.WriteStartElement("fdt", "VersionInformation", FdtNamespace);
                    writer.WriteAttributeString("name", identity.Name ?? string.Empty);
                    writer.WriteAttributeString("vendor", identity.Vendor ?? string.Empty);
                    writer.WriteAttributeString("version", identity.Version ?? string.Empty);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("DtmDeviceTypes", "x-schema:DTMInformationSchema.xml");
                    // An empty sequence gives an empty DtmDeviceTypes element; a null sequence
                    // throws.
                    foreach (var configuration in deviceTypeConfigurations)
                    {
                        DtmDeviceTypeElement.Write(env, writer, dtmResourceConverter, configuration);
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // The text is read only after the writer's using block has ended, so the writer
                // has flushed all its output into the stream.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
