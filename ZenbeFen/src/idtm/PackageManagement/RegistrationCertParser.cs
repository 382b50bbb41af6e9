/*
 * Parses certificate XML through BaseXmlParser's ParseInternal and rethrows any failure as a
 * DtmException, keeping the original as the inner exception.
 */
using System;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.idtm.PackageManagement
{
    internal class RegistrationCertParser : BaseXmlParser<FdiRegistrationCert>
    {
        public FdiRegistrationCert Parse(string content)
        {
            try
            {
                var result = ParseInternal(content);
                return result;
            }
            catch (Exception ex)
            {
                throw new DtmException("Failed to parse the FDI Registration Certificate.", ex);
            }
        }
    }
}
