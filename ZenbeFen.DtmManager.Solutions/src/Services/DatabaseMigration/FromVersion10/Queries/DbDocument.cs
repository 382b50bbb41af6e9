/*
 * One row from GetDocuments: document GUID, file path, type name, and the GUID and version of the
 * joined package.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries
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
