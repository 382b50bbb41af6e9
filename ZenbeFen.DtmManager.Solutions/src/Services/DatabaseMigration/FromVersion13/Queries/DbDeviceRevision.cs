/*
 * Revision row from GetDeviceTypes: the DeviceRevision alias fills the code, and DeviceTypeGuid is
 * copied from the parent device type afterwards.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }

        public string DeviceRevision { get; set; }

        public string DeviceTypeGuid { get; set; }
    }
}
