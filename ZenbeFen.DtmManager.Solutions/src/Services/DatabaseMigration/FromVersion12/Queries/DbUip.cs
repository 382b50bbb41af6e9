/*
 * Flattened UIP row from GetUips. It holds the UIP's own columns plus its runtime name, its
 * assembly details, and the GUID and version of its owning package. Any of the joined values is
 * null when the LEFT JOIN finds no match.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbUip
    {
        public string UipGuid { get; set; }
        public string UipSystemLabel { get; set; }
        public string UipStyle { get; set; }
        public string UipVersion { get; set; }
        public int UipMajorVersion { get; set; }
        public string FdiTechVersion { get; set; }
        public string CpuArchitecture { get; set; }
        /// <summary>
        /// Null when the column holds no date.
        /// </summary>
        public DateTime? Restricted { get; set; }
        public string RuntimeName { get; set; }
        public string AssemblyName { get; set; }
        public string AssemblyPublicKeyToken { get; set; }
        public string AssemblyVersion { get; set; }
        public string AssemblyMajorVersion { get; set; }
        public string AssemblyFilePath { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
    }
}
