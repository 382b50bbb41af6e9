/*
 * A wildcard license assignment: the device type key, the GUID of that device type, and when the
 * assignment was made.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbWildcardLicense
    {
        public int idDeviceType { get; set; }
        /// <summary>
        /// This is not a column of the wildcard table; GetWilcardLicense fills it from the device
        /// type table.
        /// </summary>
        public string DeviceTypeGuid { get; set; }
        public DateTime Assigned { get; set; }
    }
}
