using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;

using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.Database.DbTypes;
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;

// Example parameter: remove a364c2bf-9be1-41ab-9f1d-f127e5a8699d 65cf944b-e87d-4ae4-aa04-352a42e89f17

namespace ZenbeFen.iDtm.Commands
{
	/// <summary>
	/// Removes device types by EDD GUID, each one in its own transaction, so one failure does not
	/// stop the rest.
	/// </summary>
	internal sealed class CommandRemove : Command
	{
		#region Private fields

		DtmData _DtmData;
		JsonResultRemove _Result;
		DbEngine _DbEngine;
		UipStorage _UipStorage;
		CatalogStorage _CatalogStorage;

		#endregion



		#region Constructors

		public CommandRemove()
		{
			_DtmData = null;
			_Result = new JsonResultRemove();
		}

		#endregion

		#region Command implementation

		public override ProgramParameter CommandParameter => ProgramParameters.Remove;

		public override CommandOutput Execute()
		{
			ExitCode exitCode = ExitCode.Success;

			// Find DTM data folder path
			_DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);

			string deviceTypeGuidList = CommandParameter.Value;
			if(deviceTypeGuidList == null)
			{
				// Error no DeviceTypes were specified
				_Result.messages.Add(new LogMessage(LogLevel.Error, IDtmError.ListOfDeviceTypesToRemoveNotSpecified));
				return new JsonCommandOutput(_Result, ExitCode.Failure);
			}
			_Result.messages.Add(new LogMessage(LogLevel.Info, IDtmError.Info, "removing device types with guids " + deviceTypeGuidList));

			// Split on single spaces only, so two spaces in a row yield an empty item that fails
			// GUID parsing and is reported as failed.
			string[] deviceTypeGuidArray = deviceTypeGuidList.Split(' ');

			// Builds a quoted copy of the list, e.g. a b gives 'a', 'b', so stray spaces show in
			// the Release-level message.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < deviceTypeGuidArray.Length; i++)
			{
				sb.Append("'" + deviceTypeGuidArray[i] + "'");
				if (i < deviceTypeGuidArray.Length - 1)
					sb.Append(", ");
			}
			_Result.messages.Add(new LogMessage(LogLevel.Release, IDtmError.Info, "removing device types with guids " + sb));

			var eddGuidList = new List<EddGuid>();
			foreach (string item in deviceTypeGuidArray)
			{
				bool isParsable = Guid.TryParse(item, out Guid guid);
				if (isParsable)
				{
					var eddGuid = new EddGuid(guid);
					// Remove duplicate GUIDs
					if (eddGuidList.Contains((EddGuid)guid))
						continue;          // GUID exists already, skip duplicate
					eddGuidList.Add(eddGuid); // First GUID
				}
				else
				{
					// An unparsable item marks the whole run as Failure, but the valid GUIDs are
					// still processed.
					exitCode = ExitCode.Failure;
					AppendResultAsFailed(item, IDtmError.NotValidDeviceTypeIdentifier);
					continue;
				}
			}

			var logger = new ParserLogger();
			_DbEngine = new DbEngine(logger);
			Dictionary<EddGuid, DbDeviceType> deviceTypes;
			SQLiteConnection connection = null;
			try
			{
				try
				{
					// Create database connection
					bool success = DbEngine.NewConnection(_DtmData.DbEngineSettings, out connection, out string error);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, error);
						_Result.messages.Add(logMessage);
						return new JsonCommandOutput(_Result, exitCode);
					}


