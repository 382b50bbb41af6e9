/*
 * Holds one license table row, its version number with publish and import times, as GetLicenses
 * reads it.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicense
    {
        public int Version { get; set; }

        public DateTime Published { get; set; }

        public DateTime Imported { get; set; }
    }
}
