/*
 * Joins path fragments after normalizing separators, and creates folders and files whose access
 * rules give the world SID full control. Combine turns forward slashes into backslashes and drops
 * one leading separator before calling Path.Combine. The params overload folds the extra fragments
 * through the same rules from left to right.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Helper class for pathnames
    /// </summary>
    public sealed class PackagePathUtility 
    {
        /// <summary>
        /// Concatenates two paths. The path2 is first adjusted.
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2)
        {
            // A null or empty base is returned unchanged, and a null or empty second part is
            // returned instead of path1, so Combine(@"C:\Cat", "") yields "".
            if (string.IsNullOrEmpty(path1))
            {
                return path1;
            }
            if (string.IsNullOrEmpty(path2))
            {
                return path2;
            }
            path2 = path2.Replace("/", "\\");
            var pathSeparator = path2.Substring(0, 1);
            if (pathSeparator == "\\")
            {
                // Path.Combine returns path2 alone when it is rooted; stripping the separator
                // makes Combine(@"C:\Cat", "/edd/a.txt") give C:\Cat\edd\a.txt.
                path2 = path2.Substring(1, path2.Length - 1);
            }
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// Extension to create a combined path from the path fragments.
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="paths"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2, params string[] paths)
        {
            var path = Combine(path1, path2);
            // Combine(a, b, c, d) evaluates as Combine(Combine(Combine(a, b), c), d).
            return paths.Aggregate(path, Combine);
        }

        /// <summary>
        /// Creates a folder with permissions.
        /// </summary>
        /// <param name="path"></param>
        public static void CreateFolderWithSecurity(string path)
        {
            if (!Directory.Exists(path))
            {
                var directorySecurity = new DirectorySecurity();
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Inherit flags pass the rule to child files and folders, and NoPropagateInherit
                // stops it at direct children.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                Directory.CreateDirectory(path, directorySecurity);
            }
        }

        static FileSecurity GetFileSecurity()
        {
            FileSecurity fileSecurity = new FileSecurity();
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.FullControl, AccessControlType.Allow));
            return fileSecurity;
        }

        /// <summary>
        /// CreateNew makes an existing path throw, and length is used as the buffer size, so it
        /// must be positive.
        /// </summary>
        public static FileStream CreateFileStream(string path, int length)
        {
            return new FileStream(path, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, length, FileOptions.None, GetFileSecurity());
        }
    }
}
