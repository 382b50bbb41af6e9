/*
 * Manages the wildcard license row that points at a device type. Assigning looks up the device
 * type by guid, and an unknown guid is only logged. Otherwise it clears the wildcard table and
 * adds one row stamped with the UTC time, then sends a warning status message. GetWildcard returns
 * the first stored row with its device type resolved by id. AdjustWildcard uses that result to
 * clear the table once the device type has a LicenseDeviceType.
 */
using System;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Interfaces;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.WildcardLicense.Columns;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class WildcardService : IWildcardService
    {
        private readonly IDataAccessService _DataAccessService;
        private readonly IDeviceTypeService _DeviceTypeService;
        private readonly ILoggerFacade      _LoggerFacade;
        private readonly INotificationService _NotificationService;


        public WildcardService(IDataAccessService dataAccessService, IDeviceTypeService deviceTypeService, ILoggerFacade loggerFacade, INotificationService notificationService)
        {
            _DataAccessService  = dataAccessService;
            _DeviceTypeService  = deviceTypeService;
            _LoggerFacade       = loggerFacade;
            _NotificationService = notificationService;
        }

        public void AssignWildcardLicense(string deviceTypeGuid)
        {
            DeviceTypeObject deviceType = _DeviceTypeService.GetDeviceTypeByGuid(deviceTypeGuid);
            if (deviceType == null)
            {
                // The guid is wrapped in EddGuid only to format it in the error message, and
                // nothing is written.
                var pkg = new EddGuid(deviceTypeGuid);
                _LoggerFacade.Error(
                    $"Could not find device type with eddGuid='{pkg}' while assigning wildcard license.");
                return;
            }

            // The license refers to the device type by its database Id, not by the guid passed in.
            long wildcardType = deviceType.Id;

            _DataAccessService.BeginTransaction();
            // CleanUpTable runs before Add, so the new row replaces any earlier assignment instead
            // of adding another one.
            _DataAccessService.DataBaseFacade.WildcardLicenseRepository.CleanUpTable();
            _DataAccessService.DataBaseFacade.WildcardLicenseRepository.Add(new Columns
            {
                idDeviceType = wildcardType,
                Assigned = DateTime.UtcNow
            });
            _DataAccessService.SaveChanges();


            // The warning is sent only after the new row has been saved.
            _NotificationService.SendStatusMessage(new StatusMessage
            {
                Caption = LocalizationHelper.L("Wildcard license used"),
                Messages = new System.Collections.Generic.List<string> {LocalizationHelper.L("Please do not miss to update the device catalog in your FDT frame(s).")},
                MessageType = StatusMessageType.Warning
            });
        }

        //if no wildcard license is stored return null else return it with its device type
        public WildcardLicenseObject GetWildcard()
        {
            // Only the first row is read, and an empty table makes FirstOrDefault return null.
            var storeObject = _DataAccessService.DataBaseFacade.WildcardLicenseRepository.GetAll().FirstOrDefault();
            if (storeObject == null)
            {
                return null;
            }

            var wildcardLicense = WildcardLicenseMapper.MapToDto(storeObject);
            wildcardLicense.DeviceType = _DeviceTypeService.GetDeviceTypeById(wildcardLicense.IdDeviceType);

            return wildcardLicense;
        }

        public void AdjustWildcard()
        {
            var wildcard = GetWildcard();
            // Returns early when there is no license, its device type is not found, or that device
            // type has no LicenseDeviceType. Only a device type that has one clears the stored
            // wildcard.
            if (wildcard?.DeviceType?.LicenseDeviceType == null)
            {
                return;
            }

            _DataAccessService.DataBaseFacade.WildcardLicenseRepository.CleanUpTable();
        }
    }
}