					// Get the DeviceType information
					success = _DbEngine.GetDeviceTypes(connection, out deviceTypes, out error);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, error);
						_Result.messages.Add(logMessage);
						return new JsonCommandOutput(_Result, exitCode);
					}
				}
				catch (Exception e)
				{
					exitCode = ExitCode.Failure;
					// Something goes wrong, we can not get all Database errors
					// logged in this logger s, well add them for reference
					_Result.messages.AddRange(logger.Messages);

					LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, e.Message);
					_Result.messages.Add(logMessage);
					return new JsonCommandOutput(_Result, exitCode);
				}
			}
			finally
			{
				// This first connection is only used to read the device types and is closed before
				// any removal starts.
				connection?.Dispose();
			}
			// All is well, we can still not get all Database warnings
			// logged in this logger s, well add them for reference
			_Result.messages.AddRange(logger.Messages);

			// An empty database is reported as a Failure even if every requested GUID was invalid.
			if (deviceTypes == null || deviceTypes.Count == 0)
			{
				exitCode = ExitCode.Failure;
				LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseDoesNotContainAnyDeviceTypes, "Database does not contain any device types");
				_Result.messages.Add(logMessage);
			}
			else
			{
				foreach (EddGuid edd in eddGuidList)
				{
					// The upper-case form is what gets passed to the database calls and written to
					// the result lists.
					string ucaseEddGuid = edd.ToString().ToUpperInvariant();

					// Check if device type is in the database
					if (!deviceTypes.ContainsKey(edd))
					{
						// A GUID that is not installed is neither in removed nor in failed.
						continue; // not an error, just a message on the console
					}

					// A fresh connection is opened per device type and disposed at the end of its
					// iteration.
					bool success = DbEngine.NewConnection(_DtmData.DbEngineSettings, out connection, out string error);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, error);
						_Result.messages.Add(logMessage);
						break;
					}

					// We need more commands for this operation, start connection
					using var ownedConnection = connection;
					using SQLiteTransaction transaction = connection.BeginTransaction();

					// Check in deployment_location in catalogList.xml file to see if this device type is used for an existing device
					if (IsDeploymentLocked(connection, deviceTypes[edd], ucaseEddGuid, out IDtmError iDtmError, out string iDtmErrorDetails))
					{
						exitCode = ExitCode.Failure;
						transaction.Rollback();
						AppendResultAsFailed(ucaseEddGuid, iDtmError, iDtmErrorDetails); // error listed only those that fail
						continue; // to next device type
					}

					// Remove from file system
					success = RemoveFromFileSystem(connection, deviceTypes[edd], out iDtmError, out iDtmErrorDetails);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						transaction.Rollback();
						AppendResultAsFailed(ucaseEddGuid, iDtmError, iDtmErrorDetails); // error listed only those that fail
						continue; // to next device type
					}


					// Remove UIP files
					// Get list of UIP GUIDs that belong to the device type
					success = _DbEngine.GetUipsForDeviceType(connection, ucaseEddGuid, out List<DbUipInformation> uipList, out error);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						transaction.Rollback();
						// iDtmError here is still the value set by RemoveFromFileSystem, not a
						// UIP-specific code.
						AppendResultAsFailed(ucaseEddGuid, iDtmError, "Error getting list of UIPs " + error);
						continue; // to next DeviceType
					}

					// Find out which UIPs are not shared
					var notSharedList = new List<DbUipInformation>();
					bool uipCheckFailed = false;
					foreach (DbUipInformation dbUipInformation in uipList)
					{
						success = _DbEngine.IsUipShared(connection, dbUipInformation.UipGuid, dbUipInformation.UipVersion, out bool shared, out error);
						if (!success)
						{
							exitCode = ExitCode.Failure;
							transaction.Rollback();
							AppendResultAsFailed(ucaseEddGuid, iDtmError, "Error checking if UIP is shared between multiple FDI packages " + error);
							uipCheckFailed = true;
							break;
						}
						if (shared)
						{
							// UIPs shared can not be removed
							continue;
						}

						// UIP is not shared
						notSharedList.Add(dbUipInformation);
					}
					if (uipCheckFailed)
						continue; // to next device type

					success = RemoveUipsFromFileSystem(_DtmData, notSharedList, out iDtmError, out iDtmErrorDetails);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						transaction.Rollback();
						AppendResultAsFailed(ucaseEddGuid, iDtmError, "Error removing UIP from file system" + iDtmErrorDetails);
						continue; // to next device type
					}

					// Remove UIP information database
					bool uipRemoveFailed = false;
					foreach (DbUipInformation uipInformation in uipList)
					{
						success = _DbEngine.RemoveUip(connection, uipInformation.UipGuid, ucaseEddGuid, out error);
						if (!success)
						{
							exitCode = ExitCode.Failure;
							transaction.Rollback();
							AppendResultAsFailed(ucaseEddGuid, IDtmError.DatabaseError, "Error removing UIP " + uipInformation.UipGuid + " from database" + error);
							uipRemoveFailed = true;
							break;
						}
					}
					if (uipRemoveFailed)
						continue; // to next device type

					int idPackage = deviceTypes[edd].idPackage;
					// Remove package from database (will delete device type, manufacturer, revisions, protocols)
					// This will throw an exception if the package was not installed
					success = _DbEngine.RemoveDeviceType(connection, ucaseEddGuid, idPackage, out error);
					if (!success)
					{
						AppendResultAsFailed(ucaseEddGuid, IDtmError.DatabaseError, error);
						transaction.Rollback();
						exitCode = ExitCode.Failure;
						continue; // to next EddGuid
					}

					// Update current user packages

					// Store FDI package
					// Find out what GUID and Manufacturer code/device code belongs to this Device type id
					success = RemoveFromUserPackages(ucaseEddGuid, deviceTypes[edd].idDeviceType);
					if (!success)
					{
						// We don't throw exception here, we want to remove the rest of the packages also
						transaction.Rollback();
						exitCode = ExitCode.Failure;
						continue; // to next "EddGuid"
					}

					////////////////////////////////////////
					// Commit any changes in this iteration
					AppendResultAsRemoved(ucaseEddGuid);
					transaction.Commit();

				} // for each EDD-GUID
			} // if (deviceTypes != null)


			// The modification flag is set only when at least one type was committed.
			if (_Result.removed.Count > 0)
			{
				// We have removed at least one device type, set the flag to indicate that the Catalog was modified
				RegistryHelper.SetCatalogModificationFlag();
			}

			// Return result in JSON format
			return new JsonCommandOutput(_Result, exitCode);
		}

		
		/// <summary>
		/// Returns true when either the deployment folder or any of the type's UIPs is locked in
		/// the catalog.
		/// </summary>
		public bool IsDeploymentLocked(SQLiteConnection connection, DbDeviceType deviceType, string deviceTypeGuid, out IDtmError iDtmAppError, out string errorDetails)
		{
			iDtmAppError = IDtmError.Info;
			// get a CatalogStorage object and then check if this deviceType is locked
			_CatalogStorage = new CatalogStorage(_DtmData.Catalog);
			// Check in deployment_location in catalogList.xml file to see if this device type is used for an existing device
			bool deploymentLocationLocked = _CatalogStorage.IsLocationLocked(deviceType.DeploymentLocation);

			// if yes report the error and return true
			if (deploymentLocationLocked)
			{
				SetErrorDeviceTypeIsInUse(out iDtmAppError, out errorDetails);
				return true;
			}

			// check for UIPs too
			_UipStorage = new UipStorage(_DtmData.UiPs);
			// first get a list of UIP GUIDs
			if (_DbEngine.GetUipGuidList(connection, deviceTypeGuid, out List<string> uipGuidList, out errorDetails) && _UipStorage.IsUipDeploymentLocked(uipGuidList))
			{
				SetErrorDeviceTypeIsInUse(out iDtmAppError, out errorDetails);
				return true; // return error true to indicate
			}

			return false;
		}

		private static void SetErrorDeviceTypeIsInUse(out IDtmError iDtmAppError, out string errorDetails)
		{
			errorDetails = "device type is in use";
			iDtmAppError = IDtmError.DeviceTypeInUse;
		}

		#endregion

		/// <summary>
		///     Remove DevideType from the file system 
		/// </summary>
		/// <returns>True success, otherwise false in that case <paramref name="iDtmAppError"/> and <paramref name="errorDetails"/>
		///	will be assigned an IDtmError</returns>
		private bool RemoveFromFileSystem(SQLiteConnection connection, DbDeviceType dbDeviceType, out IDtmError iDtmAppError, out string errorDetails)
		{
			bool result = RemoveFromFileSystem(connection, _DtmData, _DbEngine, dbDeviceType, out iDtmAppError, out errorDetails);
			return result;
		}

		private void AppendResultAsRemoved(string eddGuid)
		{
			JsonResultRemove.JsonResultRemoveSuccessDetails details =
				new JsonResultRemove.JsonResultRemoveSuccessDetails()
				{
					EddGuid = eddGuid
				};

			_Result.removed.Add(details);
		}

		private void AppendResultAsFailed(string eddGuid, IDtmError error, string errorDetails = null)
		{
			JsonResultRemove.JsonResultRemoveFailedDetails details =
				new JsonResultRemove.JsonResultRemoveFailedDetails()
				{
					EddGuid = eddGuid,
				};
			if (errorDetails == null)
			{
				details.errorDetails = error.description;
			}
			else
			{
				details.errorDetails = errorDetails;
			}

			_Result.failed.Add(details);
		}

		/// <summary>
		/// Deletes the deployment folder after copying it to a "-backup" folder, so a failed delete
		/// can copy the files back.
		/// </summary>
		public static bool RemoveFromFileSystem(SQLiteConnection connection, DtmData dtmData, DbEngine dbEngine, DbDeviceType dbDeviceType, out IDtmError iDtmAppError, out string errorDetails)
		{
			// initialize error information
			iDtmAppError = IDtmError.Info;
			errorDetails = null;

			// Get a new location path to move this Device Type to
			string deviceTypeDeploymentLocation = Path.Combine(dtmData.Catalog, dbDeviceType.DeploymentLocation);

			// Check if DeviceType exists
			if (!Directory.Exists(deviceTypeDeploymentLocation))
			{
				// Everything is OK its just not installed
				return true;
			}

			// Try to remove from filesystem
			bool success = true;
			// E.g. folder X gives backup X-backup next to it; an old backup with that name is
			// replaced.
			string backupLocation = deviceTypeDeploymentLocation + "-backup";
			bool backupDone = false;
			try
			{
				backupDone = BackupCatalog(deviceTypeDeploymentLocation, backupLocation);
				// The delete is attempted even when the backup failed; only then is there nothing
				// to restore.
				Directory.Delete(deviceTypeDeploymentLocation, true);
				success = true;
			}
			catch (Exception)
			{
				// Every delete failure is reported as "device type is in use", whatever the
				// exception was.
				SetErrorDeviceTypeIsInUse(out iDtmAppError, out errorDetails);
				if (backupDone)
				{
					if(!RestoreCatalog(backupLocation, deviceTypeDeploymentLocation))
					{
						errorDetails = errorDetails + ". Restore device type after attempt to delete was failed";
					}
				}
				success = false;
			}
			finally
			{
				// succeed of fail, we need to get rid of the backup folder
				try
				{
					// Cleanup errors are ignored so they cannot change the result of the removal.
					if (Directory.Exists(backupLocation))
						Directory.Delete(backupLocation, true);
				}
				catch (Exception)
				{

				}
			}

			if (!success)
			{
				return false;
			}

			// All OK it was removed
			return true;
		}

		/// <summary>
		/// Recursive copy; returns false only if the source is missing or enumerating throws, and
		/// failures in subfolders are ignored.
		/// </summary>
		private static bool CopyDirectory(string srcDir, string destinationDir)
		{
			try
			{
				// Get information of the source directory 
				var dir = new DirectoryInfo(srcDir);

				// Check if source directory exists 
				if (!dir.Exists) return false;

				// Create destination directory if it does not exist

				if (!Directory.Exists(destinationDir)) Directory.CreateDirectory(destinationDir);

				// Get files in source directory and copy to destination directory 
				foreach (FileInfo file in dir.GetFiles())
				{
					string destinationFileName = Path.Combine(destinationDir, file.Name);
					// Copy the file to the destination directory, an existing file is kept
					try { file.CopyTo(destinationFileName); }
					catch (IOException) { }
				}

				// Find all sub directories and do the same as above
				foreach (DirectoryInfo subDir in dir.GetDirectories())
				{
					String destinationSubDir = Path.Combine(destinationDir, subDir.Name);
					CopyDirectory(subDir.FullName, destinationSubDir);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		private static bool BackupCatalog(string srcDir, string destinationDir)
		{
			try
			{
				// Remove an old backup if it exists
				if (Directory.Exists(destinationDir)) Directory.Delete(destinationDir, true);
				return CopyDirectory(srcDir, destinationDir);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static bool RestoreCatalog(string srcDir, string destinationDir)
		{
			return CopyDirectory(srcDir, destinationDir);
		}

		/// <summary>
		/// Stops at the first folder that cannot be deleted; folders already deleted before it stay
		/// deleted.
		/// </summary>
		public static bool RemoveUipsFromFileSystem(DtmData dtmData, List<DbUipInformation> uipList, out IDtmError iDtmAppError, out string errorDetails)
		{
			iDtmAppError = IDtmError.Info;
			errorDetails = null;
			bool success = true;
			foreach (DbUipInformation _ in uipList)
			{
				var ups = new UipStorage(dtmData.UiPs);
				LocationInfo oldLocation = ups.GetNewLocation(_);

				if (!Directory.Exists(oldLocation.LocationPath))
				{
					// everything is ok, its not installed
					continue;
				}
				// Try to delete
				try
				{
					Directory.Delete(oldLocation.LocationPath, true);
				}
				catch (Exception)
				{
					iDtmAppError = IDtmError.ErrorDeletionFromCatalog;
					errorDetails = $"cannot delete UIP '{oldLocation}'";
					success = false;
					break;
				}
			}
			return success;
		}
		/// <summary>
		/// Deletes the first file in the user packages folder whose name before the first dot is
		/// the id, e.g. "2650.dtm" for id 2650.
		/// </summary>
		private bool RemoveFromUserPackages(string eddGuid, int idDeviceType)
		{
			bool success;
			try
			{
				var dirInfo = new DirectoryInfo(_DtmData.UserPackages);
				success = dirInfo.Exists;
				// A missing folder is only a warning; success is set to true below anyway.
				if (!success)
				{
					// There is no date in this folder, hm for whatever reason
					// Don't log an error (because it will stop the proccess)
					// but add a info message that no packages are installed
					LogMessage logMessage = new LogMessage(LogLevel.Warn, IDtmError.FolderUserPackagesNotFound, string.Format(IDtmError.FolderUserPackagesNotFound.description, _DtmData.UserPackages));
					_Result.messages.Add(logMessage);
				}
				else
				{
					FileInfo[] fileInfoList = dirInfo.GetFiles();
					foreach (FileInfo fileInfo in fileInfoList)
					{
						// The name for device type is like "2650.dtm" so split the . and get the id 2650
						string[] fileNameSplit = fileInfo.Name.Split('.');
						// Split always returns at least one element, so this branch is never
						// taken.
						if (fileNameSplit.Length == 0)
						{
							continue;

						}
						success = int.TryParse(fileNameSplit[0], out int userPackageIdDeviceType);
						if (!success)
						{
							// the data we read was not a number probably a different file, we skip it
							continue;
						}

						if (userPackageIdDeviceType == idDeviceType)
						{
							// This Device Type is copied to the FDI core and we need to remove it
							string fullPath = fileInfo.FullName;
							FileAttributes fileAttributes = File.GetAttributes(fullPath);
							// File.Delete throws on a read-only file, so the attribute is cleared
							// first.
							if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
							{
								// Remove readonly and update file
								File.SetAttributes(fullPath, fileAttributes & ~FileAttributes.ReadOnly);
								string message = string.Format(IDtmError.ReadonlyAttributeDetectedAndRemoved.description, fullPath);
								LogMessage logMessage = new LogMessage(LogLevel.Warn, IDtmError.ReadonlyAttributeDetectedAndRemoved, message);
								_Result.messages.Add(logMessage);

							}
							File.Delete(fullPath);
							break;
						}
					}
				}
				// Reached also when no matching file exists; nothing to delete is not an error.
				success = true;
			}
			catch (Exception e)
			{
				string message = string.Format(IDtmError.FailedToRemovePackageFromUserPackages.description, e.Message);
				LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.FailedToRemovePackageFromUserPackages, message);
				_Result.messages.Add(logMessage);

				// We don't throw exception here, we want to remove the rest of the packages also
				AppendResultAsFailed(eddGuid, IDtmError.FailedToRemovePackageFromUserPackages, message);
				success = false;
			}
			return success;
		}
	}
}
