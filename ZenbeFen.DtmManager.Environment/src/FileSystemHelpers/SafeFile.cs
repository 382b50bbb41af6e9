/*
 * Moves one file aside so that a group deletion can be undone. CheckIfRenamePossible renames the
 * file to a backup name, and the group then calls Delete to remove the backup or Restore to move
 * it back. Both later steps act only after a successful rename.
 */
using System;
using System.IO;

namespace ZenbeFen.DtmManager.Environment.FileSystemHelpers
{              
    sealed class SafeFile : SafeFileSystemObject
    {
        public SafeFile(String fullPath)
            : base(fullPath)
        { }
        
        protected override bool CheckIfRenamePossible()
        {
            // A missing file counts as success with nothing renamed, so it never blocks the group,
            // and Delete and Restore skip it.
            if (!File.Exists(FullPath))
            {
                Renamed = false;
                return true;
            }

            FileInfo fileInfo = new FileInfo(FullPath);
            // The backup gets a lowercase GUID name in the same directory, so the move is a rename
            // in place.
            FullPathBackup = Path.Combine(fileInfo.DirectoryName, Guid.NewGuid().ToString().ToLowerInvariant());

            try
            {
                File.Move(FullPath, FullPathBackup);
                Renamed = true;
            }
            catch (Exception ex)
            {
                Error = "Error deleting file '" + FullPath + "' " + ex.Message;
                Renamed = false;
            }

            return Renamed;
        }

        protected override void Delete()
        {
            try
            {
                if (Renamed)
                    File.Delete(FullPathBackup);
            }
            catch (Exception ex)
            {
                Error = "Error deleting file '" + FullPathBackup + "' " + ex.Message;
            }
        }

        protected override void Restore()
        {
            try
            {
                if (Renamed)
                    File.Move(FullPathBackup, FullPath);
            }
            catch (Exception ex)
            {
                Error = "Error moving '" + FullPathBackup + "' to '" + FullPath + "', " + ex.Message;
            }
        }
    }    
}
