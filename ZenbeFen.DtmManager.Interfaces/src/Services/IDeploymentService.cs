/*
 * Deploys device types from a read package, deploys UIPs, reports whether deployments are locked,
 * and removes deployments, user packages and UIP deployments.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.DataObjects;
    using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface IDeploymentService
    {
        void DeployDeviceType(PackageInfo packageInfo, DeviceType deviceType);

        void DeployUips(IEnumerable<Uip> uips);

        bool RemoveDeployment(DeviceTypeObject deviceType);

        bool RemoveUserPackage(long id);

        bool IsDeploymentLocked(DeviceTypeObject deviceType);

        bool IsUipDeploymentLocked(IEnumerable<string> guids);

        void RemoveUipDeploymentIfPossible(string guid);

        /// <summary>
        /// This overload of RemoveDeployment is keyed by a whole package instead of a single device
        /// type; both overloads return a bool.
        /// </summary>
        bool RemoveDeployment(PackageInfo package);
    }
}
