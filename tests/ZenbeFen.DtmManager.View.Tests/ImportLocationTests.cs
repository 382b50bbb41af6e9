/*
 * Builds a throwaway directory tree with matching and non-matching files, adds one folder source
 * and one file source to an ImportSourceCollection filtered by *.fdix, scans, and checks the
 * scanned file names. The tree is deleted in the finally block, so a failed assertion leaves
 * nothing behind.
 */
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.View.ViewModels.Import;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The location step of the package import: chosen files are taken as they are, chosen folders are searched
    /// with their subfolders for packages.
    /// </summary>
    public class ImportLocationTests
    {
        [Fact]
        public void FoldersAreSearchedForPackagesAndFilesTakenAsTheyAre()
        {
            // A GUID-named directory under the temp path keeps repeated or parallel runs from
            // sharing files.
            var root = Path.Combine(Path.GetTempPath(), "dtmmanager-location-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "folder", "sub"));
                File.WriteAllText(Path.Combine(root, "folder", "a.fdix"), "");
                File.WriteAllText(Path.Combine(root, "folder", "sub", "b.fdix"), "");
                // notes.txt does not match *.fdix, so it must be absent from the result even
                // though it sits in a searched subfolder.
                File.WriteAllText(Path.Combine(root, "folder", "sub", "notes.txt"), "");
                // single.bin does not match the pattern either, yet it is expected in the result
                // because it is added as a file source.
                File.WriteAllText(Path.Combine(root, "single.bin"), "");
                var sources = new ImportSourceCollection("*.fdix")
                {
                    new ImportSourceViewModel(Path.Combine(root, "folder"), false),
                    new ImportSourceViewModel(Path.Combine(root, "single.bin"), true),
                };

                sources.ScanFiles();

                // The names are sorted before the comparison, so the order in which the scan
                // yields them does not matter.
                Assert.Equal(new[] { "a.fdix", "b.fdix", "single.bin" }, sources.ScannedFiles.Select(Path.GetFileName).OrderBy(n => n));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
