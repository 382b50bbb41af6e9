/*
 * One license row as read by GetLicenses: its integer version plus the published and imported
 * timestamps.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbLicense
    {
        public int Version { get; set; }
        public DateTime Published { get; set; }
        public DateTime Imported { get; set; }
    }
}
