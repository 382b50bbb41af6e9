/*
 * License data read by GetLicenses. DbLicenses bundles the lists from three separate queries, and
 * each other class maps one row by column name.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenses
    {
        /// <summary>
        /// Each list stays null until GetLicenses assigns it.
        /// </summary>
        public List<DbLicense> Licenses { get; set; }

        public List<DbLicenseManufacturer> LicenseManufacturers { get; set; }
  
        public List<DbLicenseDeviceType> LicenseDeviceTypes { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbLicense
    {
        public int Version { get; set; }

        public System.DateTime Published { get; set; }

        public System.DateTime Imported { get; set; }
    }

    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenseManufacturer
    {
        public int ManufacturerCode { get; set; }
      
        public int IdProtocol { get; set; }

        public string ManufacturerName { get; set; }
    }
}
