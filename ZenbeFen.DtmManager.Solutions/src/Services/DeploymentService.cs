/*
 * Deploys device-type packages and their UIPs into catalog and UIP storage, checks whether those
 * deployments are locked, and removes deployments and user package files. Both storages are built
 * lazily from the injected locators on first use. DeployDeviceType takes a new catalog location,
 * unpacks the package into it and parses the .uip files found there. DeployUips then places each
 * UIP in UIP storage, replacing a stored copy only when the incoming version is higher, and points
 * the UIP's assembly paths at the deployed file. Removal methods catch exceptions and report
 * failure as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions.PackageManagement;
using DeviceTypeSet = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    internal class DeploymentService : IDeploymentService
    {
        #region Storages accessors

        private CatalogStorage _CatalogStorage;
        private CatalogStorage CatalogStorage
        {
            // Built on first access and reused after that, so the locator is only read then.
            get { return _CatalogStorage ?? (_CatalogStorage = new CatalogStorage(_CatalogLocator)); }
        }

        private UipStorage _UipStorage = null;
        private UipStorage UipStorage
        {
            get { return _UipStorage ?? (_UipStorage = new UipStorage(_UipRepositoryLocator)); }
        }
        #endregion

        private readonly IUipRepositoryLocator _UipRepositoryLocator;
        private readonly ICatalogLocator _CatalogLocator;
        private readonly IUipService _UipService;
        private readonly IPackagesLocator _ProductPackagesLocator;

        public DeploymentService(ICatalogLocator catalogLocator, IUipRepositoryLocator uipRepositoryLocator, IUipService uipService, IPackagesLocator productPackagesLocator)
        {
            _CatalogLocator = catalogLocator;
            _UipRepositoryLocator = uipRepositoryLocator;
            _UipService = uipService;
            _ProductPackagesLocator = productPackagesLocator;
        }

        /// <summary>
        /// True when the device type's catalog location is locked or any of its package UIPs is
        /// locked; both checks run before the results are combined.
        /// </summary>
        public bool IsDeploymentLocked(DeviceTypeObject deviceType)
        {
            var deviceLocked = CatalogStorage.IsLocationLocked(deviceType.DeploymentLocation);
            var uipLocked = IsUipDeploymentLocked(deviceType.Package.Uips.Select(x => x.UipGuid));
            return deviceLocked | uipLocked;
        }
        public bool IsUipDeploymentLocked(IEnumerable<string> guids)
        {
            foreach (var guid in guids)
            {
                // Stops at the first locked GUID; an empty sequence gives false.
                if (UipStorage.IsLocationLocked(guid)) return true;
            }
            return false;
        }

        public bool RemoveDeployment(DeviceTypeObject deviceType)
        {
            try
            {
                // The catalog location goes first; if that throws, no UIP is touched and the
                // result is false.
                CatalogStorage.RemoveLocation(deviceType.DeploymentLocation);
                // The bool this returns is not used, so once the catalog removal succeeds the
                // method returns true whatever happens to the UIPs.
                RemoveUipsDeploymentIfPossible(deviceType.Package.Uips.Select(x => x.UipGuid));
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool RemoveUserPackage(long id)
        {
            var result = false;

            try
            {
                var locationFiles = _ProductPackagesLocator.GetUserPackagesLocation().GetFiles("*.fdix");
                // The trailing dot makes this a whole-id prefix: id 42 matches "42.fdix" but not
                // "420.fdix".
                var fileName = id + ".";

                foreach (var file in locationFiles)
                {
                    if (file.Name.StartsWith(fileName))
                    {
                        file.Delete();
                        result = true;
                        // Only the first matching file is deleted; no match leaves the result
                        // false.
                        break;
                    }
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private bool RemoveUipsDeploymentIfPossible(IEnumerable<string> guids)
        {
            foreach (var guid in guids)
            {
                // Stops at the first GUID whose removal throws, leaving later GUIDs untouched.
                if(!TryRemoveUipDeploymentIfPossible(guid)) return false;
            }
            return true;
        }
        private bool TryRemoveUipDeploymentIfPossible(string guid)
        {
            try
            {
                RemoveUipDeploymentIfPossible(guid);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public void RemoveUipDeploymentIfPossible(string guid)
        {
            var uip = _UipService.GetByGuid(guid);

            // A UIP storage location is kept while any UIP record with this GUID still exists.
            if (uip.Count > 0) return;

            UipStorage.RemoveLocation(guid);
        }

        public void DeployDeviceType(PackageInfo packageInfo, DeviceTypeSet.DeviceType deviceType)
        {
            var location = CatalogStorage.GetNewLocation();
            // The location is recorded on the device type before unpacking, so the decompression
            // target and the stored paths agree.
            deviceType.DeploymentLocation = location.LocationName;
            deviceType.DeploymentPath = location.LocationPath;

            PackageDecompressor.DecompressPackage(packageInfo.PackagePath, deviceType.DeploymentPath);

            // ToList runs the lazy parse now, after decompression has put the .uip files in place.
            deviceType.Uips = GetPackageUips(deviceType.DeploymentPath).ToList();
        }

        public void DeployUips(IEnumerable<DeviceTypeSet.Uip> uips)
        {
            foreach (var uip in uips)
            {
                var existingUips = _UipService.GetByGuid(uip.Id);

                if (existingUips != null && existingUips.Count > 0)
                {
                    var existingUip = existingUips.FirstOrDefault();

                    // Compared only against the first stored record; an equal or lower version
                    // deploys nothing and reuses the stored location.
                    if (uip.Version > existingUip.Version)
                    {
                        // Update required!
                        UipStorage.RemoveLocation(uip.Id);
                        DeployUip(uip);
                    }
                }
                else
                {
                    DeployUip(uip);
                }

                // Looked up after any deployment, so both fresh and already-present UIPs get a
                // location.
                var location = UipStorage.GetExistingLocation(uip);

                ApplyDeployment(uip, location);
            }
        }

        /// <summary>
        /// Tries location/RelativePath, then location/&lt;name without extension&gt;/RelativePath;
        /// for "Foo.dll" the second try is "Foo/Foo.dll". If neither file exists both assembly
        /// paths are cleared. Otherwise RelativePath is rewritten relative to the storage root
        /// (location name plus the path that matched) and AbsolutePath becomes the full file path.
        /// </summary>
        private void ApplyDeployment(DeviceTypeSet.Uip uip, LocationInfo location)
        {
            // Determine UIP path from old dtms (1.5-)
            var relativePath = uip.Assembly.RelativePath;
            var fullPath = Path.Combine(location.LocationPath, relativePath);
            if (!File.Exists(fullPath))
            {
                // try the subfolder named after the UIP assembly
                relativePath = Path.Combine(Path.GetFileNameWithoutExtension(uip.Assembly.RelativePath), uip.Assembly.RelativePath);
                fullPath = Path.Combine(location.LocationPath, relativePath);

                if (!File.Exists(fullPath))
                {
                    // reset relative and absolute path
                    uip.Assembly.RelativePath = null;
                    uip.Assembly.AbsolutePath = null;
                    return;
                }

            }
            var uipLocation = new LocationInfo()
            {
                LocationPath = fullPath,
                LocationName = Path.Combine(location.LocationName, relativePath)
            };

            // replace UIP relative and absolute path
            uip.Assembly.RelativePath = uipLocation.LocationName;
            uip.Assembly.AbsolutePath = uipLocation.LocationPath;
        }

        /// <summary>
        /// Takes a new storage location for the UIP and decompresses it there; DeployUips ignores
        /// the returned location and looks it up again.
        /// </summary>
        private LocationInfo DeployUip(DeviceTypeSet.Uip uip)
        {
            var location = UipStorage.GetNewLocation(uip);
            PackageUipOperations.DecompressUip(uip, location.LocationPath);

            return location;
        }

        /// <summary>
        /// Create a full list of UIPs from <paramref name="locationPath"/>.
        /// </summary>
        /// <param name="locationPath">Absolute path to products deployment location</param>
        /// <returns>Full list of UIPs with their property from descriptor</returns>
        private IEnumerable<DeviceTypeSet.Uip> GetPackageUips(string locationPath)
        {
            // gather all UIP files from this device type package
            var uipFiles = new DirectoryInfo(locationPath).GetFiles("*.uip");

            // Yields lazily and only searches the top directory, since GetFiles with a pattern
            // does not recurse.
            foreach (var uipFile in uipFiles)
            {
                yield return PackageUipOperations.ParseUip(uipFile.FullName);
            }
        }

        /// <summary>
        /// Removes each device's catalog location in order; the first failure returns false and
        /// leaves later devices deployed. UIP storage is not touched here, and an empty device list
        /// gives true.
        /// </summary>
        public bool RemoveDeployment(PackageInfo package)
        {
            foreach (var deviceType in package.Devices)
            {
                var deviceTypePackageLocation = deviceType.DeploymentLocation;

                try
                {
                    CatalogStorage.RemoveLocation(deviceTypePackageLocation);
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }
    }
}
