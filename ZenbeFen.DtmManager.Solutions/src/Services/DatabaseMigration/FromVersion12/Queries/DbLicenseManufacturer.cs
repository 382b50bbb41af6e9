/*
 * One license manufacturer row: its integer code, protocol key and name. These are listed
 * separately from the device types that join to them.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenseManufacturer
    {
        public int ManufacturerCode { get; set; }
        public int IdProtocol { get; set; }
        public string ManufacturerName { get; set; }
    }
}
