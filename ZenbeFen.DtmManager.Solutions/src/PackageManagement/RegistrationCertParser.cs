using System;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    internal class RegistrationCertParser : BaseXmlParser<FdiRegistrationCert>
    {
        /// <summary>
        /// Any failure is rethrown as DtmException with the original as inner exception.
        /// </summary>
        public FdiRegistrationCert Parse(string content)
        {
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
