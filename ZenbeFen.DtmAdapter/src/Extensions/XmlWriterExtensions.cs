/*
 * Writes a boolean XML attribute as "1" or "0" instead of "true" or "false", so true under the
 * name "a" yields a="1".
 */
using System.Xml;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class XmlWriterExtensions
    {
        internal static void WriteAttributeBoolean(this XmlWriter writer, string localName, bool value)
        {
            writer.WriteAttributeString(localName, value ? "1" : "0");
        }
    }
}
