/*
 * Outcome of checking a package, with Unknown as the zero default.
 */
namespace ZenbeFen.iDtm.PackageManagement
{
    public enum PackageState
    {
        Unknown,
        Valid,
        Invalid,
        Broken,
        InvalidStructure
    }
}
