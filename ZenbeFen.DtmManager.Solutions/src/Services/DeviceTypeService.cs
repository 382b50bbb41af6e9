using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Infrastructure.DataBase.Commands;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using ZenbeFen.DtmManager.Solutions.PackageManagement;
using ZenbeFen.FdiDtm.Common;
using System.Collections.Generic;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.DeviceType.Columns;
using CommunicationInterface = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.CommunicationInterface;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    /// <summary>
    /// Implementation of <see cref="IDeviceTypeService"/>.
    /// </summary>
    /// <seealso cref="IDeviceTypeService" />
    public class DeviceTypeService : IDeviceTypeService
    {
        /// <summary>
        /// The logger facade instance.
        /// </summary>
        private readonly ILoggerFacade _LoggerFacade;

        /// <summary>
        /// The data access service instance.
        /// </summary>
        private readonly IDataAccessService _DataAccessService;

        /// <summary>
        /// The UIP service instance
        /// </summary>
        private readonly IUipService _UipService;

        /// <summary>
        /// The document service instance
        /// </summary>
        private readonly IDocumentService _DocumentService;

        /// <summary>
        /// The database locator of DTM manager
        /// </summary>
        private readonly IDatabaseLocator _DatabaseLocator;

        /// <summary>
        /// The deployment service
        /// </summary>
        private readonly IDeploymentService _DeploymentService;

        /// <summary>
        /// The notification service interface
        /// </summary>
        private readonly INotificationService _NotificationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeService"/> class.
        /// </summary>
        /// <param name="loggerFacade">The logger facade instance.</param>
        /// <param name="dataAccessService">The data access service instance.</param>
        /// <param name="uipService">The uip service instance.</param>
        /// <param name="documentService">The document service instance.</param>
        /// <param name="databaseLocator">The database locator.</param>
        /// <param name="deploymentService">The deployment service.</param>
        /// <param name="notificationService">The notification service instance.</param>
        public DeviceTypeService(ILoggerFacade loggerFacade,
                                  IDataAccessService dataAccessService,
                                  IUipService uipService,
                                  IDocumentService documentService,
                                  IDatabaseLocator databaseLocator,
                                  IDeploymentService deploymentService,
                                  INotificationService notificationService)
        {
            _LoggerFacade = loggerFacade;
            _DataAccessService = dataAccessService;
            _UipService = uipService;
            _DocumentService = documentService;
            _DatabaseLocator = databaseLocator;
            _DeploymentService = deploymentService;
            _NotificationService = notificationService;
        }

        /// <summary>
        /// Checks for all DeviceTypes if a license is available. If so, DeviceType and LicenseDeviceType are linked.
        /// This method is explicitly called after the license import succeeded.
        /// </summary>
        public void AdjustLicensedDeviceTypesLinks()
        {
            // Each device type is handled on its own, so a link left from an earlier license
            // import is overwritten or cleared on this pass as well.
            foreach (var deviceType in _DataAccessService.DataBaseFacade.DeviceTypeRepository.GetAll())
            {
                AdjustLicensedDeviceTypeLink(deviceType);
            }
        }

        /// <summary>
        /// Checks if a license is available for a DeviceType. If so, DeviceType and LicenseDeviceType are linked.
        /// This method is explicitly called while exporting a single DeviceType.
        /// </summary>
        /// <param name="deviceType">The DeviceType.</param>
        public void AdjustLicensedDeviceTypeLink(DeviceTypeObject deviceType)
        {
            Columns deviceTypeColumns = DeviceTypeMapper.MapToEntity(deviceType);
            LicenseDeviceType.Columns licenseDeviceTypeColumns = AdjustLicensedDeviceTypeLink(deviceTypeColumns);
            // The DTO's license reference is replaced in place, so callers see null when no
            // license matches, even if the object carried one before.
            deviceType.LicenseDeviceType = licenseDeviceTypeColumns != null ? LicenseDeviceTypeMapper.MapToDto(licenseDeviceTypeColumns) : null;
        }

        /// <summary>
        /// Checks if a license is available for a DeviceType. If so, the reference from the DeviceType to the LicenseDeviceType is set.
        /// </summary>
        /// <param name="deviceType">The DeviceType to update.</param>
        /// <returns>The LicenseDeviceType corresponding to the DeviceType, or null if none was found.</returns>
        private LicenseDeviceType.Columns AdjustLicensedDeviceTypeLink(Columns deviceType)
        {
            LicenseDeviceType.Columns licenseDeviceTypeColumns = GetLicenseDeviceType(deviceType.DeviceTypeGuid);
            // Zero is written when no license matches, so any link from an earlier import is reset
            // rather than kept.
            long temporaryId = 0;
            if (licenseDeviceTypeColumns != null)
            {
                temporaryId = licenseDeviceTypeColumns.idLicenseDeviceType;
            }
            // The update is keyed by the device type guid, not by its row id, so every row sharing
            // that guid gets the same link.
            _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository.UpdateLicenseDeviceTypeWithGuid(deviceType.DeviceTypeGuid, temporaryId);
            return licenseDeviceTypeColumns;
        }

        /// <summary>
        /// Gets the <see cref="LicenseDeviceType.Columns"/> by manufacturer, device type.
        /// </summary>
        /// <param name="guid">The EDD guid.</param>
        /// <returns></returns>
        private LicenseDeviceType.Columns GetLicenseDeviceType(string guid)
        {
            // The guid is parsed into device type, manufacturer and protocol, and the license
            // lookup matches on those three parts, not on the full guid string.
            var eddGuid = new EddGuid(guid);
            return _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository.GetLicensedDeviceType(eddGuid.DeviceType, eddGuid.Manufacturer, (int)eddGuid.Protocol);
        }

        /// <summary>
        /// Gets the last created imported device type. If the last imported device type could not be read, null is returned.
        /// </summary>
        public DeviceTypeObject LastImportedDeviceType
        {
            get
            {
                DeviceTypeObject result = null;
                // The read runs inside a transaction so the last row and its related tables are
                // read together.
                _DataAccessService.DoInTransaction(() =>
                {
                    Columns deviceType = _DataAccessService.DataBaseFacade.DeviceTypeRepository.GetLastDeviceType();
                    if (deviceType == null)
                    {
                        _LoggerFacade.Error("Could not find eddGuid of last imported device type.");
                        // Returning here leaves result null, which is the documented outcome when
                        // no row is found.
                        return;
                    }
                    // If the full load fails, the bare mapped row is returned, so callers may get
                    // an object without package, manufacturer or license data.
                    var loadedDeviceType = TryGetDeviceType(deviceType);
                    if (loadedDeviceType == null)
                    {
                        result = DeviceTypeMapper.MapToDto(deviceType);
                    }
                    else
                    {
                        result = loadedDeviceType;
                    }
                });
                return result;
            }
        }

        /// <summary>
        /// Gets all device types.
        /// </summary>
        /// <returns>A collection of all device types.</returns>
        public IEnumerable<DeviceTypeObject> GetDeviceTypes()
        {
            IEnumerable<Columns> deviceTypeList = _DataAccessService.DataBaseFacade.DeviceTypeRepository.GetAll();
            List<DeviceTypeObject> result = new List<DeviceTypeObject>();
            foreach (Columns deviceType in deviceTypeList)
            {
                // Rows whose related data cannot be loaded are dropped from the list instead of
                // failing the whole call, so the result can hold fewer entries than the table.
                var loadedDeviceType = TryGetDeviceType(deviceType);
                if (loadedDeviceType != null)
                {
                    result.Add(loadedDeviceType);
                }
            }

            return result;
        }

        private DeviceTypeObject TryGetDeviceType(Columns deviceType)
        {
            try
            {
                return GetDeviceType(deviceType);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the device type.
        /// </summary>
        /// <param name="deviceType">The raw device type.</param>
        /// <returns></returns>
        private DeviceTypeObject GetDeviceType(Columns deviceType)
        {
            DeviceTypeObject result = DeviceTypeMapper.MapToDto(deviceType);
            // Package, manufacturer, classification and protocol lookups use First and throw on a
            // missing row, so one broken reference makes the whole device type fail to load.
            result.Package = GetDeviceTypePackage(deviceType);
            result.Manufacturer = GetDeviceManufacturer(deviceType);
            result.Classification = GetDeviceClassification(deviceType);
            result.DeviceTypeRevisions = GetDeviceTypeRevisions(deviceType);
            result.CommunicationInterfaces = GetCommunicationInterfaces(deviceType);
            // No license link is written here; it is only read. The link is updated only by
            // AdjustLicensedDeviceTypeLink.
            result.LicenseDeviceType = GetLicenseDeviceType(deviceType.DeviceTypeGuid)?.MapToDto();
            result.WildcardLicense = GetWildcardLicense(deviceType);
            var rootPath = GetCatalogRoot();
            // The EDD path is built as catalog root, then deployment location, then the stored
            // relative EDD path.
            string eddFilePath = PackagePathUtility.Combine(rootPath, deviceType.DeploymentLocation, deviceType.EddFilePath);
            result.EddFilePath = eddFilePath;
            // The catalog file always sits under fdipackage in the deployment location, so only
            // the root and the location change between device types.
            var catalogXmlPath = System.IO.Path.Combine(rootPath, deviceType.DeploymentLocation, @"fdipackage\catalog.xml");
            result.CatalogXmlPath = catalogXmlPath;
            return result;
        }

        private WildcardLicenseObject GetWildcardLicense(Columns deviceType)
        {
            // Only the first wildcard license per device type is used; any further rows are
            // ignored.
            var wildCardLicense = _DataAccessService.DataBaseFacade.WildcardLicenseRepository
                                                        .Find(x => x.idDeviceType == deviceType.idDeviceType, 1)
                                                        .FirstOrDefault();
            if (wildCardLicense == null)
            {
                return null;
            }

            return WildcardLicenseMapper.MapToDto(wildCardLicense);
        }

        private string GetCatalogRoot()
        {
            // FDT language packages are imported in the same directory as the dtm data, assuming we always use the standard FDI directory as you can see in the uninstaller.
            var directory = System.IO.Path.GetDirectoryName(_DatabaseLocator.GetLocation());
            var dir = new DirectoryInfo(directory);
            // If the database folder has no parent, such as a drive root, the folder itself is
            // used as the base. For example, a database in C:\Data\Db gives C:\Data\Catalog.
            var secondary = dir.Parent ?? new DirectoryInfo(directory);
            return System.IO.Path.Combine(secondary.FullName, "Catalog");
        }

        /// <summary>
        /// Gets the device type package from the raw device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private PackageObject GetDeviceTypePackage(Columns deviceType)
        {
            var package = _DataAccessService.DataBaseFacade.PackageRepository
                         .Find(x => x.idPackage == deviceType.idPackage, 1)
                         .First();
            var result = PackageMapper.MapToDto(package);
            result.Uips = _UipService.GetByPackage(package);
            result.Documents = _DocumentService.GetDocuments(package);
            result.PackageType = GetPackageType(package.idPackageType);
            return result;
        }

        /// <summary>
        /// Gets the type of the package.
        /// </summary>
        /// <param name="idPackageType">Type of the package.</param>
        /// <returns></returns>
        private PackageTypeObject GetPackageType(long idPackageType)
        {
            return PackageTypeMapper.MapToDto(_DataAccessService.DataBaseFacade.PackageTypeRepository.FindById(idPackageType));
        }

        /// <summary>
        /// Gets the device manufacturer from the raw device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private DeviceManufacturerObject GetDeviceManufacturer(Columns deviceType)
        {
            var manufacturer = _DataAccessService.DataBaseFacade.DeviceManufacturerRepository
                         .Find(x => x.idManufacturer == deviceType.idManufacturer, 1)
                         .First();
            var result = DeviceManufacturerMapper.MapToDto(manufacturer);
            result.Protocol = GetProtocol(manufacturer.idProtocol);
            return result;
        }

        /// <summary>
        /// Gets the device classification from the raw device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private DeviceClassificationObject GetDeviceClassification(Columns deviceType)
        {
            var deviceClassification = _DataAccessService.DataBaseFacade.DeviceClassificationRepository
                                                        .Find(x => x.idDeviceClassification == deviceType.idDeviceClassification, 1)
                                                        .First();
            return DeviceClassificationMapper.MapToDto(deviceClassification);
        }

        /// <summary>
        /// Gets the device type revisions of the raw device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private IEnumerable<DeviceTypeRevisionObject> GetDeviceTypeRevisions(Columns deviceType)
        {
            return _DataAccessService.DataBaseFacade.DeviceTypeRevisionRepository
                                     .Find(x => x.idDeviceType == deviceType.idDeviceType)
                                     .Select(x => DeviceTypeRevisionMapper.MapToDto(x))
                                     .ToList();
        }

        /// <summary>
        /// Gets the communication interface from the raw device type.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private IEnumerable<CommunicationInterfaceObject> GetCommunicationInterfaces(Columns deviceType)
        {
            var communicationInterfaces = _DataAccessService.DataBaseFacade.CommunicationInterfaceRepository
                                                .Find(x => x.idDeviceType == deviceType.idDeviceType);

            List<CommunicationInterfaceObject> result = new List<CommunicationInterfaceObject>();
            foreach (var communicationInterface in communicationInterfaces)
            {
                var communicationInterfaceObject = CommunicationInterfaceMapper.MapToDto(communicationInterface);
                communicationInterfaceObject.Profiles = GetCommunicationInterfaceProfiles(communicationInterface);
                result.Add(communicationInterfaceObject);
            }
            return result;
        }

        /// <summary>
        /// Gets the communication interface profiles from the raw communication interface.
        /// </summary>
        /// <param name="communicationInterface">The communication interface.</param>
        /// <returns></returns>
        private ICollection<CommunicationProfileObject> GetCommunicationInterfaceProfiles(CommunicationInterface.Columns communicationInterface)
        {
            var communicationProfiles = _DataAccessService.DataBaseFacade.CommunicationProfileRepository
                                        .Find(x => x.idCommunicationProfile == communicationInterface.idCommunicationProfile);
            // Profiles are matched by the interface's single profile id, so the list normally
            // holds at most one entry.
            List<CommunicationProfileObject> result = new List<CommunicationProfileObject>();
            foreach (var communicationInterfaceProfile in communicationProfiles)
            {
                var communicationInterfaceProfileObject = CommunicationProfileMapper.MapToDto(communicationInterfaceProfile);
                communicationInterfaceProfileObject.Protocol = GetProtocol(communicationInterfaceProfile.idProtocol);
                result.Add(communicationInterfaceProfileObject);
            }
            return result;
        }

        /// <summary>
        /// Gets the protocol.
        /// </summary>
        /// <param name="idProtocol">The id protocol.</param>
        /// <returns></returns>
        private ProtocolObject GetProtocol(long idProtocol)
        {
            return ProtocolMapper.MapToDto(_DataAccessService.DataBaseFacade.ProtocolRepository.Find(x => x.idProtocol == idProtocol, 1).First());
        }

        public DeviceTypeObject GetDeviceTypeByGuid(string guid)
        {
            // Stored guids are compared in upper case, so the input is upper-cased with the
            // invariant culture to match regardless of case or the user's locale.
            var deviceType = _DataAccessService.DataBaseFacade.DeviceTypeRepository.Find(dt => dt.DeviceTypeGuid == guid.ToUpper(CultureInfo.InvariantCulture), 1).FirstOrDefault();
            if (deviceType == null)
            {
                return null;
            }

            return GetDeviceType(deviceType);
        }

        /// <summary>
        /// Determines whether the specified DeviceType is locked.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns><c>true</c> if the specified DeviceType is locked; otherwise, <c>false</c>.</returns>
        public bool IsDeviceTypeLocked(DeviceTypeObject deviceType)
        {
            return _DeploymentService.IsDeploymentLocked(deviceType);
        }

        /// <summary>
        /// Removes the device type, the related deployment and user package if the device type is unlocked. If the device is locked a <see cref="PackageLockedException"/> is thrown.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        public void RemoveDeviceType(DeviceTypeObject deviceType)
        {
            // The lock check comes before any deletion, so a locked device type leaves the
            // database and deployment untouched.
            if (_DeploymentService.IsDeploymentLocked(deviceType))
            {
                throw new PackageLockedException();
            }
            Columns td = DeviceTypeMapper.MapToEntity(deviceType);
            // The database rows are removed first, then the deployed files and the user package.
            // If a later step throws, the rows are already gone.
            _DataAccessService.DataBaseFacade.QueryRepository.Execute(new RemoveDeviceTypeCommand(td));
            _DeploymentService.RemoveDeployment(deviceType);
            _DeploymentService.RemoveUserPackage(deviceType.Id);
            // The warning is sent after a removal succeeds, telling the user to refresh the
            // engineering-tool catalogs because existing projects may still reference this device
            // type.
            _NotificationService.SendStatusMessage(new StatusMessage
            {
                Caption = LocalizationHelper.L("FDI Package removed"),
                Messages = new List<string>(new[]
                {
                    string.Format(LocalizationHelper.L("Sorry, the Device Type {{{0}}} referenced in your FDT projects is not usable anymore. Please do not miss to update the device catalog in your FDT frame(s)."), deviceType.DeviceTypeCode.ToHexX4())
                }),
                MessageType = StatusMessageType.Warning
            });
        }

        /// <summary>
        /// Removes the device types for a given package.
        /// </summary>
        /// <param name="packageObject">The package object.</param>
        public void RemoveDeviceTypes(PackageObject packageObject)
        {
            // Each device type is removed on its own, so the first locked one throws and stops the
            // loop, leaving earlier ones already removed.
            var affectedDts = _DataAccessService.DataBaseFacade.DeviceTypeRepository.Find(x => x.idPackage == packageObject.Id);
            foreach (Columns affectedDt in affectedDts)
            {
                // Only the bare row is mapped here, without its related data; RemoveDeviceType
                // needs no more than that.
                DeviceTypeObject deviceType = DeviceTypeMapper.MapToDto(affectedDt);
                RemoveDeviceType(deviceType);
            }
        }

        /// <summary>
        /// Gets the device type by its ID
        /// </summary>
        /// <param name="idDeviceType"></param>
        /// <returns>The device type object</returns>
        public DeviceTypeObject GetDeviceTypeById(long idDeviceType)
        {
            var result = _DataAccessService.DataBaseFacade.DeviceTypeRepository.FindById(idDeviceType);
            if (result == null)
            {
                // No result as e.g. item deleted in the meanwhile
                return null;
            }

            return GetDeviceType(result);
        }
    }
}
