/*
 * Deserializes XML text, not a file path, into T through XmlSerializer; the serializer comes from
 * an overridable method so derived parsers can supply another, and the reader has no resolver, so
 * external references are not resolved.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.iDtm.PackageManagement
{
    internal abstract class BaseXmlParser<T>
    {
        protected virtual XmlSerializer GetSerializer()
        {
            var serializer = new XmlSerializer(typeof(T));
            return serializer;
        }

        protected T ParseInternal(string content)
        {
            var serializer = GetSerializer();
            using (var textReader = new XmlTextReader(content, XmlNodeType.Document, null))
            {
                textReader.XmlResolver = null;
                return (T)serializer.Deserialize(textReader);
            }
        }
    }
}
