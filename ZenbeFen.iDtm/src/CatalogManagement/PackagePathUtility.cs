/*
 * Joins package paths in Windows form and creates folders and files whose access rules grant
 * Everyone full control.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
public sealed class PackagePathUtility
{
    /// <summary>
    /// Turns forward slashes into backslashes and drops one leading backslash so path2 is combined
    /// as relative, e.g. C:\T and /fdiPackage/x.xml give C:\T\fdiPackage\x.xml. Null or empty input
    /// is returned as is: an empty path1 is returned even when path2 has content.
    /// </summary>
    public static string Combine(string path1, string path2)
    {
        if (string.IsNullOrEmpty(path1))
        {
            return path1;
        }
        if (string.IsNullOrEmpty(path2))
        {
            return path2;
        }
        path2 = path2.Replace("/", "\\");
        var isAbsolutePath = path2.Substring(0, 1);
        if (isAbsolutePath == "\\")
        {
            path2 = path2.Substring(1, path2.Length - 1);
        }

        return Path.Combine(path1, path2);
    }

    /// <summary>
    /// Folds the extra segments left to right through the two-argument Combine, so the slash
    /// handling and empty-input rules apply at each step.
    /// </summary>
    public static string Combine(string path1, string path2, params string[] paths)
    {
        var result = Combine(path1, path2);
        return System.Linq.Enumerable.Aggregate(paths, result, Combine);
    }

    /// <summary>
    /// Does nothing if the folder exists, so an existing folder keeps its access rules; a new
    /// folder gets an Everyone full-control rule its children inherit.
    /// </summary>
    public static void CreateFolderWithSecurity(string path)
    {
        if (!Directory.Exists(path))
        {
            var security = new DirectorySecurity();
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            Directory.CreateDirectory(path, security);
        }
    }

    private static FileSecurity GetFileSecurity()
    {
        var security = new FileSecurity();
        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
        return security;
    }

    /// <summary>
    /// Creates a new file and fails if it exists; length is only the buffer size, and the caller
    /// owns and must dispose the returned stream.
    /// </summary>
    public static FileStream CreateFileStream(string path, int length)
    {
        var result = new FileStream(path, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, length, FileOptions.None,
            GetFileSecurity());
        return result;
    }
}
