/*
 * Holds one stored package row as a plain property bag. PackageMapper reads the GUID, file name,
 * FDI technology version, package version, and the signature and certificate status from it.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]

    internal sealed class DbPackage
    {
        public int idPackage { get; set; }
        public int idPackageType { get; set; }
        public string PackageFileName { get; set; }
        public string FdiTechVersion { get; set; }
        public string PackageGuid { get; set; }
        public string PackageVersion { get; set; }
        public int PackageMajorVersion { get; set; }
        /// <summary>
        /// Imported is a non-nullable DateTime, so every row carries a timestamp value.
        /// </summary>
        public DateTime Imported { get; set; }
        public SignatureStatus SignatureStatus { get; set; }
        public CertificateStatus CertificateStatus { get; set; }
    }
}
