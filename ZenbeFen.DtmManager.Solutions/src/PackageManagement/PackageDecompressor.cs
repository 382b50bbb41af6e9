/*
 * Unpacks device packages and their nested UIP archives onto disk. Every written file gets an
 * access rule granting full control to the Everyone group. DecompressPackage replaces a
 * device-type folder with the package contents and then records a SHA-512 hash of the package
 * file. DecompressUip extracts each zipped UIP carried under "UIP/" into the UIP folder. Both
 * methods check every target path with IsWithinFolder, so no entry is written outside its base
 * folder.
 */
namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
	using Ionic.Zip;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Security.AccessControl;
	using System.Security.Cryptography;
	using System.Security.Principal;

	public static class PackageDecompressor
	{
		public const string PackageCheckSumFileName = "Package.md5";

		/// <summary>
		/// Returns false when an entry fails to extract or resolves outside the folder, and files
		/// written before that point stay on disk; errors from opening the zip or creating the
		/// folder propagate to the caller.
		/// </summary>
		public static bool DecompressPackage(string packagePath, string deviceTypeFolder)
		{
			using (ZipFile zip = ZipFile.Read(packagePath))
			{
				var fullPath = new DirectoryInfo(deviceTypeFolder).FullName;
				// The old folder is first moved to a "Trash" sibling. If that move fails, the old
				// files stay in place, and CreateNew then fails on any file with the same name, so
				// the method returns false.
				var trashPath = PackagePathUtility.Combine(Directory.GetParent(fullPath).FullName, "Trash");

				if (Directory.Exists(fullPath))
				{
                    // We move the folder to a temp location so that the new package files with the same file name dont conflict with the old files during the extraction
					try { Directory.Move(fullPath, trashPath); } catch (Exception) { /* Do nothing */ }

                    // If the Directory.Move() process was successful delete the moved old package from its temp location.
					try {
						if (Directory.Exists(trashPath))
							Directory.Delete(trashPath, true);
					} catch (Exception) { /* Do nothing */ }

				}

				if (!Directory.Exists(fullPath)) {
					Directory.CreateDirectory(fullPath);
				}

				foreach (ZipEntry e in zip)
				{
					string fileNameCAPS = e.FileName.ToUpper();
					// Directories and package metadata entries, such as names ending in ".rels" or
					// "[Content_Types].xml", are not extracted.
					if (!e.IsDirectory && !fileNameCAPS.EndsWith(".rels".ToUpper()) && !fileNameCAPS.EndsWith("catalog.xml.rels".ToUpper()) && !fileNameCAPS.EndsWith("[Content_Types].xml".ToUpper()))
					{
						try
						{
							string extractFile = PackagePathUtility.Combine(fullPath, e.FileName);
							// A ".uip" entry loses everything up to its last "UIP/". For example,
							// "Content/UIP/x.uip" is written as "x.uip" directly in the
							// device-type folder.
							if (fileNameCAPS.EndsWith(".uip".ToUpper()))
								extractFile = PackagePathUtility.Combine(fullPath, e.FileName.Substring(fileNameCAPS.LastIndexOf("UIP/") + 4));

							// One escaping entry aborts the entire extraction.
							if (!IsWithinFolder(fullPath, extractFile))
								return false;

							if (!Directory.Exists(Path.GetDirectoryName(extractFile)))
							{
								Directory.CreateDirectory(Path.GetDirectoryName(extractFile));
							}

							MemoryStream destination = new MemoryStream();
							e.Extract(destination);
							CreateFileWithPermissions(extractFile, destination);
                        }
						catch (Exception)
						{
							return false;
						}
					}
				}


				CreateCheckSumFile(packagePath, fullPath);
				return true;
			}
		}

		/// <summary>
		/// The checksum file holds the raw SHA-512 bytes of the package file, not text. Any failure
		/// here is ignored, and the extraction still counts as successful.
		/// </summary>
		private static void CreateCheckSumFile(string packagePath, string extractPath)
		{
			try
			{ 
				// Create md5 File
				byte[] checkSum;
				using (HashAlgorithm hashing = HashAlgorithm.Create("SHA-512"))
				{
                    using (FileStream fileStream = new FileInfo(packagePath).OpenRead())
						checkSum = hashing.ComputeHash(fileStream);
				}
				CreateFileWithPermissions(PackagePathUtility.Combine(extractPath, PackageCheckSumFileName), checkSum);
			}
			catch (Exception)
			{
                // Do nothing for the moment. If we could not create the md5 file for the package operation will continue normally.
            }
		}

		/// <summary>
		/// The trailing separator is added so that a folder "C:\Pkg" does not accept
		/// "C:\PkgOther\a.dll". The comparison ignores case.
		/// </summary>
		private static bool IsWithinFolder(string folder, string path)
		{
			var basePath = Path.GetFullPath(folder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// CreateNew makes this throw if the file already exists, and callers rely on that failure
		/// to surface as an error.
		/// </summary>
		private static void CreateFileWithPermissions(string fileName, Stream stream) {
			FileSecurity fileSecurity = new FileSecurity();
			// Everyone full controll
			var identity = new SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

			// The buffer size is clamped to at least 1 because FileStream rejects a buffer size of
			// zero, which an empty entry would otherwise produce.
			var fileContentSize = (int)Math.Max(1, stream.Length);
			using (FileStream output = new FileStream(fileName, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Write | FileShare.Read | FileShare.Delete, fileContentSize, FileOptions.None, fileSecurity))
			{
				stream.Seek(0, SeekOrigin.Begin);
				var streamContent = new byte[stream.Length];
				stream.Read(streamContent, 0, (int)stream.Length);
				output.Write(streamContent, 0, (int)stream.Length);
				output.Flush();
			}
		}

		private static void CreateFileWithPermissions(string fileName, byte[] content)
		{
			FileSecurity fileSecurity = new FileSecurity();
			// Everyone full controll
			var identity = new SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
			fileSecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

			var fileContentSize = Math.Max(1, content.Length);
			using (FileStream output = new FileStream(fileName, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Write | FileShare.Read | FileShare.Delete, fileContentSize, FileOptions.None, fileSecurity))
			{
				output.Write(content, 0, content.Length);
				output.Flush();
			}
		}

		/// <summary>
		/// Only the first "UIP/...ZIP" entry that passes the path check is processed, because the
		/// loop breaks after it.
		/// </summary>
		public static void DecompressUip(string uipFolder, string uipPackagePath)
		{
			using (ZipFile zip = ZipFile.Read(uipPackagePath))
			{
				var extractPathList = new List<string>();
				foreach (ZipEntry e in zip)
				{
					string upperCaseFileName = e.FileName.ToUpper();
					if (upperCaseFileName.StartsWith("UIP/") && upperCaseFileName != @"UIP/UIPCATALOG.XML" && upperCaseFileName.EndsWith("ZIP"))
					{
						var extractPath = PackagePathUtility.Combine(uipFolder, e.FileName);
						if (!IsWithinFolder(uipFolder, extractPath))
						{
							continue;
						}
						// The nested zip is written into uipFolder under its own "UIP/" path and
						// then opened from there, so its contents are extracted relative to
						// uipFolder.
						e.Extract(uipFolder);
						using (ZipFile uipPackage = ZipFile.Read(extractPath))
						{
							foreach (ZipEntry uipEntry in uipPackage)
							{
								if (uipEntry.IsDirectory == false)
								{
									var extractFile = PackagePathUtility.Combine(uipFolder, uipEntry.FileName);
									if (!IsWithinFolder(uipFolder, extractFile))
									{
										continue;
									}
									var directorySecurity = new DirectorySecurity();
									var identity = new SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
									// Folders created here carry an inheritable Everyone
									// full-control rule, so files and subfolders created later
									// inside them pick it up.
									directorySecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, System.Security.AccessControl.AccessControlType.Allow));
									Directory.CreateDirectory(Path.GetDirectoryName(extractFile), directorySecurity);

									MemoryStream buffer = new MemoryStream();
									uipEntry.Extract(buffer);

									FileSecurity fileSecurity = new FileSecurity();
									// Everyone full controll
									fileSecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

									// An existing file is deleted first because the FileStream
									// below uses CreateNew.
									if (File.Exists(extractFile))
									{
										File.Delete(extractFile);
									}

									// Empty entries are created directly, since passing a buffer
									// size of zero to FileStream would throw.
									if (buffer.Length == 0)
									{
										File.Create(extractFile).Dispose();
										continue;
									}

									using (FileStream output = new FileStream(extractFile, FileMode.CreateNew, FileSystemRights.FullControl, FileShare.Write | FileShare.Read | FileShare.Delete, (int)buffer.Length, FileOptions.None, fileSecurity))
									{
										buffer.Seek(0, SeekOrigin.Begin);
										var streamContent = new byte[buffer.Length];
										buffer.Read(streamContent, 0, (int)buffer.Length);
										output.Write(streamContent, 0, (int)buffer.Length);
										output.Flush();
									}
								}
							}
						}
						extractPathList.Add(extractPath);
						break;
					}
				}

				// The folder holding the extracted nested zip, such as uipFolder\UIP for
				// "UIP/a.zip", is deleted with everything inside it.
				foreach (var path in extractPathList)
				{
					var subFoler = Path.GetDirectoryName(path);
					if (Directory.Exists(subFoler))
					{
						Directory.Delete(subFoler, true);
					}
				}

			}
		}
	}
}
