/*
 * Parses catalog XML into a Catalog, turning malformed XML into an error string with a null result
 * and rethrowing any other failure as DtmException. GetBaseException is needed because
 * XmlSerializer wraps the XmlException in an outer exception.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.iDtm.PackageManagement
{
    internal class CatalogParser : BaseXmlParser<Catalog>
    {
        public Catalog Parse(string content, out string error)
        {
            error = null;
            try
            {
                var result = ParseInternal(content);
                return result;
            }
            catch (Exception ex) 
            {
                var exBase = ex.GetBaseException();
                if (exBase is XmlException)
                {
                    error = "Broken Catalog " + exBase;
                    return null;
                }

                throw new DtmException(exBase.Message);
            }
        }
    }
}
