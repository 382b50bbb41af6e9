/*
 * Row shape for a device classification: a long key and the name that device types join to.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceClassification
    {
        public long idDeviceClassification { get; set; }
        public string DeviceClassificationName { get; set; }
    }
}
