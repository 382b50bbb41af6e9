namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    /// <summary>
    /// Unknown is zero and means the signature has not been checked.
    /// </summary>
    public enum SignatureStatus
    {
        Unknown = 0,

        Invalid,

        Valid,

        // Results of the package signature check.
        Verified = Valid,
        Error = Invalid,
        UnknownSigner = 3
    }
}
