namespace ZenbeFen.DtmAdapter.Managers.CatalogManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using ZenbeFen.FdiDtm.Common;

    /// <summary>
    /// The FDT 1.2 DtmDeviceType element: one device type of the DTM as the frame sees it (the identifier of the device
    /// type, its version information and its bus categories). GetInformation lists them; the frame hands one back to
    /// InitNew to say which device type a new instance is.
    /// </summary>
    internal static class DtmDeviceTypeElement
    {
        private const string FdtNamespace = "x-schema:FDTDataTypesSchema.xml";

        /// <summary>
        /// The device type named by the first DtmDeviceType element of <paramref name="deviceTypeXml"/> (its fdt:id);
        /// <see cref="EddGuid.Empty"/> with the reason in <paramref name="errorMessage"/> when there is none.
        /// </summary>
        public static EddGuid Parse(string deviceTypeXml, out string errorMessage)
        {
            errorMessage = null;
            XDocument document;
            try
            {
                document = XDocument.Parse(deviceTypeXml ?? string.Empty);
            }
            catch (XmlException ex)
            {
                errorMessage = "The device type document is no valid XML: " + ex.Message;
                return EddGuid.Empty;
            }

            var element = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "DtmDeviceType");
            if (element == null)
            {
                errorMessage = "The document holds no DtmDeviceType element";
                return EddGuid.Empty;
            }

            var id = (string)element.Attribute(XName.Get("id", FdtNamespace)) ?? (string)element.Attribute("id");
            if (!Guid.TryParse(id, out var guid) || guid == Guid.Empty)
            {
                errorMessage = "The DtmDeviceType element has no device type id (fdt:id), found '" + id + "'";
                return EddGuid.Empty;
            }

            return new EddGuid(guid);
        }

        /// <summary>Writes the DtmDeviceType element of <paramref name="configuration"/>.</summary>
        public static void Write(IDtmAdapterEnvironment env, XmlWriter writer, DtmResourceConverter dtmResourceConverter, DeviceTypeConfiguration configuration)
        {
            writer.WriteStartElement("fdt", "DtmDeviceType", FdtNamespace);
            writer.WriteAttributeString("fdt", "id", FdtNamespace, configuration.Identity.Id.ToString());
            var classification = ToFdt12Classification(configuration.DeviceClassifications);
            if (!string.IsNullOrEmpty(classification))
            {
                writer.WriteAttributeString("fdt", "classificationId", FdtNamespace, classification);
            }

            var icon = dtmResourceConverter?.GetIcon(configuration.Identity.Id);
            if (!string.IsNullOrEmpty(icon))
            {
                writer.WriteAttributeString("fdt", "icon", FdtNamespace, icon);
            }

            writer.WriteStartElement("fdt", "VersionInformation", FdtNamespace);
            writer.WriteAttributeString("name", configuration.Identity.Name ?? string.Empty);
            writer.WriteAttributeString("vendor", configuration.Identity.Vendor ?? string.Empty);
            writer.WriteAttributeString("version", configuration.Identity.Version ?? string.Empty);
            writer.WriteAttributeString("date", configuration.Date ?? string.Empty);
            writer.WriteAttributeString("descriptor", configuration.Descriptor ?? string.Empty);
            writer.WriteEndElement();

            writer.WriteStartElement("fdt", "BusCategories", FdtNamespace);
            foreach (var busCategory in configuration.BusCategories ?? new Fdt.FdtList<Fdt.BusCategory>())
            {
                writer.WriteStartElement("fdt", "BusCategory", FdtNamespace);
                writer.WriteAttributeString("busCategory", busCategory.ProtocolId.ToString().ToUpperInvariant());
                writer.WriteAttributeString("busCategoryName", busCategory.ProtocolName ?? string.Empty);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The FDT 1.2 classification of a device type: the first of its FDT classifications, in the lower case of the
        /// FDT 1.2 names; empty when it has none.
        /// </summary>
        public static string ToFdt12Classification(IEnumerable<DeviceClassification> deviceClassifications)
        {
            var first = deviceClassifications?.FirstOrDefault(c => !string.IsNullOrEmpty(c?.ClassificationId));
            return first == null ? string.Empty : first.ClassificationId.ToLowerInvariant();
        }
    }
}
