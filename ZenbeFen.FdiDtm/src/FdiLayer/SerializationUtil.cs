/*
 * Deserializes an XML string into an object of the requested type with XmlSerializer.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.FdiLayer
{
    internal static class SerializationUtil
    {
        public static TObject DeserializeXml<TObject>(String xml)
        {
            var errorMessage = string.Empty;
            var serializer = new XmlSerializer(typeof(TObject));
            serializer.UnknownAttribute += (obj, args) => { errorMessage = $"{errorMessage} {args} {Environment.NewLine}"; };
            serializer.UnknownElement += (obj, args) => { errorMessage = $"{errorMessage} {args} {Environment.NewLine}"; };
            serializer.UnknownNode += (obj, args) => { errorMessage = $"{errorMessage} {args} {Environment.NewLine}"; };
            serializer.UnreferencedObject += (obj, args) => { errorMessage = $"{errorMessage} {args} {Environment.NewLine}"; };
            // This XmlTextReader constructor parses the string itself as a whole XML document
            // rather than treating it as a path or URL.
            using (var reader = new XmlTextReader(xml, XmlNodeType.Document, null))
            {
                // Without a resolver, external resources such as DTDs referenced in the text are
                // not fetched.
                reader.XmlResolver = null;
                return (TObject)serializer.Deserialize(reader);
            }
        }
    }
}
