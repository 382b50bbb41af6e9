/*
 * Holds a base folder for storage subclasses and deletes named subfolders beneath it.
 * RemoveLocation joins the name to that folder and removes the tree bottom-up, clearing file
 * attributes first.
 */
using System.IO;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Provides a base class for catalog and UIP storage.
    /// </summary>
    abstract class BaseStorage
    {
        /// <summary>
        /// Base location for all operations.
        /// </summary>
        protected string Location { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="location"></param>
        protected BaseStorage(string location)
        {
            Location = location;
        }

        /// <summary>
        /// Removes a specific location.
        /// </summary>
        /// <param name="locationName"></param>
        public void RemoveLocation(string locationName)
        {
            string catalogFolder = Path.Combine(Location, locationName);
            try
            {
                // A DirectoryNotFoundException, such as one from a folder vanishing during the
                // walk, counts as nothing left to delete; other I/O errors reach the caller.
                DeleteDirectory(catalogFolder);
            }
            catch (DirectoryNotFoundException)
            {
                //not found, nothing to delete
            }
        }

        private static void DeleteDirectory(string targetDir)
        {
            DirectoryInfo info = new DirectoryInfo(targetDir);
            if (info.Exists == false)
            {
                return;
            }
            // Subfolders are emptied and removed first, so the final non-recursive
            // Directory.Delete finds an empty folder.
            string[] files = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                DeleteDirectory(file);
            }

            files = Directory.GetFiles(targetDir);
            foreach (string file in files)
            {
                // Resetting attributes lets File.Delete remove read-only files, which it would
                // otherwise refuse.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            Directory.Delete(targetDir, false);
        }

        private bool IsFileLocked(FileInfo fileInfo)
        {
            try
            {
                using (FileStream stream = new FileStream(fileInfo.FullName, FileMode.Open))
                {
                    return false;
                }
            }
            catch
            {
                return true;
            }
        }
    }
}
