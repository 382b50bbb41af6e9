/*
 * Maps one package row by column name. It includes versions, GUID and import time, with signature
 * and certificate status typed as enums from the transfer objects namespace.
 */
using System;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries //NOSONAR
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class DbPackage
    {
        public int idPackage { get; set; }

        public int idPackageType { get; set; }

        public string PackageFileName { get; set; }

        public string FdiTechVersion { get; set; }

        public string PackageGuid { get; set; }

        public string PackageVersion { get; set; }

        public int PackageMajorVersion { get; set; }

        public DateTime Imported { get; set; }

        public SignatureStatus SignatureStatus { get; set; }

        public CertificateStatus CertificateStatus { get; set; }
    }
}
