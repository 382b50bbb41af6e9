/*
 * Holds one device classification row, its long id and name, in settable properties matched to
 * columns by name.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbDeviceClassification
    {
        public long idDeviceClassification { get; set; }

        public string DeviceClassificationName { get; set; }
    }
}
