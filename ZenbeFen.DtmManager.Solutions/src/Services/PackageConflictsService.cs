/*
 * Checks a package description and collects conflicts graded critical, warning or fixable, and
 * carries out one fixable kind. Each public Find call replaces the shared _Conflicts list, and the
 * private overloads add to that same list. The package check covers archive state, signature and
 * certificate, the catalog and then the single device type, returning early once a critical
 * conflict is present. The device check reads package exceptions from the database once, and asks
 * the device type and deployment services about an already imported version and locks.
 * FindDeploymentConflicts filters a device's UIPs on its own, and FixConflict removes an old
 * device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Interfaces;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.PackageException.Columns;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;
using DeviceType = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    class PackageConflictsService : IPackageConflictsService
    {
        #region Data

        /// <summary>
        /// Replaced at the start of each public Find call and filled by the private overloads, so
        /// those overloads work only inside such a call.
        /// </summary>
        private Conflicts _Conflicts;
        private readonly IDeviceTypeService _DeviceTypeService;
        private readonly IDataAccessService _DataAccessService;
        private readonly ISupportedInfoService _SupportedInfoService;
        private readonly IDeploymentService _DeploymentService;
        /// <summary>
        /// Null until first needed; once loaded it is kept for the instance's lifetime, so rows
        /// added to the database later are not seen.
        /// </summary>
        private List<Columns> _PackageExceptions;

        #endregion

        #region Constructors

        public PackageConflictsService(IDeviceTypeService deviceTypeService, IDeploymentService deploymentService,
            ISupportedInfoService supportedInfoService, IDataAccessService dataAccessService)
        {
            _DeviceTypeService = deviceTypeService;
            _DeploymentService = deploymentService;
            _SupportedInfoService = supportedInfoService;
            _DataAccessService = dataAccessService;
        }

        #endregion

        #region IPackageConflictsService

        /// <summary>
        ///     Find
        /// </summary>
        /// <param name="packageInfo">Package info</param>
        /// <param name="options">Options for find conflict</param>
        /// <returns>Conflicts</returns>
        public Conflicts FindConflicts(PackageInfo packageInfo, FindConflictsOptions options)
        {
            // Archive and catalog-file errors return at once, with a single critical conflict in a
            // fresh list.
            _Conflicts = new Conflicts();
            if (packageInfo.PackageState == PackageState.UnknownArchiveError)
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The file structure of the package is corrupted")));
                return _Conflicts;
            }
            if (packageInfo.PackageState == PackageState.InvalidPackage)
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The catalog.xml is broken")));
                return _Conflicts;
            }

            // Signature and certificate give at most one fixable conflict: an unknown signer with
            // no usable certificate gives RemoveUnsignedUncertifiedContainer, a missing
            // certificate alone gives RemoveIfNotCertified, and an unknown signer with a
            // certificate gives RemoveEntireContainer.
            if (!options.HasFlag(FindConflictsOptions.OnlyCriticalConflicts))
            {

                //Check Signature
                if (
                    packageInfo.SignatureStatus == SignatureStatus.UnknownSigner &&
                        (packageInfo.RegistrationCert == null || packageInfo.CertificateStatus == CertificateStatus.Missing))
                {
                    var unsignedPackageConflict = new FixableConflict(
                        LocalizationHelper.L("The package source could not be validated and the registration certficate is missing"),
                        FixableConflictType.RemoveUnsignedUncertifiedContainer, packageInfo);
                    _Conflicts.Add(unsignedPackageConflict);
                }
                else
                {
                    if (packageInfo.RegistrationCert == null ||
                        packageInfo.CertificateStatus == CertificateStatus.Missing)
                        _Conflicts.Add(new FixableConflict(
                                    LocalizationHelper.L("Registration certificate missing"),
                                    FixableConflictType.RemoveIfNotCertified, packageInfo));
                    else if (packageInfo.SignatureStatus == SignatureStatus.UnknownSigner)
                    {
                        var signatureConflict = new FixableConflict(
                            LocalizationHelper.L("The package source could not be validated"),
                            FixableConflictType.RemoveEntireContainer, packageInfo);
                        _Conflicts.Add(signatureConflict);
                    }
                }
            }

            // Catalog checks run even with OnlyCriticalConflicts, and they can still add warnings
            // in that mode.
            FindConflicts(packageInfo.Catalog);

            // Any critical conflict so far, including one from the catalog, ends the check before
            // devices are examined.
            if (_Conflicts.IsCriticalExists) return _Conflicts;

            if (packageInfo.Devices == null) 
                return _Conflicts;               // nothing to do

            // More than one device type is critical. An empty Devices list passes, reaches the UIP
            // check and then returns without any device check.
            if (packageInfo.Devices.Count > 1)
            {
                //  many devices
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("Sorry but multiple device types included in an FDI Package are not supported")));
                return _Conflicts;
            }

            // Any null UIP adds one warning, however many entries are null.
            if (packageInfo.Uips.Any(u => u == null))
            {
                //  device must have uip
                _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The package misses an UIP")));
            }

            // single device assured here
            foreach (var device in packageInfo.Devices)
            {
                // A device check can add several conflicts; the loop stops at the first critical
                // one.
                FindConflicts(packageInfo, device);
                if (_Conflicts.IsCriticalExists) return _Conflicts;
            }

            return _Conflicts;
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="catalog">Catalog</param>
        private void FindConflicts(Catalog catalog)
        {
            //Cross examination of catalog
            if (catalog.PackageType != PackageType.Device)
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The package is not supported")));
                return;
            }

            // An invalid PackageId is critical but does not return, so later catalog conflicts are
            // still collected.
            if (!Guid.TryParse(catalog.PackageId, out var packageGuid))
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("PackageId of the FDI Package is invalid")));
            }

            // A version string that does not parse, such as an empty one, stops the catalog check.
            if (!Version.TryParse(catalog.FdiVersionSupported, out var fdiVersion))
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("Unknown FDI version")));
                return;
            }
            else
            {
                // Majors must match, and a newer version within the same major is only a warning.
                // E.g. with 1.2 supported, 1.3 warns, 2.0 is critical and 1.1 adds nothing. The
                // comparison uses every component, so 1.2.0 counts as newer than 1.2.
                Version supportedFdiVersion = _SupportedInfoService.GetSupportedFdiTechnologyVersion();

                if (fdiVersion.Major != supportedFdiVersion.Major)
                {
                    _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The FDI Technology Version referenced in the FDI Package is not supported by the currently installed iDTM-FDI (check for updates on bralatia.com)")));
                    return;
                }
                else
                {
                    if (fdiVersion.Major == supportedFdiVersion.Major)
                    {
                        if (fdiVersion > supportedFdiVersion)
                        {
                            _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The package was developed for a newer FDI Technology Version than supported by the currently installed iDTM-FDI (check for updates on bralatia.com)")));
                        }
                    }
                }
            }

            // The device check parses this same string again with Version.Parse when an imported
            // device type already exists, which relies on this check having passed.
            if (!Version.TryParse(catalog.Version, out var pkgVersion))
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The package version could not be determined")));
                return;
            }

            // A null image or document adds one warning per affected device type, so the same text
            // can appear more than once.
            foreach (var catalogDeviceType in catalog.DeviceTypes)
            {
                if (catalogDeviceType.Images.Any(x => x == null) || catalogDeviceType.Documents.Any(x => x == null))
                {
                    _Conflicts.Add(new WarningConflict(
                        LocalizationHelper.L("Sorry but some referenced attachments are missing in the FDI Package")));
                }
            }
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="packageInfo">PackageInfo</param>
        /// <param name="deviceType">DeviceType</param>
        private void FindConflicts(PackageInfo packageInfo, DeviceType deviceType)
        {
            //Cross examination of device types
            if (string.IsNullOrEmpty(deviceType.EddFilePath))
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The tokenized DD is missing")));
                return;
            }

            // Packages whose exception row carries the MissingDeviceRevision bit skip this check;
            // for all others a null or empty revision list is critical.
            if (!IsPackageWithException(packageInfo))
            {
                // revisions checked after EddPath (should always exist)
                if (deviceType.DeviceRevisions == null || deviceType.DeviceRevisions.Count == 0)
                {
                    _Conflicts.Add(new CriticalConflict(
                        LocalizationHelper.L("The package is broken and misses the device revision")));
                    return;
                }
            }

            // Either code flag being false ends the device check with one critical conflict.
            if (!deviceType.ManufacturerCodeValid)
            {
                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("Sorry but the Manufacturer ID of the FDI Package is invalid")));
                return;
            }
            if (!deviceType.DeviceTypeCodeValid)
            {
                _Conflicts.Add(new CriticalConflict(
                     LocalizationHelper.L("The device type code of the package is invalid")));
                return;
            }

            // start checking of supported bus protocols
            for (var i = 0; i < deviceType.CommunicationInterfaces.Count; i++)
            {
                // Unsupported profiles are nulled in place, which keeps the list length so
                // supported entries can be counted against the total below. Enum.TryParse here is
                // case-sensitive and also accepts numeric strings.
                var communicationInterface = deviceType.CommunicationInterfaces[i];
                if (communicationInterface != null && !Enum.TryParse(communicationInterface.Profile, out CommunicationProfile _))
                    deviceType.CommunicationInterfaces[i] = null;
            }

            var communicationInterfaces = deviceType.CommunicationInterfaces.Where(x => x != null).ToList();

            // Some supported gives a warning: e.g. 3 interfaces with 1 unknown profile leaves 2 of
            // 3.
            if (communicationInterfaces.Count > 0 && communicationInterfaces.Count < deviceType.CommunicationInterfaces.Count)
            {
                _Conflicts.Add(new WarningConflict(
                    LocalizationHelper.L("Not all communication protocols included in the FDI Package are supported")));
            }
            // None supported out of a non-empty list is critical. An empty list passes both checks
            // with no conflict.
            if (communicationInterfaces.Count == 0 && communicationInterfaces.Count < deviceType.CommunicationInterfaces.Count)
            {
                _Conflicts.Add(new CriticalConflict(
   LocalizationHelper.L("Bus protocol of the package is not supported")));
                return;
            }
            // The caller's device type is changed in place, and unsupported interfaces are dropped
            // from it.
            deviceType.CommunicationInterfaces = communicationInterfaces;
            // eof checking of supported bus protocols

            if (deviceType.Documents.Any(d => d == null))
            {
                _Conflicts.Add(new WarningConflict(
                    LocalizationHelper.L("Sorry but some referenced attachments are missing in the FDI Package")));
            }

            // Fewer revisions than revision origins gives one warning, whatever the difference.
            if (deviceType.DeviceRevisions.Count < deviceType.DeviceRevisionOrigins.Count)
            {
                _Conflicts.Add(new WarningConflict(
                   LocalizationHelper.L("Not all revisions from the package are available")));
            }

            // check for re-import
            var deviceTypeObject = _DeviceTypeService.GetDeviceTypeByGuid(deviceType.Id);
            // A device type with the same Id means a re-import. Versions are compared only when
            // the majors match, so a different major goes straight to the lock check.
            if (deviceTypeObject != null)
            {
                // history reading is not agnostic, because changelog information contained 
                // explicitly but not in the standardized container format
                #region Version checking

                Version version = Version.Parse(packageInfo.Catalog.Version);

                // If different version has the same device type name our revision model fails since priority is in the name and not in the VersionTuple.
                // We can't change this model since we can't rely on the version from the catalog file of the package since history is not part of standard!

                if (version.Major == deviceTypeObject.Package.Version.Major)
                {
                    // With 2.3 already imported: 2.1 is critical and returns before the lock
                    // check. Any 2.x that is not older but has another PackageGuid warns of
                    // replacement. 2.3 with the same GUID goes to the binaries check below, and
                    // 2.5 with the same GUID warns of an upgrade.
                    if (deviceTypeObject.Package.Version > version)
                    {
                        _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("A newer version of the FDI Package is already present")));
                        return;
                    }
                    if (deviceTypeObject.Package.PackageGuid != packageInfo.Catalog.PackageId)
                    {
                        var deviceTypeRevisionObject = deviceTypeObject.DeviceTypeRevisions.FirstOrDefault();
                        // With no stored revision, the name is followed only by a space.
                        var deviceTypeNameAndRevision = deviceTypeObject.DeviceTypeName + " " + (deviceTypeRevisionObject == null ? string.Empty : deviceTypeRevisionObject.DeviceTypeRevision);
                        _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The FDI Package replaces a previously imported FDI Package as it contains the same device type: ") + deviceTypeNameAndRevision));
                    }
                    else
                    {
                        // Same version: a different document count gives a RemoveOldPackageVersion
                        // fixable conflict plus a warning, and equal counts make the package
                        // critical.
                        if (deviceTypeObject.Package.Version == version)
                        {
                            // Binaries might differ, repair package should get resolved

                            if (deviceTypeObject.Package.Documents.Count != deviceType.Documents.Count)
                            {
                                _Conflicts.Add(new FixableConflict(LocalizationHelper.L("The package contains unequal binaries"),
                                                            FixableConflictType.RemoveOldPackageVersion, deviceTypeObject));
                                _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The package is already imported")));
                            }
                            else
                            {
                                _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The package is already imported")));
                            }
                        }
                        if (deviceTypeObject.Package.Version < version)
                        {
                            _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The package upgrades a previous version of the package")));
                        }
                    }
                }
                #endregion

                // Runs for every existing device type unless the older-version return fired, even
                // when conflicts were already added above.
                if(_DeploymentService.IsDeploymentLocked(deviceTypeObject))
                {
                    _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("The package is currently in use by some DTM instance")));
                }

            }


        }

        private bool IsPackageWithException(PackageInfo packageInfo)
        {
            // The first call loads the exception rows; later calls reuse them.
            LoadPackageExceptionsIfNeeded();

            string packageGuid = packageInfo.Catalog.PackageId;

            if (string.IsNullOrEmpty(packageGuid))
                return false;

            // The match is case-insensitive under the current culture, and the first row wins if
            // several share a GUID.
            Columns packageException = _PackageExceptions.FirstOrDefault(x => string.Compare(x.PackageGuid, packageGuid, StringComparison.CurrentCultureIgnoreCase) == 0);

            if (packageException == null)      // no exceptions defined for the Vendor 
                return false;

            // Tests only the MissingDeviceRevision bit, so a row with that bit plus others still
            // returns true.
            return (packageException.ExceptionType & (long)PackageExceptionType.MissingDeviceRevision) == (long)PackageExceptionType.MissingDeviceRevision;
        }

        /// <summary>
        /// Load all exception in memory
        /// </summary>
        private void LoadPackageExceptionsIfNeeded()
        {
            if (_PackageExceptions != null)
                return;
            LoadPackageExceptions();
        }

        private void LoadPackageExceptions()
        {
            // Reads every exception row through the data access service's facade; the result is
            // copied into the cache list.
            List<Columns> exceptions =
                _DataAccessService.DataBaseFacade.PackageExceptionRepository.GetAll().ToList();
            _PackageExceptions = new List<Columns>(exceptions);
        }

        /// <summary>
        /// Find deployment conflicts
        /// </summary>
        /// <param name="packageInfo">Package info</param>
        /// <param name="packageDevice">Package device type</param>
        /// <returns>Conflicts</returns>
        public Conflicts FindDeploymentConflicts(PackageInfo packageInfo, DeviceType packageDevice)
        {
            // A fresh list, so _Conflicts no longer holds the results of an earlier FindConflicts
            // call.
            _Conflicts = new Conflicts();

            #region Uip checking
            // The loop walks backwards and nulls rejected entries, which are removed in one pass
            // afterwards. Only the first variant decides the platform, and UIPs with no variant
            // are kept unchecked.
            for(int i = packageDevice.Uips.Count - 1; i >= 0; i--)
            {
                var uip = packageDevice.Uips[i];
                var uipVariant = uip.UipVariants.FirstOrDefault();
                if (uipVariant != null)
                {
                    // A dropped UIP still goes through the checks below, so one UIP can add
                    // several conflicts.
                    if (uipVariant.PlatformId != Platform.Workstation)
                    {
                        packageDevice.Uips[i] = null;
                        _Conflicts.Add(new WarningConflict(LocalizationHelper.L("The package contains a UIP which is not available for the workstation")));
                    }
                    // Needs a non-null Assembly. An empty path drops the UIP, adds a RemoveUip
                    // fixable conflict, and asks the deployment service to remove the existing
                    // deployment.
                    if (string.IsNullOrEmpty(uip.Assembly.AbsolutePath))
                    {
                        packageDevice.Uips[i] = null;
                        _Conflicts.Add(new FixableConflict(LocalizationHelper.L("The package contains a broken UIP which cannot be executed"),
                                                          FixableConflictType.RemoveUip, uip));
                        _DeploymentService.RemoveUipDeploymentIfPossible(uip.Id);
                    }
                    // Runs for each UIP with a variant, even one just dropped, and a locked one is
                    // critical.
                    if (_DeploymentService.IsUipDeploymentLocked(new[] { uip.Id }))
                    {
                        _Conflicts.Add(new CriticalConflict(LocalizationHelper.L("Parts of the package that will be upgraded are currently in use by some DTM instance")));
                    }
                }
            }

            // Replaces the device's UIP list with the surviving entries, so the caller sees the
            // filtered list.
            packageDevice.Uips = packageDevice.Uips.Where(x => x != null).ToList();

            #endregion
            return _Conflicts;
        }

        /// <summary>
        /// Fix conflict
        /// </summary>
        /// <param name="conflict">Conflict</param>
        public void FixConflict(Conflict conflict)
        {
            // Non-fixable conflicts are ignored without error.
            if (!(conflict is FixableConflict fixableConflict))
            {
                return;           // only fixable conflicts can be fixed
            }

            // Only RemoveOldPackageVersion acts, using the DeviceTypeObject stored as Arg when the
            // conflict was built; other fixable kinds do nothing here.
            switch (fixableConflict.FixableConflictType)
            {
                case FixableConflictType.RemoveOldPackageVersion:
                    _DeviceTypeService.RemoveDeviceType(fixableConflict.Arg as DeviceTypeObject);
                    break;
            }
        }

        #endregion
    }
}
