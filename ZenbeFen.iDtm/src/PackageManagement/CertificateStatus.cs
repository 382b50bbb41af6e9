/*
 * Result of a certificate check; Unknown is zero and thus the default.
 */
namespace ZenbeFen.iDtm.PackageManagement
{
  public enum CertificateStatus
  {
    Unknown,
    Invalid,
    Valid
  }
}
