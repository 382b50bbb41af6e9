using System.IO;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// Base of the catalog and UIP storages: named folders below the location the locator gives.
    /// </summary>
    internal abstract class BaseStorage
    {
        protected ILocator Locator { get; }

        protected BaseStorage(ILocator locator)
        {
            Locator = locator;
        }

        /// <summary>
        /// Removes a folder with its content; a missing folder is not an error.
        /// </summary>
        public void RemoveLocation(string locationName)
        {
            string folder = Path.Combine(Locator.GetLocation(), locationName);
            try
            {
                DeleteDirectory(folder);
            }
            catch (DirectoryNotFoundException)
            {
                //not found, nothing to delete
            }
        }

        /// <summary>
        /// True when a file in the folder cannot be opened (another program holds it).
        /// </summary>
        public bool IsLocationLocked(string locationName)
        {
            var folder = new DirectoryInfo(Path.Combine(Locator.GetLocation(), locationName));
            if (!folder.Exists)
                return false;
            foreach (var file in folder.GetFiles("*", SearchOption.AllDirectories))
            {
                if (IsFileLocked(file))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes depth first: subfolders, then files (read-only reset), then the empty folder.
        /// </summary>
        private static void DeleteDirectory(string targetDir)
        {
            if (!Directory.Exists(targetDir))
                return;
            foreach (string directory in Directory.GetDirectories(targetDir))
                DeleteDirectory(directory);
            foreach (string file in Directory.GetFiles(targetDir))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            Directory.Delete(targetDir, false);
        }

        private static bool IsFileLocked(FileInfo fileInfo)
        {
            try
            {
                using (new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return false;
            }
            catch
            {
                return true;
            }
        }
    }
}
