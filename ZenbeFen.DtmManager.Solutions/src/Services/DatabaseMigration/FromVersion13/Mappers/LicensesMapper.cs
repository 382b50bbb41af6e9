/*
 * Rebuilds DtmLicenseV1 objects from the license tables held in one DbLicenses value and records
 * each license's import date. Map first derives a registered device type list and a
 * protocol-grouped manufacturer list from the side tables, then attaches both to every license
 * row. SetLicenses must come before Map, and GetLicenses and GetImportDates return null until Map
 * has run.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    internal class LicensesMapper
    {
        private ICollection<DtmLicenseV1> _Licenses;

        private Dictionary<DtmLicenseV1, DateTime> _ImportDates;

        private DbLicenses _DbLicenses;

        public void SetLicenses(DbLicenses dbLicenses)
        {
            _DbLicenses = dbLicenses;
        }

        public void Map()
        {
            var licenses = new List<DtmLicenseV1>();                        

            // Both lists are built once and the same instances are assigned to every license, so
            // all licenses share them and a change made through one license shows up in all of
            // them.
            var registeredDeviceTypes = GetRegisteredDeviceTypes();
            var manufacturers         = GetLicenseManufacturers();

            var importDates = new Dictionary<DtmLicenseV1, DateTime>();

            foreach (var dbLicense in _DbLicenses.Licenses)
            {
                var license = new DtmLicenseV1
                {
                    Version                = dbLicense.Version,
                    Published              = dbLicense.Published,
                    Manufacturers          = manufacturers,
                    RegisteredDeviceTypes  = registeredDeviceTypes
                };

                licenses.Add(license);
                // Dictionary.Add throws ArgumentException if two licenses compare equal under
                // DtmLicenseV1's equality, which stops Map before _Licenses is set.
                importDates.Add(license, dbLicense.Imported);
            }

            _Licenses  = licenses;
            _ImportDates = importDates;
        }

        private ICollection<RegisteredDeviceType> GetRegisteredDeviceTypes()
        {
            var registeredDeviceTypes = new List<RegisteredDeviceType>();

            // Builds one RegisteredDeviceType per LicenseDeviceTypes row, in row order, with no
            // grouping by license.
            foreach (var dbLicenseDeviceType in _DbLicenses.LicenseDeviceTypes)
            {
                var registeredDeviceType = new RegisteredDeviceType
                {                    
                    Classification          = dbLicenseDeviceType.DeviceClassification,
                    Published               = dbLicenseDeviceType.Published,
                    Protocol                = dbLicenseDeviceType.IdProtocol,
                    ManufacturerId          = dbLicenseDeviceType.ManufacturerCode,
                    NotMaintained           = DateTime.MinValue,
                    DeviceTypeId            = dbLicenseDeviceType.DeviceTypeCode,
                    Signature               = dbLicenseDeviceType.Signature,
                    DeviceTypeName          = dbLicenseDeviceType.DeviceTypeName                    
                };

                // A null NotMaintained column leaves the DateTime.MinValue set in the initializer
                // in place, so a missing date and a stored DateTime.MinValue end up looking the
                // same.
                if (dbLicenseDeviceType.NotMaintained.HasValue)
                {
                    registeredDeviceType.NotMaintained = dbLicenseDeviceType.NotMaintained.Value;
                }
                
                registeredDeviceTypes.Add(registeredDeviceType);
            }

            return registeredDeviceTypes;
        }

        private ICollection<Manufacturers> GetLicenseManufacturers()
        {
            var manufacturers         = new List<Manufacturers>();
            // Groups manufacturer rows by IdProtocol. For example, rows (protocol 1, A), (protocol
            // 2, B) and (protocol 1, C) give two Manufacturers entries: protocol 1 with [A, C] and
            // protocol 2 with [B]. Rows keep their input order within each list.
            var manufacturerDictonary = new Dictionary<int, List<Manufacturer>>();

            foreach (var licenseManufacturer in _DbLicenses.LicenseManufacturers)
            {
                var manufacturer = new Manufacturer
                {                    
                    ManufacturerId = licenseManufacturer.ManufacturerCode,
                    Name           = licenseManufacturer.ManufacturerName
                };

                if (manufacturerDictonary.ContainsKey(licenseManufacturer.IdProtocol))
                {
                    manufacturerDictonary[licenseManufacturer.IdProtocol].Add(manufacturer);                    
                }
                else
                {
                    manufacturerDictonary.Add(licenseManufacturer.IdProtocol, new List<Manufacturer> { manufacturer });
                }
                
            }

            // Adds one Manufacturers entry per distinct protocol, and each entry takes the grouped
            // list itself rather than a copy.
            foreach (var manufacturerList in manufacturerDictonary)
            {
                manufacturers.Add(new Manufacturers
                {
                    Protocol         = manufacturerList.Key,
                    Manufacturer     = manufacturerList.Value,                    
                });
            }

            return manufacturers;
        }

        public Dictionary<DtmLicenseV1, DateTime> GetImportDates()
        {
            return _ImportDates;
        }

        public IEnumerable<DtmLicenseV1> GetLicenses()
        {
            return _Licenses;
        }
    }
}
