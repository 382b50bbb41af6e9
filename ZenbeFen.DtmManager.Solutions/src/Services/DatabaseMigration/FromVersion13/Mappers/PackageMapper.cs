/*
 * Rebuilds a device PackageInfo from one stored package row together with its device type,
 * document and UIP rows. Map builds the catalog from the package row, hands the device list,
 * manufacturer details and UIP restrictions to DeviceTypeMapper, and then assembles the result.
 * SetPackage, SetDeviceTypes, SetDocuments and SetUips must all be called before Map, and
 * GetPackage returns null before then.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using ZenbeFen.FdiDtm.Common;
using System;
using System.Collections.Generic;
using System.Linq;

using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class PackageMapper
    {
        private DbPackage _DbPackage;
        private IEnumerable<DbDeviceType> _DbDeviceTypes;
        private PackageInfo _Package;
        private IEnumerable<DbUip> _DbUips;
        private IUipRepositoryLocator _UipRepositoryLocator;
        private IEnumerable<DbDocument> _DbDocuments;
        private Dictionary<string, DateTime> _UipRestrictions = new Dictionary<string, DateTime>();

        public PackageMapper(IUipRepositoryLocator uipRepositoryLocator)
        {
            _UipRepositoryLocator = uipRepositoryLocator;
        }

        public void SetPackage(DbPackage dbPackage)
        {
            _DbPackage = dbPackage;
        }

        public void SetDocuments(IEnumerable<DbDocument> dbDocuments)
        {
            _DbDocuments = dbDocuments;
        }

        public PackageInfo GetPackage()
        {
            return _Package;
        }

        public void SetUips(IEnumerable<DbUip> dbUips)
        {
            _DbUips = dbUips;
        }

        public void Map()
        {
            var catalog = new Catalog
            {
                PackageId = _DbPackage.PackageGuid,
                FdiVersionSupported = _DbPackage.FdiTechVersion,
                Version = _DbPackage.PackageVersion
            };

            var deviceTypeMapper = new DeviceTypeMapper(_UipRepositoryLocator);
            // ToList satisfies DeviceTypeMapper's ICollection parameter and fixes the rows in
            // place, since DeviceTypeMapper enumerates them twice.
            var deviceTypes = _DbDeviceTypes.ToList();            
            deviceTypeMapper.SetDeviceTypes(deviceTypes);
            deviceTypeMapper.SetDocuments(_DbDocuments);
            deviceTypeMapper.SetUips(_DbUips);
            deviceTypeMapper.Map();

            // The package type is always Device, whatever idPackageType the row holds. The
            // manufacturer fields come from DeviceTypeMapper and are null when the package has no
            // device types.
            var package = new PackageInfo(ZenbeFen.FdiDtm.Common.PackageType.Device, _DbPackage.PackageFileName)
            {
                Catalog = catalog,
                SignatureStatus = _DbPackage.SignatureStatus,
                CertificateStatus = _DbPackage.CertificateStatus,
                Devices = deviceTypeMapper.GetDeviceTypes(),
                ManufacturerName = deviceTypeMapper.GetManufacturerName(),
                ManufacturerUrl = deviceTypeMapper.GetManufacturerUrl(),
                ManufacturerContact = deviceTypeMapper.GetManufacturerContact()
            };

            _Package = package;


            // Read from DeviceTypeMapper after its Map has run; it holds the last device type's
            // UIP restrictions, or an empty dictionary when there were no device types.
            _UipRestrictions = deviceTypeMapper.GetUipRestrictions();
        }

        /// <summary>
        /// Returns an empty dictionary rather than null before Map, because of the field
        /// initializer.
        /// </summary>
        public Dictionary<string, DateTime> GetUipRestrictions()
        {
            return _UipRestrictions;
        }

        public void SetDeviceTypes(IEnumerable<DbDeviceType> dbDeviceTypes)
        {
            _DbDeviceTypes = dbDeviceTypes;
        }
    }
}
