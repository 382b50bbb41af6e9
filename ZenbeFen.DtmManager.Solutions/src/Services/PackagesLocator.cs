/*
 * Builds two package directory locations under the service environment's data path once, at
 * construction, and hands back the same DirectoryInfo instances on every call.
 */
using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    internal sealed class PackagesLocator : IPackagesLocator
    {
        private readonly DirectoryInfo productPackagesLocation;
        private readonly DirectoryInfo userPackagesLocation;

        /// <summary>
        /// Both paths are fixed here, so a later change to DtmDataPath is not picked up;
        /// DirectoryInfo does not require the folders to exist.
        /// </summary>
        public PackagesLocator(IDtmServiceEnvironment dtmServiceEnvironment)
        {
            this.productPackagesLocation = new DirectoryInfo(Path.Combine(dtmServiceEnvironment.DtmDataPath, "Packages"));
            this.userPackagesLocation = new DirectoryInfo(Path.Combine(dtmServiceEnvironment.DtmDataPath, "UserPackages"));
        }

        public DirectoryInfo GetProductPackagesLocation()
        {
            return this.productPackagesLocation;
        }

        public DirectoryInfo GetUserPackagesLocation()
        {
            return this.userPackagesLocation;
        }
        
    }
}
