/*
 * Row shape for a device manufacturer: its long key, code and name, plus the protocol key that
 * links it to a protocol row.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceManufacturer
    {
        public long idManufacturer { get; set; }
        public string ManufacturerCode { get; set; }
        public string ManufacturerName { get; set; }
        public int idProtocol { get; set; }
    }
}
