/*
 * Plain data pair of a package GUID and an integer exception type.
 */
namespace ZenbeFen.idtm.Database {
  internal sealed class DbPackageException {
    public string PackageGuid { get; set; }
    public int ExceptionType { get; set; }
  }
}
