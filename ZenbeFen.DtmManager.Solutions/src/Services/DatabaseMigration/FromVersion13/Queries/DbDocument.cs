using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    /// <summary>
    /// A document row joined with its type and package. Values from the LEFT JOINs can be null.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal sealed class DbDocument
    {
        /// <summary>
        /// Document GUID (FK, Source: Document)
        /// </summary>
        public string DocumentGuid { get; set; }

        public string DocumentFilePath { get; set; }

        /// <summary>
        /// Document type name
        /// </summary>
        public string DocumentTypeName { get; set; }

        /// <summary>
        /// Package GUID (Source: Package)
        /// </summary>
        public string PackageGuid { get; set; }

        /// <summary>
        /// Package or Technology Provider version of the FDI technology file (Source: Package)
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// Not selected by GetDocuments, so it stays 0.
        /// </summary>
        public int DocumentSource { get; set; }
    }
}
