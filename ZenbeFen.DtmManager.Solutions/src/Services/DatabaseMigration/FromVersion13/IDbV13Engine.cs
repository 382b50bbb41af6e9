/*
 * Declares the reads that a migration from a version 1.3 catalogue needs: one collection per
 * table, plus the licences and the single wildcard licence. The row types come from the
 * FromVersion13 Queries namespace.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13
{
    /// <summary>
    /// Reader for a version 1.3 catalogue; call between OpenConnection and CloseConnection.
    /// </summary>
    internal interface IDbV13Engine : IDbEngine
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
