/*
 * Read side of a version 10 engine: on top of IDbEngine's open and close, it returns device types,
 * packages, UIPs, the license set, the wildcard license and documents.
 */
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10
{
    internal interface IDbV10Engine : IDbEngine
    {
        IEnumerable<DbDeviceType> GetDeviceTypes();

        IEnumerable<DbPackage> GetPackages();

        IEnumerable<DbUip> GetUips();

        DbLicenses GetLicenses();

        DbWildcardLicense GetWilcardLicense();

        IEnumerable<DbDocument> GetDocuments();
    }
}
