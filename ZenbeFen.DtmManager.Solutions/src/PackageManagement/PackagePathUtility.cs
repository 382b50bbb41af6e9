/*
 * Joins paths found inside packages onto local folders, and creates folders and files whose access
 * rules grant full control to the Everyone group. Combine turns forward slashes into backslashes
 * before delegating to Path.Combine, and the params overload runs every extra part through that
 * same two-part logic.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// Utility class for manipulating FdiPackage.
    /// </summary>
    public sealed class PackagePathUtility
    {
        public static string Combine(string path1, string path2)
        {
            // When either part is null or empty, that part itself is returned rather than the
            // other one.
            if (string.IsNullOrEmpty(path1))
            {
                return path1;
            }

            if (string.IsNullOrEmpty(path2))
            {
                return path2;
            }

            //Sometimes in the package there are forward slashes instead of backslashes
            path2 = path2.Replace("/", @"\");
            // One leading backslash is removed so that Path.Combine treats the part as relative:
            // "/content/a.dll" becomes "content\a.dll", which joined with "C:\pkg" gives
            // "C:\pkg\content\a.dll".
            if (path2.Substring(0, 1) == @"\")
            {
                path2 = path2.Substring(1, path2.Length - 1);
            }
            return Path.Combine(path1, path2);
        }

        public static string Combine(string path1, string path2, params string[] paths)
        {
            var combinedPaths = Combine(path1, path2);

            // Each extra part is joined in order to the running result, so Combine("a", "b", "c")
            // equals Combine(Combine("a", "b"), "c").
            return paths.Aggregate(combinedPaths, Combine);
        }

        public static void CreateFolderWithSecurity(string path)
        {
            // An existing folder is left as it is, keeping its current access rules.
            if (Directory.Exists(path))
            {
                return;
            }

            var security = new DirectorySecurity();
            var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // The rule is inherited by files and subfolders, while NoPropagateInherit limits that
            // inheritance to the folder's direct children.
            var fileSystemAccessRule = new FileSystemAccessRule(
                identity,
                FileSystemRights.FullControl,
                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow);
            security.AddAccessRule(fileSystemAccessRule);

            Directory.CreateDirectory(path, security);
        }

        private static FileSecurity GetFileSecurity()
        {
            var security = new FileSecurity();
            var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var fileSystemAccessRule = new FileSystemAccessRule(identity, FileSystemRights.FullControl, AccessControlType.Allow);
            security.AddAccessRule(fileSystemAccessRule);

            return security;
        }

        public static FileStream CreateFileStream(string path, int length)
        {
            // CreateNew throws an IOException when the file already exists, and length is passed
            // as the buffer size.
            return new FileStream(
                path,
                FileMode.CreateNew,
                FileSystemRights.FullControl,
                FileShare.Read | FileShare.Write | FileShare.Delete,
                length,
                FileOptions.None,
                GetFileSecurity());
        }
    }
}
