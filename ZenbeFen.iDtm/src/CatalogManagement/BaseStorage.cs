/*
 * Base for storages that keep each deployment in its own named subfolder of a root folder passed
 * to the constructor. Removal deletes such a subfolder recursively, and the lock check reports
 * whether any file below it cannot be opened.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
internal abstract class BaseStorage
{
    protected string Location { get; }

    protected BaseStorage(string location)
    {
        Location = location;
    }
    /// <summary>
    /// A missing folder is not an error: DeleteDirectory returns early when it does not exist, and
    /// a folder vanishing during the walk is swallowed here.
    /// </summary>
    public void RemoveLocation(string locationName)
    {
        var catalogLocation = Location;
        var locationPath = Path.Combine(catalogLocation, locationName);

        try
        {
            DeleteDirectory(locationPath);
        }
        catch (DirectoryNotFoundException)
        {
            // directory is already removed
        }
    }

    private static void DeleteDirectory(string targetDir)
    {
        var directoryInfo = new DirectoryInfo(targetDir);
        if (!directoryInfo.Exists)
        {
            return;
        }
        var files = Directory.GetDirectories(targetDir);
        foreach (var t in files)
        {
            DeleteDirectory(t);
        }
        var files2 = Directory.GetFiles(targetDir);
        foreach (var t in files2)
        {
            // Attributes are reset to Normal first because File.Delete fails on read-only files.
            File.SetAttributes(t, FileAttributes.Normal);
            File.Delete(t);
        }
        Directory.Delete(targetDir, false);
    }

    public bool IsLocationLocked(string locationName)
    {
        var catalogLocation = Location;
        var locationPath = Path.Combine(catalogLocation, locationName);

        if (!Directory.Exists(locationPath))
        {
            return false;
        }

        var directory = new DirectoryInfo(locationPath);
        // Subfolders are passed as full paths; Path.Combine returns a rooted second argument
        // unchanged, so the recursive call checks the subfolder itself.
        return directory.GetFiles().Any(IsFileLocked)
               || directory.GetDirectories().Any(subDirectory => IsLocationLocked(subDirectory.FullName));
    }

    private bool IsFileLocked(FileInfo fileInfo)
    {
        try
        {
            // FileMode.Open with the default read-write access and read-only sharing fails while
            // another handle blocks it. Any exception, including a permission error, is reported
            // as locked.
            using var _ = new FileStream(fileInfo.FullName, FileMode.Open);
            return false;
        }
        catch
        {
            return true;
        }
    }
}
