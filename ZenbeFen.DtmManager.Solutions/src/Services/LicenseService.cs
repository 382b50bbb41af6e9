/*
 * Reads a license file off the calling thread, compares its version with the most recently
 * imported license, and turns the parser's flags into localized status messages carried in a
 * details object. That object later drives the import, which runs inside a data access
 * transaction. Manufacturers are stored first, then device types that are linked to them, then a
 * license row. On failure the transaction is rolled back and a notification is sent; on success
 * device type links and wildcards are adjusted before SaveChanges. Read-only queries for
 * manufacturers and licenses are also offered.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Infrastructure.DataBase.Commands;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using ZenbeFen.FdiDtm.Common;
using Manufacturer = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.Manufacturer;
using DataBaseStructure = ZenbeFen.DtmManager.Interfaces.DataBaseStructure;
using LicenseColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.License.Columns;
using LicenseDeviceTypeColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.LicenseDeviceType.Columns;
using LicenseManufacturerColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.LicenseManufacturer.Columns;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class LicenseService : ILicenseService
    {
        private readonly IDataAccessService _DataAccessService;
        private readonly IDeviceTypeService _DeviceTypeService;
        private readonly ILicenseReader _LicenseReader;
        private readonly IWildcardService _WildcardService;

        private readonly ILoggerFacade _LoggerFacade;
        private readonly INotificationService _NotificationService;
        private readonly ProductSettings _ProductSettings;

        public LicenseService(
            IDataAccessService dataAccessService,
            IDeviceTypeService deviceTypeService,
            ILicenseReader licenseReader,
            IWildcardService wildcardService,
            ILoggerFacade loggerFacade,
            INotificationService notificationService,
            ProductSettings productSettings)
        {
            _DataAccessService = dataAccessService;
            _DeviceTypeService = deviceTypeService;
            _LicenseReader = licenseReader;
            _WildcardService = wildcardService;
            _LoggerFacade = loggerFacade;
            _NotificationService = notificationService;
            _ProductSettings = productSettings;
        }


        public async Task<LicenseFileDetails> ExtractLicenseFromFileAsync(string licensePath)
        {
            // The reader runs on the thread pool using the public key from the product settings,
            // which must implement IDtmLicenseV4 or the cast throws. Item1 is the parsed license
            // and Item2 is the flag set describing the parse.
            System.Tuple<DtmLicenseV1, LicenseParseStatus> results = await Task.Run(() => _LicenseReader.Read(licensePath, ((IDtmLicenseV4)_ProductSettings).LicensePublicKey));
            DtmLicenseV1 licenseV1 = results.Item1;
            LicenseParseStatus parseStatus = results.Item2;


            LicensePreImportStatus preImportStatus;

            // The license object is only consulted once the parse flags include LicenseFileValid.
            if (parseStatus.Has(LicenseParseStatus.LicenseFileValid))
            {
                DataBaseStructure.Tables.License.Columns latestImportedLicenseFileDb =
                        _DataAccessService.DataBaseFacade.QueryRepository.Query<DataBaseStructure.Tables.License.Columns>(new LatestImportedLicenseQuery());

                // Import is allowed when nothing was imported yet, the stored version is lower, or
                // the file's version is 0. For example, stored 5 and file 6 gives
                // ImportOlderVersion, while stored 6 and file 6 gives
                // NewerLicenseVersionAlreadyPresent.
                if (latestImportedLicenseFileDb == null || latestImportedLicenseFileDb.Version < licenseV1.Version || licenseV1.Version == 0)
                {
                    preImportStatus = LicensePreImportStatus.ImportOlderVersion;
                }
                else
                {
                    preImportStatus = LicensePreImportStatus.NewerLicenseVersionAlreadyPresent;
                }
            }
            else
            {
                preImportStatus = LicensePreImportStatus.LicenseFileBroken;
            }

            List<StatusMessage> statusMessages = GetPreImportStatusMessages(parseStatus, preImportStatus);

            // Only the file name, without its directory, is kept for display.
            return new LicenseFileDetails(Path.GetFileName(licensePath), licenseV1, preImportStatus, statusMessages);
        }


        /// <summary>
        /// Precedence: an invalid parse yields a single error, otherwise an already present newer
        /// version yields one caption-only entry, otherwise one warning per inconsistency flag is
        /// added. The list is empty when none apply.
        /// </summary>
        private List<StatusMessage> GetPreImportStatusMessages(LicenseParseStatus parseStatus, LicensePreImportStatus preImportStatus )
        {
            List<StatusMessage> preImportStatusMessages = new List<StatusMessage>();

            if (parseStatus.Has(LicenseParseStatus.LicenseFileInvalid))
            {
                string licenseParseCaption = LocalizationHelper.L("License file is invalid.");
                string statusMessage = string.Empty;

                if (parseStatus.Has(LicenseParseStatus.LicenseFileInvalidVersionMissing))
                {
                    // The schema-version text below is appended without a separator, so when both
                    // attributes are missing the two sentences are joined directly.
                    statusMessage = LocalizationHelper.L("Version attribute is missing.");
                }

                if (parseStatus.Has(LicenseParseStatus.LicenseFileInvalidSchemaVersionMissing))
                {
                    statusMessage += LocalizationHelper.L("SchemaVersion attribute is missing.");
                }

                if (parseStatus.Has(LicenseParseStatus.LicenseFileInvalidSchemaVersionNotSupported))
                {
                    // Assigns rather than appends, so an unsupported schema version replaces any
                    // missing-attribute text.
                    statusMessage = LocalizationHelper.L("Sorry but the license version is not supported. The license can be imported with a newer version of the iDTM-FDI.");
                }

                // Falls back to a generic text when the invalid flag is set but none of the
                // specific causes is.
                if (string.IsNullOrEmpty(statusMessage))
                {
                    statusMessage = LocalizationHelper.L("License file is broken.");
                }

                preImportStatusMessages.Add(new StatusMessage
                                   {
                                       Caption = licenseParseCaption,
                                       Messages = new List<string>(new[] { statusMessage }),
                                       MessageType = StatusMessageType.Error
                                   });

                return preImportStatusMessages;
            }

            if (preImportStatus.Has(LicensePreImportStatus.NewerLicenseVersionAlreadyPresent))
            {
                // Only Caption is set; Messages and MessageType keep their defaults.
                preImportStatusMessages.Add(new StatusMessage
                {
                    Caption =  LocalizationHelper.L("Newer version already present")
                });

                return preImportStatusMessages;
            }

            // The three checks below are independent, so up to three warnings can share this
            // caption.
            string inconsistencyCaptionText = LocalizationHelper.L("License file inconsistency");

            if (parseStatus.Has(LicenseParseStatus.LicenseFileContainsInvalidManufacturer))
            {
                preImportStatusMessages.Add(new StatusMessage
                {
                    Caption = inconsistencyCaptionText,
                    Messages = new List<string>(new[] { LocalizationHelper.L("License file contains invalid manufacturers.") }),
                    MessageType = StatusMessageType.Warning
                });
            }

            if (parseStatus.Has(LicenseParseStatus.LicenseFileContainsInvalidDeviceType))
            {
                preImportStatusMessages.Add(new StatusMessage
                {
                    Caption = inconsistencyCaptionText,
                    Messages = new List<string>(new[] { LocalizationHelper.L("License file contains invalid device types.") }),
                    MessageType = StatusMessageType.Warning
                });
            }

            if (parseStatus.Has(LicenseParseStatus.LicenseFileContainsDeviceTypesWithInvalidSignature))
            {
                preImportStatusMessages.Add(new StatusMessage
                {
                    Caption = inconsistencyCaptionText,
                    Messages = new List<string>(new[] { LocalizationHelper.L("License file contains device types with invalid signature.") }),
                    MessageType = StatusMessageType.Warning
                });
            }

            return preImportStatusMessages;
        }


        public Task<IEnumerable<long>> ImportLicensesAsync(LicenseFileDetails license)
        {
            return Task.Run(()=>ImportLicenses(license));
        }


        private IEnumerable<long> ImportLicenses(LicenseFileDetails license)
        {
            // Only ImportOlderVersion proceeds; broken files or files with an already present
            // newer version return an empty result without opening a transaction.
            if (license.PreImportStatus != LicensePreImportStatus.ImportOlderVersion)
            {
                return Enumerable.Empty<long>();
            }

            List<long> listOfNewLicensedDeviceTypes = new List<long>();

            bool importOk = false;

            _DataAccessService.BeginTransaction();
            try
            {
                IEnumerable<long> newLicensedDeviceTypes = StoreLicenses(license.LicenseV1);
                // Set only after StoreLicenses returns without throwing, so any exception leaves
                // it false and forces the rollback below.
                importOk = true;

                listOfNewLicensedDeviceTypes.AddRange(newLicensedDeviceTypes);
            }
            catch (System.Exception ex)
            {
                // The exception is swallowed after being logged and announced as a fatal status
                // message, so the caller sees the same empty result as for a skipped import.
                _LoggerFacade.Warn("License import failed.", ex);
                _NotificationService.SendStatusMessage(new StatusMessage { Caption = "License import failed", Messages = new List<string> { "License import failed. Please view logs for details." }, MessageType = StatusMessageType.FatalError});
            }

            if (!importOk)
            {
                _DataAccessService.Rollback();
                return Enumerable.Empty<long>();
            }

            // These adjustments run after the new rows are stored and before SaveChanges, so they
            // act on the data written by StoreLicenses.
            _DeviceTypeService.AdjustLicensedDeviceTypesLinks();
            _WildcardService.AdjustWildcard();
            _DataAccessService.SaveChanges();

            return listOfNewLicensedDeviceTypes;
        }



        public IEnumerable<LicenseManufacturerObject> GetLicenseManufacturers()
        {
          // Select is lazy, so mapping happens only as the caller enumerates.
          return  _DataAccessService.DataBaseFacade.LicenseManufacturerRepository.GetAll().Select(x => LicenseManufacturerMapper.MapToDto(x));
        }


        /// <summary>
        /// Returns only ids of license device types that were actually inserted; rows that already
        /// matched are skipped.
        /// </summary>
        private IEnumerable<long> StoreLicenses(DtmLicenseV1 newLicenseV1)
        {
            List<long> listOfNewLicensedDeviceTypes = new List<long>();

            ILicenseManufacturerRepository licenseManufacturerRepository = _DataAccessService.DataBaseFacade.LicenseManufacturerRepository;
            ILicenseDeviceTypeRepository licenseDeviceTypeRepository = _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository;

            foreach (Manufacturers manufacturersGroup in newLicenseV1.Manufacturers)
            {
                foreach (Manufacturer manufacturer in manufacturersGroup.Manufacturer)
                {
                    // The protocol comes from the enclosing group, so the same manufacturer can
                    // appear under several protocols.
                    LicenseManufacturerColumns licenseManufacturer = manufacturer.ToLicenseManufacturer(manufacturersGroup.Protocol);

                    // Manufacturers are identified by name alone, so a name already present is not
                    // inserted again; isNewRecord is not used.
                    List<string> identificationKeys = new List<string> { PropertiesSupport.ExtractPropertyName(() => licenseManufacturer.ManufacturerName) };

                    bool isNewRecord;

                    licenseManufacturerRepository.InsertIfFieldsNotExists(licenseManufacturer, identificationKeys, out isNewRecord);
                }
            }

            foreach (RegisteredDeviceType deviceType in newLicenseV1.RegisteredDeviceTypes)
            {
                // Matches on manufacturer code and protocol; FirstOrDefault yields null when
                // nothing matches, and that value is passed on as is.
                LicenseManufacturerColumns  existingLicenseManufacturer = licenseManufacturerRepository.Find(licenseManufacturer => licenseManufacturer.ManufacturerCode == deviceType.ManufacturerId && licenseManufacturer.idProtocol == deviceType.Protocol).FirstOrDefault();

                LicenseDeviceTypeColumns licenseDeviceTypeDb = deviceType.ToLicenseDeviceType(existingLicenseManufacturer);


                // A device type counts as existing only when NotMaintained, Signature and
                // Published all match a stored row.
                List<string> identificationKeys = new List<string> { PropertiesSupport.ExtractPropertyName(() => licenseDeviceTypeDb.NotMaintained)
                                                              , PropertiesSupport.ExtractPropertyName(() => licenseDeviceTypeDb.Signature)
                                                              , PropertiesSupport.ExtractPropertyName(() => licenseDeviceTypeDb.Published)
                };

                bool isNewRecord;
                long idLicensedDeviceType = licenseDeviceTypeRepository.InsertIfFieldsNotExists(licenseDeviceTypeDb, identificationKeys, out isNewRecord);

                if (isNewRecord)
                {
                    listOfNewLicensedDeviceTypes.Add(idLicensedDeviceType);
                }
            }

            // Records the file's version and publish date with the import time in UTC; later
            // version checks use this row.
            LicenseColumns licenseDb = new LicenseColumns
            {
                Version = newLicenseV1.Version,
                Published = newLicenseV1.Published,
                Imported = System.DateTime.UtcNow
            };
            _DataAccessService.DataBaseFacade.LicenseRepository.Add(licenseDb);

            return listOfNewLicensedDeviceTypes;
        }


        /// <summary>
        /// Explicit interface implementation, reachable only through ILicenseService; ToList
        /// materializes the mapped rows immediately.
        /// </summary>
        IEnumerable<LicenseObject> ILicenseService.GetLicenses()
        {
            return _DataAccessService.DataBaseFacade.LicenseRepository.GetAll().Select(x => LicenseMapper.MapToDto(x)).ToList();
        }


        public LicenseObject GetLastImportedLicense()
        {
            // Same query used for the version check during file extraction; null is returned when
            // no license has been imported yet.
            DataBaseStructure.Tables.License.Columns licenseDb = _DataAccessService.DataBaseFacade.QueryRepository.Query<DataBaseStructure.Tables.License.Columns>(new LatestImportedLicenseQuery());

            return licenseDb == null ? null : LicenseMapper.MapToDto(licenseDb);
        }
    }
}
