// Stands in for: FDT 2 .NET standard, Fdt.Transformers: the converters between FDT 1.2.1 XML documents and the FDT 2
// data objects (written from their callers in the DTM adapter: 001, 022, 024, 031, 032). This file: the FDT 1.2.1
// schema namespaces and the XML helpers the converters share.
namespace Fdt.Transformers
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>Namespaces of the FDT 1.2.1 schemas (x-schema: names, as FDT 1.2 frames write them).</summary>
    public static class Fdt121Schema
    {
        /// <summary>FDTDataTypesSchema: the common data types (prefix fdt).</summary>
        public static readonly XNamespace NsFdt = "x-schema:FDTDataTypesSchema.xml";

        /// <summary>DTMParameterSchema: the DTM's parameter document.</summary>
        public static readonly XNamespace NsDtmParameter = "x-schema:DTMParameterSchema.xml";

        /// <summary>The communication schema of a protocol, e.g. FDTHARTCommunicationSchema.</summary>
        public static XNamespace CommunicationNamespace(string protocol) => "x-schema:FDT" + protocol + "CommunicationSchema.xml";
    }

    /// <summary>Reading and writing FDT 1.2.1 documents.</summary>
    internal static class Fdt121Xml
    {
        /// <summary>Parses <paramref name="xml"/>; a document that is no XML fails as an FdtXmlTransformationException.</summary>
        internal static XDocument Parse(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new FdtXmlTransformationException("Empty FDT document");
            }

            try
            {
                return XDocument.Parse(xml);
            }
            catch (XmlException ex)
            {
                throw new FdtXmlTransformationException("The FDT document is no valid XML: " + ex.Message, ex);
            }
        }

        /// <summary>The element <paramref name="localName"/> directly below the FDT root, whatever its namespace.</summary>
        internal static XElement Body(XDocument document, string localName)
        {
            var root = document.Root;
            if (root == null || root.Name.LocalName != "FDT")
            {
                throw new FdtXmlTransformationException("Expected an FDT document, found " + (root?.Name.LocalName ?? "nothing"));
            }

            foreach (var element in root.Elements())
            {
                if (element.Name.LocalName == localName)
                {
                    return element;
                }
            }

            throw new FdtXmlTransformationException("The FDT document holds no " + localName);
        }

        /// <summary>
        /// An attribute in the fdt namespace; FDT 1.2.0 documents write some of them unqualified, which is accepted when
        /// <paramref name="fdt120Compatibility"/> is set.
        /// </summary>
        internal static string FdtAttribute(XElement element, string localName, bool fdt120Compatibility)
        {
            var attribute = element.Attribute(Fdt121Schema.NsFdt + localName);
            if (attribute == null && fdt120Compatibility)
            {
                attribute = element.Attribute(localName);
            }

            return attribute?.Value;
        }

        /// <summary>An unqualified attribute; absent gives null.</summary>
        internal static string Attribute(XElement element, string localName) => element.Attribute(localName)?.Value;

        internal static Guid ReadGuid(string text, string what)
        {
            if (!Guid.TryParse(text, out var guid))
            {
                throw new FdtXmlTransformationException("Expected a GUID as " + what + ", found '" + text + "'");
            }

            return guid;
        }

        internal static int ReadInt(string text, string what)
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                throw new FdtXmlTransformationException("Expected a number as " + what + ", found '" + text + "'");
            }

            return value;
        }

        /// <summary>Two hex digits per byte, no separators ("0AFF").</summary>
        internal static string ToHex(byte[] bytes)
        {
            var text = new StringBuilder((bytes?.Length ?? 0) * 2);
            foreach (var b in bytes ?? new byte[0])
            {
                text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            return text.ToString();
        }

        internal static byte[] FromHex(string text)
        {
            text = (text ?? string.Empty).Replace(" ", string.Empty);
            if (text.Length % 2 != 0)
            {
                throw new FdtXmlTransformationException("Odd number of hex digits in '" + text + "'");
            }

            var bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(text.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    throw new FdtXmlTransformationException("No hex byte at " + (i * 2) + " in '" + text + "'");
                }
            }

            return bytes;
        }

        /// <summary>The FDT root of a document in <paramref name="ns"/> with the fdt prefix declared.</summary>
        internal static XElement Root(XNamespace ns, params object[] content)
        {
            var root = new XElement(ns + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.NamespaceName));
            root.Add(content);
            return root;
        }

        internal static string ToXml(XElement root) =>
            new XDeclaration("1.0", "utf-8", null) + Environment.NewLine + root.ToString(SaveOptions.DisableFormatting);
    }
}

// Imported by the PROFIBUS provider (022) beside Fdt.Transformers.Profibus; holds no type of its own.
namespace Fdt.ProfibusTransformers
{
    internal static class NamespaceMarker
    {
    }
}
