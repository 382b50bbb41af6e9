/*
 * Plain data pair of a package type id and its name.
 */
namespace ZenbeFen.idtm.Database {
  internal sealed class DbPackageType {
    public int idPackageType { get; set; }
    public string PackageTypeName { get; set; }
  }
}
