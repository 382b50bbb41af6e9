/*
 * Holds a wildcard license row; GetWilcardLicense fills idDeviceType and Assigned from the query
 * and DeviceTypeGuid from a second lookup.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbWildcardLicense
    {
        public int idDeviceType { get; set; }

        public string DeviceTypeGuid { get; set; }

        public DateTime Assigned { get; set; }
    }
}
