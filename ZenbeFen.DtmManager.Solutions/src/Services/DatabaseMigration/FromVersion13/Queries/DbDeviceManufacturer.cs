using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    /// <summary>
    /// Column names must match property names, because Dapper maps by name.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceManufacturer
    {
        public long idManufacturer { get; set; }

        /// <summary>
        /// Manufacturer code (unique ID DD, Source: Manufacturer) of the device type
        /// </summary>
        public string ManufacturerCode { get; set; }

        public string ManufacturerName { get; set; }

        public int idProtocol { get; set; }
    }
}
