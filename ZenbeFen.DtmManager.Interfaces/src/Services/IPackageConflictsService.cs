/*
 * Finds the conflicts of a read package, either in general or for deploying one device type, and
 * fixes a single conflict.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.DataObjects;
    using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;

    public interface IPackageConflictsService
    {
        /// <summary>
        /// Options default to None, which is 0, so a call without them sets no flag.
        /// </summary>
        Conflicts FindConflicts(PackageInfo packageInfo, FindConflictsOptions options = FindConflictsOptions.None);

        Conflicts FindDeploymentConflicts(PackageInfo packageInfo, DeviceType packageDevice);

        void FixConflict(Conflict conflict);
    }
}
