/*
 * Folder counterpart of the file helper. It renames a folder to a GUID-named sibling, then deletes
 * that sibling recursively or moves it back. When the rename fails, it searches the folder for a
 * file that cannot be opened and reports that file's path instead of the folder's.
 */
using System;
using System.IO;

namespace ZenbeFen.DtmManager.Environment.FileSystemHelpers
{
    sealed class SafeFolder : SafeFileSystemObject
    {
        public SafeFolder(String fullPath)
            : base(fullPath)
        { }

        protected override bool CheckIfRenamePossible()
        {
            // A missing folder succeeds without a rename, so it neither blocks the group nor gets
            // deleted or restored.
            if (!Directory.Exists(FullPath))
            {
                Renamed = false;
                return true;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(FullPath);
            FullPathBackup = Path.Combine(directoryInfo.Parent.FullName, Guid.NewGuid().ToString().ToLowerInvariant());

            try
            {
                Directory.Move(FullPath, FullPathBackup);
                Renamed = true;
            }
            catch (Exception)
            {
                String fileToBeOpened = null;
                try
                {
                    // Errors from the search itself are swallowed, and the error then falls back
                    // to the folder path.
                    fileToBeOpened = FindFileInUse(new DirectoryInfo(FullPath));
                }
                catch (Exception)
                {
                }

                if (fileToBeOpened == null)
                    Error = "'" + FullPath + "'";
                else
                    Error = "'" + fileToBeOpened + "'";

                Renamed = false;
            }

            return Renamed;
        }

        protected override void Delete()
        {
            try
            {
                if (Renamed)
                    Directory.Delete(FullPathBackup, true);
            }
            catch (Exception)
            {
                Error = "Error deleting folder '" + FullPath + "'";
            }
        }

        protected override void Restore()
        {
            try
            {
                if (Renamed)
                    Directory.Move(FullPathBackup, FullPath);
            }
            catch (Exception)
            {
                Error = "Error restoring folder '" + FullPathBackup + "' to '" + FullPath + "'";
            }
        }

        /// <summary>
        /// Searches depth-first: each subfolder is searched before the files of the current folder.
        /// It returns the first path found, or null.
        /// </summary>
        private static String FindFileInUse(DirectoryInfo directoryInfo)
        {
            String fileToBeOpened = null;

            foreach (DirectoryInfo info in directoryInfo.GetDirectories())
            {
                fileToBeOpened = FindFileInUse(info);
                if (fileToBeOpened != null)
                    return fileToBeOpened;
            }

            foreach (FileInfo info in directoryInfo.GetFiles())
            {
                FileStream stream = null;
                try
                {
                    // Opening for append needs write access, so a file that is locked or not
                    // writable throws and is reported. The stream is closed in finally even when
                    // continue skips ahead.
                    stream = new FileStream(info.FullName, FileMode.Append);
                    continue;
                }
                catch (Exception)
                {
                    fileToBeOpened = info.FullName;
                }
                finally
                {
                    stream?.Dispose();
                }

                if (fileToBeOpened != null)
                    return fileToBeOpened;
            }

            return null;
        }
    }
}
