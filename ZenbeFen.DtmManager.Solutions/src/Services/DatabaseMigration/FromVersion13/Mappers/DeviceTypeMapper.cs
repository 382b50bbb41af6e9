/*
 * Builds the DeviceType list for one package from its device type rows, nesting the output of the
 * communication, revision, UIP and document mappers into each entry. The UIP repository locator
 * passed to the constructor is handed on to every UipMapper. Callers set the device types,
 * documents and UIPs, call Map, and then read the device types, UIP restrictions and manufacturer
 * fields, all of which are filled in during Map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenbeFen.FdiDtm.Common;

using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using DeviceType = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class DeviceTypeMapper
    {
        private ICollection<DbDeviceType> _DbDeviceTypes;
        private ICollection<DeviceType> _DeviceTypes;

        /// <summary>
        /// Starts empty, so GetUipRestrictions returns an empty dictionary rather than null when
        /// Map sees no device types.
        /// </summary>
        private Dictionary<string, DateTime> _UipRestrictions = new Dictionary<string, DateTime>();

        private string _ManufacturerName;
        private string _ManufacturerUrl;
        private string _ManufacturerContact;
        
        private IEnumerable<DbUip> _DbUips;
        private IUipRepositoryLocator _UipRepositoryLocator;
        private IEnumerable<DbDocument> _DbDocuments;

        public DeviceTypeMapper(IUipRepositoryLocator uipRepositoryLocator)
        {
            _UipRepositoryLocator = uipRepositoryLocator;
        }

        public void SetUips(IEnumerable<DbUip> dbUips)
        {
            _DbUips = dbUips;
        }

        public void Map()
        {
            var deviceTypes = new List<DeviceType>();

            // Map needs SetDeviceTypes first, and the collection is enumerated twice: here and
            // again by FirstOrDefault below.
            foreach (var dbDeviceType in _DbDeviceTypes)
            {
                var communMapper = new CommunicationMapper();
                communMapper.SetCommInterfaces(dbDeviceType.CommunicationInterfaces);
                communMapper.Map();

                var devRevMapper = new DevRevMapper();
                devRevMapper.SetDevRevisions(dbDeviceType.DeviceRevisions);
                devRevMapper.Map();

                // UIPs and documents are not filtered per device type, so every iteration maps the
                // same _DbUips and _DbDocuments inputs again and two device types receive lists
                // built from identical rows.
                var uipMapper = new UipMapper(_UipRepositoryLocator);
                uipMapper.SetUips(_DbUips);
                uipMapper.Map();
                // Overwritten on each pass, so after the loop only the final device type's
                // restrictions remain.
                _UipRestrictions = uipMapper.GetRestrictions();

                var docMapper = new DocumentMapper();
                docMapper.SetDocuments(_DbDocuments);
                docMapper.Map();

                var deviceType = new DeviceType
                {
                    Classification = dbDeviceType.DeviceClassificationName,
                    Id = dbDeviceType.DeviceTypeGuid,
                    ManufacturerCode = dbDeviceType.ManufacturerCode,
                    Date = dbDeviceType.DeviceTypeDate,
                    DeploymentLocation = dbDeviceType.DeploymentLocation,
                    DeploymentPath = dbDeviceType.DeploymentLocation,
                    EddFilePath = dbDeviceType.EddFilePath,
                    DeviceTypeCode = dbDeviceType.DeviceTypeCode,
                    Name = dbDeviceType.DeviceTypeName,
                    CommunicationInterfaces = communMapper.GetCommInterfaces(),
                    DeviceRevisionVersions = devRevMapper.GetDeviceRevisions(),
                    Uips = uipMapper.GetUips(),
                    Documents = docMapper.GetDocuments()
                };

                deviceTypes.Add(deviceType);
            }

            _DeviceTypes = deviceTypes;

            // Manufacturer name, contact and URL come from the first device type row only, and
            // they stay null when the collection is empty. If two rows name different
            // manufacturers, the second one's details are not reported.
            var dbDeviceTypes = _DbDeviceTypes.FirstOrDefault();

            if (dbDeviceTypes != null)
            {
                _ManufacturerName = dbDeviceTypes.ManufacturerName;
                _ManufacturerContact = dbDeviceTypes.ManufacturerContact;
                _ManufacturerUrl = dbDeviceTypes.ManufacturerUrl;
            }            
        }

        public Dictionary<string, DateTime> GetUipRestrictions()
        {
            return _UipRestrictions;
        }

        /// <summary>
        /// Null until Map runs; afterwards it returns the list instance Map built, so changes a
        /// caller makes are seen by later readers.
        /// </summary>
        public ICollection<DeviceType> GetDeviceTypes ()
        {
            return _DeviceTypes;
        }

        public void SetDeviceTypes(ICollection<DbDeviceType> dbDeviceTypes)
        {
            _DbDeviceTypes = dbDeviceTypes;
        }

        public void SetDocuments(IEnumerable<DbDocument> dbDocuments)
        {
            _DbDocuments = dbDocuments;
        }

        public string GetManufacturerName()
        {
            return _ManufacturerName;
        }

        public string GetManufacturerUrl()
        {
            return _ManufacturerUrl;
        }

        public string GetManufacturerContact()
        {
            return _ManufacturerContact;
        }
    }
}
