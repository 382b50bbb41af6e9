/*
 * Holds one stored UIP row as a plain property bag. It covers the UIP's identity and version, its
 * runtime and CPU architecture, the assembly that implements it, and the package it belongs to.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers;
using ZenbeFen.FdiDtm.Common;
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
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
        /// Nullable, so a row may carry no restriction timestamp, and code reading it has to handle
        /// that empty case.
        /// </summary>
        public DateTime? Restricted { get; set; }
        public string RuntimeName { get; set; }
        public string Information { get; set; }
        public string AssemblyName { get; set; }
        public string AssemblyPublicKeyToken { get; set; }
        public string AssemblyVersion { get; set; }
        public string AssemblyMajorVersion { get; set; }
        public string AssemblyFilePath { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
    }
}
