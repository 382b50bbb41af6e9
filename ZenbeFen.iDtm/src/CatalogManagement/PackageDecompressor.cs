/*
 * Extracts device packages and UIP packages from zip archives into target folders.
 * DecompressPackage clears the target folder and extracts every file entry except relationship and
 * content-type parts, placing .uip files directly in the target folder. It then writes a hash of
 * the whole package beside the extracted files. DecompressUip extracts the first zip found under
 * the archive's UIP folder, unpacks its contents and deletes that copied inner zip. Both methods
 * send extracted paths through GetPathInsideFolder and create files that grant Everyone full
 * control.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
public static class PackageDecompressor
{

    /// <summary>
    /// The file receives the raw SHA-512 bytes of the package, not text.
    /// </summary>
    private const string PackageCheckSumFileName = "Package.md5";

    /// <summary>
    /// Decompresses a package.
    /// </summary>
    /// <param name="packagePath">The package path.</param>
    /// <param name="deviceTypeFolder">The device type folder.</param>
    /// <param name="error">The error.</param>
    /// <returns></returns>
    public static bool DecompressPackage(string packagePath, string deviceTypeFolder, out string error)
    {
        // Returns false with error set when an entry fails to extract, leaving files already
        // written in place. Failures opening the zip or creating the target folder throw instead
        // of filling error.
        error = null;
        using var zipFile = ZipFile.OpenRead(packagePath);

        var targetDir = new DirectoryInfo(deviceTypeFolder).FullName;

        // remove device folder to ensure that no EDD files of other packages cause errors.
        DirectoryInfo parentDir = Directory.GetParent(targetDir);
        // The old folder is renamed to a Trash sibling and then deleted, and both steps ignore
        // failures. If the move fails, the old folder stays, and CreateNew below fails on any file
        // that already exists there.
        var trashDir = PackagePathUtility.Combine(parentDir.FullName, "Trash");

        if (Directory.Exists(targetDir))
        {
            try
            {
                Directory.Move(targetDir, trashDir);
            }
            catch (Exception)
            {

            }
            try
            {
                if (Directory.Exists(trashDir))
                {
                    Directory.Delete(trashDir, true);
                }
            }
            catch (Exception)
            {

            }

        }


        if (!Directory.Exists(targetDir))
        {
            Directory.CreateDirectory(targetDir);
        }
        foreach (var entry in zipFile.Entries)
        {
            // An empty Name means the full name ends in a separator, i.e. a folder entry.
            if (entry.Name == "")
            {
                continue;
            }

            var entryNameUpper = entry.Name.ToUpper();
            var isDirectory = entry.FullName.EndsWith("/");
            if (isDirectory)
            {
                continue;
            }
            // Relationship parts, which include catalog.xml.rels, and the content-types part are
            // packaging metadata and are not extracted.
            if (entryNameUpper.EndsWith(".rels".ToUpper()))
            {
                continue;
            }
            if (entryNameUpper.EndsWith("catalog.xml.rels".ToUpper()))
            {
                continue;
            }
            if (entryNameUpper.EndsWith("[Content_Types].xml".ToUpper()))
            {
                continue;
            }
            try
            {
                var filePath = PackagePathUtility.Combine(targetDir, entry.FullName);

                //This is for uip-plugin storage
                if (entryNameUpper.EndsWith(".uip".ToUpper()))
                {
                    // A .uip file drops the folder path it had in the archive, e.g. a/b/x.uip
                    // becomes <target>\x.uip.
                    filePath = PackagePathUtility.Combine(targetDir, entry.Name);
                }
                // Resolves . and .. segments and throws if the result leaves the target folder;
                // the catch below turns that into a false result with an error message.
                filePath = GetPathInsideFolder(targetDir, filePath);

                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }
                // Uses CreateNew, so two entries mapping to the same path, such as two .uip files
                // with one name, make the second fail.
                CreateFileWithPermissions(filePath, entry);
            }
            catch (Exception exception)
            {
                error = "Error by decompressing '" + packagePath + "' to '" + deviceTypeFolder + "': " +
                        exception.Message;
                return false;
            }
        }
        // Runs only after every entry extracted. Its own failures are swallowed, so a true result
        // does not guarantee the hash file exists.
        CreateCheckSumFile(packagePath, targetDir);
        return true;
    }


    /// <summary>
    /// Appending a separator before the prefix test keeps a sibling such as C:\Data2 from passing
    /// as inside C:\Data. The comparison ignores case, as Windows paths do.
    /// </summary>
    private static string GetPathInsideFolder(string folder, string path)
    {
        var folderFullPath = Path.GetFullPath(folder);
        if (!folderFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            folderFullPath += Path.DirectorySeparatorChar;
        }
        var fullPath = Path.GetFullPath(path);
        if (!fullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase))
        {
            throw new IOException("Entry path '" + path + "' is outside of folder '" + folder + "'.");
        }
        return fullPath;
    }

    /// <summary>
    /// Hashes the original package file, not the extracted files, and writes the 64 hash bytes.
    /// CreateNew makes this fail when the file is already present, and any failure is ignored.
    /// </summary>
    private static void CreateCheckSumFile(string packagePath, string extractPath)
    {
        try
        {
            byte[] calculatedHash;
            using (HashAlgorithm sha = HashAlgorithm.Create("SHA-512"))
            {
                using (FileStream src = new FileInfo(packagePath).OpenRead())
                {
                    calculatedHash = sha.ComputeHash(src);
                }
            }

            var md5Path = PackagePathUtility.Combine(extractPath, PackageCheckSumFileName);
            CreateFileWithPermissions(md5Path, calculatedHash);
        }
        catch (Exception)
        {
            // ignored;
        }
    }

    private static void CreateFileWithPermissions(string fileName, ZipArchiveEntry zipArchiveEntry)
    {
        var security = new FileSecurity();
        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
        var inputStream = zipArchiveEntry.Open();
        long length = zipArchiveEntry.Length;
        // The value only sets the FileStream buffer size, so it does not limit how many bytes are
        // copied.
        var fileStreamLength = (int)Math.Max(1, length); // "Length cannot be less than zero." error was thrown for 0 Bytes ZipArchiveEntry.Length (ReadOnlyStrings.xml).

        // CreateNew fails if the file exists; the sharing flags let other handles read, write or
        // delete the file while it is open.
        using (var outputStream = new FileStream(fileName, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, fileStreamLength, FileOptions.None, security))
        {
            inputStream.CopyTo(outputStream);
            outputStream.Flush();
        }
    }

    private static void CreateFileWithPermissions(string fileName, byte[] content)
    {
        var security = new FileSecurity();
        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
        // The buffer size must be positive, so an empty array still gets a one-byte buffer.
        int fileStreamLength = Math.Max(1, content.Length);
        using (var outputStream = new FileStream(fileName, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, fileStreamLength, FileOptions.None, security))
        {
            outputStream.Write(content, 0, content.Length);
            outputStream.Flush();
        }
    }



    /// <summary>
    /// Only entries under UIP/ whose names end in ZIP count, with the UIP catalog file excluded.
    /// The first match is copied into uipFolder and its contents unpacked beside it, then the loop
    /// stops, so later inner zips are ignored. The copied zip is deleted only after its archive has
    /// been closed.
    /// </summary>
    public static void DecompressUip(string uipFolder, string uipPackagePath)
    {
        using var zipFile = ZipFile.OpenRead(uipPackagePath);
        var tobeDeleted = new System.Collections.Generic.List<string>();
        foreach (var entry in zipFile.Entries)
        {
            var name = entry.Name;
            var upperEntryName = entry.FullName.ToUpper();
            if (!upperEntryName.StartsWith("UIP/"))
            {
                continue;
            }

            if (upperEntryName == "UIP/UIPCATALOG.XML")
            {
                continue;
            }
            // The upper-cased full name is compared without a dot, so .zip, .ZIP and any other
            // name ending in ZIP match.
            if (!upperEntryName.EndsWith("ZIP"))
            {
                continue;
            }

            if (!Directory.Exists(uipFolder))
            {
                Directory.CreateDirectory(uipFolder);
            }

            // Throws if a file with this name already exists in uipFolder, since ExtractToFile
            // does not overwrite by default.
            entry.ExtractToFile(Path.Combine(uipFolder, name));

            var uipInnerZipFile = PackagePathUtility.Combine(uipFolder, name);
            using (var uipPackageZipFile = ZipFile.OpenRead(uipInnerZipFile))
            {
                foreach (var uipEntry in uipPackageZipFile.Entries)
                {
                    var isDirectory = uipEntry.FullName.EndsWith("/");
                    if (isDirectory)
                    {
                        continue;
                    }
                    var filePath = GetPathInsideFolder(uipFolder, PackagePathUtility.Combine(uipFolder, uipEntry.FullName));
                    var dirName = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(dirName))
                    {
                        // New folders get an Everyone full-control rule that files and subfolders
                        // inherit, but only one level down because of NoPropagateInherit.
                        var uipFolderSecurity = new DirectorySecurity();
                        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        uipFolderSecurity.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                            PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

                        Directory.CreateDirectory(dirName, uipFolderSecurity);
                    }

                    CreateFileWithPermissions(filePath, uipEntry);
                }
            }
            //immediately delete created and extracted zip package in iDTM service plugin folder
            tobeDeleted.Add(uipInnerZipFile);
            // Stops after the first inner zip; deletion is deferred until after the loop.
            break;
        }

        foreach (var fileNameToDelete in tobeDeleted)
        {
            File.Delete(fileNameToDelete);
        }

    }


}
