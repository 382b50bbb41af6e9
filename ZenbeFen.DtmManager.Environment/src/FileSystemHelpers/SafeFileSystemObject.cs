/*
 * Deletes a group of files and folders all-or-nothing, in two passes. DeleteGroup first asks each
 * item to rename itself out of the way and stops at the first failure. If every rename succeeded,
 * it then deletes each backup; otherwise it moves each renamed item back. Subclasses report
 * failures by setting Error, which only this base class can read.
 */
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenbeFen.DtmManager.Environment.FileSystemHelpers
{
    public abstract class SafeFileSystemObject
    {
        protected readonly String FullPath;
        protected String FullPathBackup = null;
        /// <summary>
        /// The getter is private, so derived classes can only write Error, and DeleteGroup reads
        /// it.
        /// </summary>
        protected String Error { private get; set; }
        protected Boolean Renamed = false;

        protected SafeFileSystemObject(String fullPath)
        {
            FullPath = fullPath;
        }

        /// <summary>
        /// Paths that exist neither as a file nor as a folder are dropped, so the result can be
        /// shorter than the input.
        /// </summary>
        public static List<SafeFileSystemObject> ConvertToFileSystemObjectList(params string[] fileOrFolders)
        {
            List<SafeFileSystemObject> safeFileSystemObjects = new List<SafeFileSystemObject>();

            foreach (string fileOrFolder in fileOrFolders)
            {
                if (Directory.Exists(fileOrFolder) || File.Exists(fileOrFolder))
                {
                    SafeFileSystemObject safeFileSystemObject;
                    if (fileOrFolder.IsDirectory())
                        safeFileSystemObject = new SafeFolder(fileOrFolder);
                    else
                        safeFileSystemObject = new SafeFile(fileOrFolder);

                    safeFileSystemObjects.Add(safeFileSystemObject);
                }
            }

            return safeFileSystemObjects;
        }

        // Returns null if all operations are successful, else the error.
        public static String DeleteGroup(List<SafeFileSystemObject> safeFileSystemObjects)
        {
            Boolean canProceedWithWrite = true;
            String error = null;
            foreach (SafeFileSystemObject safeFileSystemObject in safeFileSystemObjects)
            {
                // Items after the failing one are never renamed, so Renamed stays false and
                // Restore leaves them alone.
                canProceedWithWrite = safeFileSystemObject.CheckIfRenamePossible();
                if (!canProceedWithWrite)
                {
                    error = safeFileSystemObject.Error;
                    break;
                }
            }
            foreach (SafeFileSystemObject safeFileSystemObject in safeFileSystemObjects)
            {
                // Errors from Restore are recorded on the item and added to the returned error.
                // Errors from Delete are recorded on the item only: every item has left its path
                // by then, so null means that every rename succeeded.
                String previousError = safeFileSystemObject.Error;
                if (canProceedWithWrite)
                    safeFileSystemObject.Delete();
                else
                    safeFileSystemObject.Restore();
                // Comparing with the earlier value keeps the failing item's rename error, already
                // held in error, from being added twice. Example: A is renamed, B fails and C is
                // untouched; A is restored and only B's error is returned.
                if (safeFileSystemObject.Error != null && safeFileSystemObject.Error != previousError)
                    error = error == null ? safeFileSystemObject.Error : error + "; " + safeFileSystemObject.Error;
            }

            if (canProceedWithWrite)
                return null;

            return error;
        }

        protected abstract void Restore();
        protected abstract bool CheckIfRenamePossible();
        protected abstract void Delete();
    }
}
