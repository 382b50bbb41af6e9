/*
 * Deserializes catalog XML text into a Catalog object. The generic base turns a string into T
 * through an XmlSerializer, and CatalogParser adds error handling around it. Malformed XML is
 * reported through the error out parameter with a null result, while any other failure is rethrown
 * as a DtmException.
 */
using ZenbeFen.FdiDtm.Common;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZenbeFen.idtm.PackageManagement
{
    internal abstract class BaseXmlParser<T>
    {
        protected virtual XmlSerializer GetSerializer()
        {
            return new XmlSerializer(typeof(T));
        }

        protected T ParseInternal(string content)
        {
            XmlSerializer xs = GetSerializer();
            // The string is read as the XML text itself, not as a path, and the null resolver
            // stops external entities and DTDs from being fetched.
            using (XmlReader xmlReader = new XmlTextReader(content, XmlNodeType.Document, null) { XmlResolver = null })
            {
                T result = (T)xs.Deserialize(xmlReader);
                return result;
            }
        }
    }

    internal class CatalogParser : BaseXmlParser<Catalog>
    {
        public Catalog Parse(string content, out string error)
        {
            error = null;
            try
            {
                return ParseInternal(content);
            }
            catch (Exception ex)
            {
                // The innermost exception is examined, because the serializer wraps reader errors
                // in its own exception, and only that exception's message is carried into the
                // DtmException.
                var exInner = ex.GetBaseException();

                if (exInner is XmlException)
                {
                    error = "Broken Catalog " + exInner;
                    return null;
                }

                throw new DtmException(exInner.Message);
            }
        }
    }
}
