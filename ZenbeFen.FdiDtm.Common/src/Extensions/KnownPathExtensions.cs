using System;
using System.IO;

namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="String"/>.
    /// </summary>
    public static class KnownPathExtensions
    {
        /// <summary>
        /// Converts the stored DTM root path to the path of the (installed) root directory.
        /// </summary>
        /// <param name="dtmRootPath">The DTM root path (as stored in the package export).</param>
        /// <returns>The corresponding (installed) path.</returns>
        public static string ToDtmDataPath(this string dtmRootPath)
        {
            // The folder pair must appear after the first character; an index of zero also throws,
            // as does not finding it.
            int startSegmentIndex = dtmRootPath.IndexOf(KnownPath.FdtDtmsFoldersPairName, StringComparison.OrdinalIgnoreCase);
            if (startSegmentIndex <= 0)
            {
                throw new ArgumentException($"Expected folder pair '{KnownPath.FdtDtmsFoldersPairName}' not found in 'DtmRootPath' ({dtmRootPath})");
            }

            // Skips the pair plus one separator, so "X\Pair\A\B" keeps "A\B" under the common data
            // path; a path ending at the pair returns null.
            int startIndex = startSegmentIndex + KnownPath.FdtDtmsFoldersPairName.Length + 1;
            if (startIndex < dtmRootPath.Length)
            {
                var trimmedPath = dtmRootPath.Substring(startIndex, dtmRootPath.Length - startIndex);
                return Path.Combine(
                    KnownPath.DtmDataPathCommonPart,
                    trimmedPath);
            }

            return null;
        }
    }
}
