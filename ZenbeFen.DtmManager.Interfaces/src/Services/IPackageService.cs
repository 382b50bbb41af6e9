/*
 * Reads a package from a path into PackageInfo, stores device types, and writes a BralaTia from a
 * PackageInfo, all asynchronously.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.DataObjects;
    using System.Threading.Tasks;

    public interface IPackageService
    {
        Task<PackageInfo> ReadPackageAsync(string packagePath);

        Task<StoreDeviceTypeResult> StoreDeviceTypeAsync(StoreDeviceTypeArg arg);

        Task WriteBralaTia(PackageInfo packageInfo);
    }
}
