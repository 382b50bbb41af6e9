namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    /// <summary>
    /// Unknown is zero and means the certificate has not been checked.
    /// </summary>
    public enum CertificateStatus
    {
        Unknown = 0,

        Invalid,

        Valid
    }
}
