/*
 * One document row from GetDocuments: its GUID and file path, its type name, and the GUID and
 * version of the package that holds it.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbDocument
    {
        public string DocumentGuid { get; set; }
        public string DocumentFilePath { get; set; }
        public string DocumentTypeName { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
    }
}
