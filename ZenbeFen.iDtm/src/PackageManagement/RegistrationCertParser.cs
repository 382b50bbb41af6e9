/*
 * Turns FDI registration certificate text into an FdiRegistrationCert through the base XML parser.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.JsonTypes;
using System;
using System.Xml.Serialization;

namespace ZenbeFen.iDtm.PackageManagement
{
    class RegistrationCertParser : BaseXmlParser<FdiRegistrationCert>
    {
        public FdiRegistrationCert Parse(string content)
        {
            // Any failure in ParseInternal is rethrown as a DtmException that keeps the original
            // as its inner exception.
            try
            {
                return ParseInternal(content);
            }
            catch (Exception ex)
            {
                throw new DtmException("Failed to parse the FDI Registration Certificate.", ex);
            }
        }
    }
}
