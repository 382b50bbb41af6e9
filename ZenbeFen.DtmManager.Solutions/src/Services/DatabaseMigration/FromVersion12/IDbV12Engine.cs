/*
 * Declares the reads that a migration from a version 1.2 catalogue needs: one collection per
 * table, plus the licences and the single wildcard licence. The row types come from the
 * FromVersion12 Queries namespace.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12
{
    /// <summary>
    /// Reader for a version 1.2 catalogue; call between OpenConnection and CloseConnection.
    /// </summary>
    internal interface IDbV12Engine : IDbEngine
    {
        ICollection<DbPackage> GetPackages();

        ICollection<DbDeviceType> GetDeviceTypes();

        ICollection<DbUip> GetUips();

        ICollection<DbDocument> GetDocuments();

        ICollection<DbOption> GetOptions();

        DbLicenses GetLicenses();

        DbWildcardLicense GetWilcardLicense();
    }
}
