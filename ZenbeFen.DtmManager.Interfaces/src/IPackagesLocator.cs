/*
 * Gives the product and user package folders as DirectoryInfo.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.IO;

    public interface IPackagesLocator
    {
        DirectoryInfo GetProductPackagesLocation();

        DirectoryInfo GetUserPackagesLocation();
    }
}
