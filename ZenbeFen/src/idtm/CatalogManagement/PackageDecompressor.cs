/*
 * Unpacks zipped device packages and UIP packages into folders on disk, writing files with an
 * access rule that gives the world SID full control. DecompressPackage first clears out any
 * earlier copy of the target folder. It then checks each entry path with EnsureWithinFolder,
 * writes the entry through CreateFileWithPermissions, and ends by storing a SHA-512 checksum of
 * the source package. DecompressUip extracts the first nested zip in the outer archive's UIP
 * folder, expands its entries under the destination and deletes the folder that held it.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Provides methodes to extract DTM packages.
    /// </summary>
    public static class PackageDecompressor
    {
        /// <summary>
        /// The filename of the checksum file (only used in this class).
        /// </summary>
        public const string PackageCheckSumFileName = "Package.md5";

        /// <summary>
        /// Decompresses a package into a specific folder.
        /// </summary>
        /// <param name="packagePath">The path of the package (DTM or UIP).</param>
        /// <param name="deviceTypeFolder">The deviceTypeFolder where the package gets decompressed into.</param>
        /// <returns>True when the package was successfully decompressed into the deviceTypeFolder, otherwise false.</returns>
        public static bool DecompressPackage(string packagePath, string deviceTypeFolder)
        {
            // ZipFile.Read is outside the per-entry try, so a missing or unreadable package throws
            // to the caller instead of returning false; the archive is disposed only after the
            // checksum step.
            using (var zipFile = ZipFile.Read(packagePath))
            {
                string extractPath = new DirectoryInfo(deviceTypeFolder).FullName;
                DirectoryInfo catalogPath = Directory.GetParent(extractPath);

                var tempPath = PackagePathUtility.Combine(catalogPath.FullName, "Trash");
                if (Directory.Exists(extractPath))
                {
                    //device type has already been extracted
                    //move to Trash
                    try
                    {
                        // Moving the old copy to the sibling Trash folder clears extractPath, so
                        // new files do not mix with old ones; for example C:\Catalog\ABC becomes
                        // C:\Catalog\Trash. If a Trash folder already exists the move throws, the
                        // error is ignored and the old folder stays, so an entry whose file
                        // already exists later makes CreateNew throw and the method returns false.
                        Directory.Move(extractPath, tempPath);
                    }
                    catch (Exception)
                    {

                    }

                    //and delete
                    try
                    {
                        // This runs even when the move failed, so a Trash folder left from earlier
                        // is removed too; errors here do not stop extraction.
                        if (Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }

                // Entries are written in archive order. The first entry that fails ends the
                // method, leaving already written files in place and no checksum file.
                foreach (ZipEntry zipEntry in zipFile)
                {
                    // The upper-cased name serves the case-insensitive suffix tests and also
                    // builds the target path of .uip entries, so those files get upper-case names.
                    string fileName = zipEntry.FileName.ToUpper();

                    //skip directories
                    if (zipEntry.IsDirectory)
                        continue;

                    // exclude rels and content types files
                    // ECF files point to these files, but local EDD folder doesn't need to have them.
                    if (fileName.EndsWith(".rels".ToUpper()))
                        continue;
                    if (fileName.EndsWith("catalog.xml.rels".ToUpper()))
                        continue;
                    if (fileName.EndsWith("[Content_Types].xml".ToUpper()))
                        continue;

                    // Any exception in this block, including the InvalidDataException from
                    // EnsureWithinFolder or a CreateNew clash with an existing file, becomes a
                    // false result.
                    try
                    {
                        var localFilePath = PackagePathUtility.Combine(extractPath, zipEntry.FileName);
                        // don't include folder path within extract path (to keep same structure as installed Factory Catalog)
                        if (fileName.EndsWith(".uip".ToUpper()))
                        {
                            // Removes each "UIP/" segment, so uip/Main.uip is written as
                            // extractPath\MAIN.UIP; other entries keep their folder structure.
                            localFilePath = PackagePathUtility.Combine(extractPath, fileName.Replace("UIP/", ""));
                        }                        

                        EnsureWithinFolder(extractPath, localFilePath);

                        if (!Directory.Exists(Path.GetDirectoryName(localFilePath)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));
                        }

                        using (var extractFileStream = new MemoryStream())
                        {
                            // Decompressing into memory first gives the full length for the buffer
                            // size and the single write in CreateFileWithPermissions.
                            zipEntry.Extract(extractFileStream);

                            //set permissions and write to file
                            CreateFileWithPermissions(localFilePath, extractFileStream);
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // Reached only when every entry succeeded; the checksum step swallows its own
                // errors, so true can come back without the checksum file.
                CreateCheckSumFile(packagePath, extractPath);

                return true;
            }
        }

        private static void EnsureWithinFolder(string folder, string path)
        {
            // Trimming and then appending exactly one separator keeps siblings out: with folder
            // C:\Cat\A the prefix is C:\Cat\A\, so C:\Cat\AB\x.txt fails while C:\Cat\A\x.txt
            // passes, and folder itself fails too.
            string folderPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("The package entry '" + path + "' lies outside of the extraction folder.");
            }
        }

        /// <summary>
        /// The package file is hashed with SHA-512 despite the .md5 name, and the raw 64-byte
        /// digest, not hex text, is stored in extractPath.
        /// </summary>
        private static void CreateCheckSumFile(string packagePath, string extractPath)
        {
            // Every error is swallowed, including CreateNew throwing because the package itself
            // held a Package.md5 entry.
            try
            {
                byte[] checkSum;
                using (var hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create("SHA-512"))
                {
                    using (var packageStream = new FileInfo(packagePath).OpenRead())
                    {
                        checkSum = hashAlgorithm.ComputeHash(packageStream);
                    }
                }

                string fileName = PackagePathUtility.Combine(extractPath, PackageCheckSumFileName);
                CreateFileWithPermissions(fileName, checkSum);
            }
            catch (Exception)
            {

            }
        }        

        /// <summary>
        /// Writes the whole stream into a new file whose ACL grants the world SID full control;
        /// CreateNew throws IOException rather than overwrite an existing file.
        /// </summary>
        private static void CreateFileWithPermissions(string fileName, Stream stream)
        {
            System.Security.AccessControl.FileSecurity fileSecurity = new System.Security.AccessControl.FileSecurity();
            System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

            // FileStream rejects a buffer size below 1, so an empty entry still gets a 1-byte
            // buffer.
            int bufferSize = Math.Max(1, (int)stream.Length);
            using (FileStream fileStream = new FileStream(fileName, FileMode.CreateNew, System.Security.AccessControl.FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, FileOptions.None, fileSecurity))
            {
                // Rewinds because extraction leaves the memory stream at its end; without this
                // Read would copy no bytes.
                stream.Seek(0, SeekOrigin.Begin);
                // The only caller passes a MemoryStream, where one Read of the full length returns
                // every byte.
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                fileStream.Write(buffer, 0, (int)stream.Length);
                fileStream.Flush();
            }
        }

        private static void CreateFileWithPermissions(string fileName, byte[] content)
        {
            System.Security.AccessControl.FileSecurity fileSecurity = new System.Security.AccessControl.FileSecurity();
            System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

            int bufferSize = Math.Max(1, content.Length);
            using (FileStream fileStream = new FileStream(fileName, FileMode.CreateNew, System.Security.AccessControl.FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, FileOptions.None, fileSecurity))
            {
                fileStream.Write(content, 0, content.Length);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// Decompresses a UIP package.
        /// </summary>
        /// <param name="uipFolder">Destination where to extract the uip file.</param>
        /// <param name="uipPackagePath">Path of the DTM uip package.</param>
        public static void DecompressUip(string uipFolder, string uipPackagePath)
        {
            // Only the outer archive's UIP folder is searched for a nested zip; the nested
            // archive's entries are what end up in uipFolder.
            using (var zipFile = ZipFile.Read(uipPackagePath))
            {
                var emptyUip = new System.Collections.Generic.List<string>();

                foreach (ZipEntry zipEntry in zipFile)
                {
                    string fileNameUpper = zipEntry.FileName.ToUpper();
                    // The tests run on the upper-cased name, so UIP/, uip/ and Uip/ all match;
                    // entries outside that folder are ignored.
                    if (fileNameUpper.StartsWith("UIP/") == false)
                    {
                        continue;
                    }

                    if (fileNameUpper == "UIP/UIPCATALOG.XML")
                    {
                        continue;
                    }

                    if (fileNameUpper.EndsWith("ZIP") == false)
                    {
                        continue;
                    }

                    // ZipEntry.Extract(uipFolder) writes the archive to uipFolder plus its entry
                    // path, for example uipFolder\UIP\Main.zip, the same path checked here.
                    var nestedUip = PackagePathUtility.Combine(uipFolder, zipEntry.FileName);
                    EnsureWithinFolder(uipFolder, nestedUip);

                    zipEntry.Extract(uipFolder);
                    // The nested archive is read back from disk, and this block closes it before
                    // the cleanup loop deletes its folder.
                    using (var nestedZip = ZipFile.Read(nestedUip))
                    {
                        foreach (ZipEntry nestedEntry in nestedZip)
                        {
                            if (nestedEntry.IsDirectory)
                                continue;

                            string nestedEntryPath = PackagePathUtility.Combine(uipFolder, nestedEntry.FileName);
                            EnsureWithinFolder(uipFolder, nestedEntryPath);

                            // Parent folders get a world-SID full-control rule that their files
                            // and direct subfolders inherit; existing folders are left as they
                            // are.
                            var directorySecurity = new System.Security.AccessControl.DirectorySecurity();
                            System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                            directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.NoPropagateInherit, System.Security.AccessControl.AccessControlType.Allow));
                            Directory.CreateDirectory(Path.GetDirectoryName(nestedEntryPath), directorySecurity);

                            using (var extractFileStream = new MemoryStream())
                            {

                                nestedEntry.Extract(extractFileStream);

                                var fileSecurity = new System.Security.AccessControl.FileSecurity();
                                fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                                // A file from an earlier extraction is deleted first because the
                                // CreateNew below throws for an existing file.
                                if (File.Exists(nestedEntryPath))
                                {
                                    File.Delete(nestedEntryPath);
                                }

                                // Handle 0-length entries, FileStream does not allow creation of zero length
                                // stream and the below logic will not be executed
                                if (extractFileStream.Length == 0)
                                {
                                    // File.Create sets no explicit rule, so an empty file gets
                                    // only the access rules inherited from its folder.
                                    File.Create(nestedEntryPath).Dispose(); // Create empty file and close
                                }
                                else
                                {
                                    using (System.IO.FileStream fs = new FileStream(nestedEntryPath, FileMode.CreateNew, System.Security.AccessControl.FileSystemRights.FullControl, FileShare.Read | FileShare.Write | FileShare.Delete, (int)extractFileStream.Length, FileOptions.None, fileSecurity))
                                    {
                                        extractFileStream.Seek(0, SeekOrigin.Begin);
                                        byte[] b = new byte[extractFileStream.Length];
                                        extractFileStream.Read(b, 0, (int)extractFileStream.Length);
                                        fs.Write(b, 0, (int)extractFileStream.Length);
                                        fs.Flush();
                                    }
                                }
                            }
                        }
                    }

                    emptyUip.Add(nestedUip);
                    // Leaves the outer loop after the first nested archive, so any further zip
                    // entries under UIP/ are not extracted.
                    break;
                }

                foreach (string uip in emptyUip)
                {
                    // For UIP/Main.zip this is uipFolder\UIP, so the folder holding the nested
                    // archive is deleted with everything under it.
                    string uipDir = Path.GetDirectoryName(uip);
                    if (Directory.Exists(uipDir))
                    {
                        Directory.Delete(uipDir, true);
                    }
                }
            }
        }
    }
}
