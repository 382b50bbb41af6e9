/*
 * Result of a signature check; Unknown is zero and thus the default.
 */
namespace ZenbeFen.iDtm.PackageManagement
{
    public enum SignatureStatus
    {
        Unknown,
        Invalid,
        Valid
    }
}
