/*
 * Holds one device type license row with the manufacturer code and protocol joined from its
 * license manufacturer. GetLicenses does not select the two string id properties, so they stay
 * null.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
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

        public DateTime? NotMaintained { get; set; }

        public string DeviceTypeName { get; set; }

        public string DeviceClassification { get; set; }

        public string Signature { get; set; }
    }
}
