/*
 * Row shape for a stored package. CommandAdd fills it with an upper-case GUID, version strings,
 * the major version as a string, the local import time and zero signature and certificate status.
 */
using System;

namespace ZenbeFen.idtm.Database {
  internal sealed class DbPackage {
    public int idPackage { get; set; }
    public int idPackageType { get; set; }
    public string FdiTechVersion { get; set; }
    public string PackageGuid { get; set; }
    public string PackageVersion { get; set; }
    public string PackageMajorVersion { get; set; }
    public string PackageFileName { get; set; }
    public DateTime Imported { get; set; }
    public int SignatureStatus { get; set; }
    public int CertificateStatus { get; set; }
  }
}
