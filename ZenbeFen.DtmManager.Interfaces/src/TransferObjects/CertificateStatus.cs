/*
 * Results of a registration certificate check.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    public enum CertificateStatus
    {
        Unknown = 0,

        Invalid,

        Valid,

        // Results of the registration certificate check.
        Ok = Valid,
        Verified = Valid,
        Error = Invalid,
        NotPresent = 3,
        Missing = NotPresent,
        MissingCertificate = NotPresent,
        /// <summary>
        /// CertificateExists follows MissingCertificate, which is 3, so it gets 4.
        /// </summary>
        CertificateExists
    }
}
