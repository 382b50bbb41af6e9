/*
 * Turns catalog XML text into a catalog object and replaces every parsing failure with one of the
 * program's own exception types.
 */
using ZenbeFen.DtmManager.Infrastructure;
using System;
using System.Xml;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    using FdiCatalog = FdiDtm.Common.Catalog;
    class CatalogParser : BaseXmlParser<FdiCatalog>
    {
        public FdiCatalog Parse(string content)
        {
            try
            {
                return ParseInternal(content);
            }
            catch (Exception ex)
            {
                // The innermost exception decides the outcome: an XmlException gives
                // BrokenCatalogException wrapping the outer exception, and any other type gives
                // DtmException carrying the inner message.
                var innerException = ex.GetBaseException();

                if (innerException is XmlException)
                    throw new BrokenCatalogException(ex);
                if (innerException is InvalidOperationException)
                    throw new DtmException(innerException.Message);

                throw new DtmException(innerException.Message);
            }
        }
    }
}
