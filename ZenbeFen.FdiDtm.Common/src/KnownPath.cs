using System;
using System.IO;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Holds path tokens known to the whole DTM technology
    /// </summary>
    public static class KnownPath
    {
        public const string DtmDataFolderName = "iDTM-Products";
        public const string DtmCoreFolderName = "Core";
        public const string DtmCatalogFolderName = "Catalog";
        public const string UipRepositoryFolderName = "UIPs";
        public const string PackageInstancesFolderName = "Instances";
        public const string DtmIconFileName = "Dtm.ico";

        /// <summary>
        /// Combined with the platform separator, giving 'FDT\DTMs' on Windows.
        /// </summary>
        public static readonly string FdtDtmsFoldersPairName = Path.Combine("FDT", "DTMs");

        /// <summary>
        ///     Part of the path to the DTM data below the known
        ///     <see cref="Environment.SpecialFolder.CommonApplicationData" />.
        /// </summary>
        public static readonly string DtmDataPathCommonPart =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DtmDataFolderName);

        /// <summary>
        ///     Part of the path to the DTM root below the known
        ///     <see cref="Environment.SpecialFolder.CommonProgramFilesX86" />.
        /// </summary>
        public static readonly string DtmRootPathCommonPart =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86),
                FdtDtmsFoldersPairName);
    }
}
