/*
 * Maps a Package row to a PackageObject. The two version columns are parsed from text, and the
 * stored numbers are cast to the SignatureStatus and CertificateStatus enums without range checks.
 */
using System;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class PackageMapper
    {
        public static PackageObject MapToDto(this Package.Columns entity)
        {
            return new PackageObject
            {
                Id = entity.idPackage,
                Imported = entity.Imported,
                Version = Version.Parse(entity.PackageVersion),
                PackageGuid = entity.PackageGuid,
                FdiTechVersion = Version.Parse(entity.FdiTechVersion),
                SignatureStatus = (SignatureStatus)entity.SignatureStatus,
                CertificateStatus = (CertificateStatus)entity.CertificateStatus
            };
        }
    }
}
