/*
 * Holds one license manufacturer row, its code, protocol id and name, as the third query of
 * GetLicenses reads it.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenseManufacturer
    {
        public int ManufacturerCode { get; set; }

        public int IdProtocol { get; set; }

        public string ManufacturerName { get; set; }
    }
}
