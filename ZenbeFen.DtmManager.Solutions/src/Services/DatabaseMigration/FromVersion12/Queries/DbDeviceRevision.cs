/*
 * Holds one revision code per row, taken from the aliased revision column. GetDeviceTypes fills
 * DeviceTypeGuid afterwards from the parent device type.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }
        public string DeviceRevision { get; set; }
        public string DeviceTypeGuid { get; set; }
    }
}
