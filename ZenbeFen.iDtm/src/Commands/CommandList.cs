/*
 * Lists the device types stored in the database as JSON. Execute picks the DTM data folder from
 * the options, opens a SQLite connection, reads the device types and copies each into a
 * JsonDeviceType. A failed connection, a failed query or an exception adds a DatabaseError message
 * and sets Failure. The connection is disposed in the finally block.
 */
using System;
using System.Collections.Generic;

using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;

namespace ZenbeFen.iDtm.Commands
{
	public class CommandList : Command
	{
		#region Private fields

		/// <summary>
		/// Set from the options at the start of Execute.
		/// </summary>
		DtmData _DtmData;

		#endregion

		#region Constructors

		public CommandList()
		{
			_DtmData = null;
		}

		#endregion

		#region Command implementation

		/// <summary>
		/// Options come from ProgramParameters.List; without a d or dtm-data option, the default
		/// base path is used.
		/// </summary>
		public override ProgramParameter CommandParameter => ProgramParameters.List;

		public override CommandOutput Execute()
		{
			// Stays Success unless a database step fails, so a database with no device types
			// succeeds with an empty package list.
			ExitCode exitCode = ExitCode.Success;

			// Find DTM data folder path
			_DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);

			var logger = new ParserLogger();
			var dbManager = new DbEngine(logger);
			var result = new JsonResultList { header = Program.Header.ToString(), messages = logger.Messages, packages = new List<JsonDeviceType>() };

			// Declared outside the try so the finally block can dispose it even when an exception
			// is thrown.
			System.Data.SQLite.SQLiteConnection connection = null;
			try
			{
				try
				{
					// On failure the returned error text becomes the message detail and no device
					// types are read.
					bool success = DbEngine.NewConnection(_DtmData.DbEngineSettings, out connection, out string error);
					if (!success)
					{
						exitCode = ExitCode.Failure;
						LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, error);
						result.messages.Add(logMessage);
					}
					else
					{
						// Get device types from database

						success = dbManager.GetDeviceTypes(connection, out Dictionary<EddGuid, Database.DbTypes.DbDeviceType> deviceTypes, out error);
						if (!success)
						{
							exitCode = ExitCode.Failure;
							LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, error);
							result.messages.Add(logMessage);
						}
						else
						{
							// All device types are listed in the dictionary
							// Copy data to new list element because db element will be disposed
							foreach (Database.DbTypes.DbDeviceType dbObject in deviceTypes.Values)
							{
								// Revisions are joined in list order with commas and no spaces,
								// e.g. revisions 1, 2 and 3 give "1,2,3"; a null or empty list
								// gives "".
								string revisionList = "";
								if (dbObject.DeviceRevisions != null)
								{
									for (int i = 0; i < dbObject.DeviceRevisions.Count; i++)
									{
										revisionList += dbObject.DeviceRevisions[i].DeviceRevision;
										if (i < dbObject.DeviceRevisions.Count - 1)
											revisionList += ",";
									}
								}
								// packageLocation is left empty, and the numeric codes are turned
								// into strings.
								JsonDeviceType jsonDeviceType = new JsonDeviceType
								{
									packageLocation = "",
									packageId = dbObject.PackageGuid,
									packageVersion = dbObject.PackageVersion,
									manufacturerName = dbObject.ManufacturerName,
									manufacturerCode = dbObject.ManufacturerCode.ToString(),
									deviceTypeGuid = dbObject.DeviceTypeGuid,              // EDD GUID
									deviceTypeName = dbObject.DeviceTypeName,
									deviceTypeCode = dbObject.DeviceTypeCode.ToString(),
									deviceTypeCommunicationProtocols = dbObject.ProtocolName,
									deviceTypeRevisionList = revisionList,
									deploymentLocation = dbObject.DeploymentLocation,
									fdiTechnologyVersion = dbObject.FdiTechVersion
								};
								result.packages.Add(jsonDeviceType);
							}
						}
					}
				}
				catch(Exception e)
				{
					// An exception is reported the same way as a returned failure, with its
					// message as the detail.
					LogMessage logMessage = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, e.Message);
					result.messages.Add(logMessage);
					exitCode = ExitCode.Failure;
				}
			}
			finally
			{
				// The null check covers an exception thrown before a connection was produced.
				connection?.Dispose();
			}

			// Return result in JSON format
			return new JsonCommandOutput(result, exitCode);
		}

		#endregion
	}
}
