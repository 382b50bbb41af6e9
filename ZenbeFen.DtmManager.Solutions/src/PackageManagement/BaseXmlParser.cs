using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// Deserializes an XML document held in a string into T (as the iDtm program's parser does).
    /// </summary>
    internal abstract class BaseXmlParser<T>
    {
        protected virtual XmlSerializer GetSerializer()
        {
            return new XmlSerializer(typeof(T));
        }

        protected T ParseInternal(string content)
        {
            using (var textReader = new XmlTextReader(content, XmlNodeType.Document, null))
            {
                // External entities and DTD references are not resolved.
                textReader.XmlResolver = null;
                return (T)GetSerializer().Deserialize(textReader);
            }
        }
    }
}
