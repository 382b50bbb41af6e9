/*
 * One licensed device type row from GetLicenses. It carries the manufacturer code and protocol
 * copied in from the joined license manufacturer.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicenseDeviceType
    {
        public string idLicenseDeviceType { get; set; }
        public string idLicenseManufacturer { get; set; }
        public int IdProtocol { get; set; }
        public int ManufacturerCode { get; set; }
        public int DeviceTypeCode { get; set; }
        public DateTime Published { get; set; }
        /// <summary>
        /// Null when the row holds no such date.
        /// </summary>
        public DateTime? NotMaintained { get; set; }
        public string DeviceTypeName { get; set; }
        public string DeviceClassification { get; set; }
        public string Signature { get; set; }
    }
}
