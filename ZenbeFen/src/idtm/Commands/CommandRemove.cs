/*
 * Removes device types from the catalog by GUID. Execute splits the -remove Value into GUIDs and
 * reads every catalog device type once over a short-lived connection. For each requested GUID
 * found there, it opens a separate connection and transaction and deletes, in order, the
 * deployment folder, the UIP folders, the UIP rows, the device type row and the matching user
 * package file. A failure at any step rolls back that GUID's transaction and records a failed
 * entry, successes go to the removed list, and all of it is returned as one JSON result. Rollback
 * covers only database rows, so folders and files already deleted stay deleted.
 */
namespace ZenbeFen.idtm.Commands;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;
using CatalogManagement;
using CLI;
using ZenbeFen.FdiDtm.Common;
using Database;
using JsonTypes;
using PackageManagement;

internal class CommandRemove : Command
{
    /// <summary>
    /// _DtmData and _DbEngine are set during Execute and read by the instance helpers, so those
    /// helpers rely on Execute having set them first.
    /// </summary>
    private DtmData _DtmData;
    /// <summary>
    /// Created once per command object, so repeated Execute calls on the same instance add to the
    /// same lists.
    /// </summary>
    private JsonResultRemove _Result;
    private DbEngine _DbEngine;

    public CommandRemove()
    {
        this._DtmData = null;
        this._Result  = new JsonResultRemove();
    }
        
    public override ProgramParameter CommandParameter => ProgramParameters.Remove;

    public override CommandOutput Execute()
    {
        this._DtmData = CommandHelper.FindDtmDataPath(this.CommandParameter.Options);
        var commandLine = this.CommandParameter.Value;
            
        // Value is null when no GUID followed -remove.
        if (commandLine == null)
        {
            this._Result.messages.Add(new LogMessage(LogLevel.Error, idtmAppError.ListOfDeviceTypesToRemoveNotSpecified));
            return new JsonCommandOutput(this._Result);
        }
            
        this._Result.messages.Add(new LogMessage(LogLevel.Info, idtmAppError.Info, $"removing device types with guids {commandLine}"));
        // Splitting on a single space matches how ParseArguments joined the arguments, so "g1 g2"
        // gives two entries.
        var guids = commandLine.Split(' ');
            
        var sb = new StringBuilder();
        for (var i = 0; i < guids.Length;i++)
        {
            // Builds a quoted list for the log, such as 'g1', 'g2'.
            sb.Append("'" + guids[i] + "'");
            if (i < guids.Length - 1)
                sb.Append(", ");
        }
                    
        this._Result.messages.Add(new LogMessage(LogLevel.Info, idtmAppError.Info, $"removing device types with guids {sb}"));
            
        var eddGuids = new List<EddGuid>();
        foreach (var guid in guids)
        {
            // Guid.TryParse accepts the usual GUID text forms, including the 32-digit form used in
            // the help examples; anything else is recorded as failed and skipped.
            var parsed = Guid.TryParse(guid, out var Id);

            if (parsed)
            {
                var eddGuidId = new EddGuid(Id);

                if (eddGuids.Contains(Id))
                    continue;

                eddGuids.Add(eddGuidId);
            }
            else
            {
                this.AppendResultAsFailed(guid, idtmAppError.NotValidDeviceTypeIdentifier);
                continue;
            }
        }

        var parserLogger = new ParserLogger();
        this._DbEngine = new DbEngine(parserLogger);

        SQLiteConnection connection = null;

        Dictionary<EddGuid, DbDeviceType> dbDeviceTypes;

        try
        {
            var bSuccess = DbEngine.NewConnection(this._DtmData.DbEngineSettings, out connection, out var errorData);

            if (!bSuccess)
            {
                this._Result.messages.Add(new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, errorData));
                return new JsonCommandOutput(this._Result);
            }

            // The device type lookup is read once here, and the finally disposes this connection
            // before any removal starts.
            bSuccess = this._DbEngine.GetDeviceTypes(connection, out dbDeviceTypes, out errorData);
            if (!bSuccess)
            {
                this._Result.messages.Add(new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, errorData));
                return new JsonCommandOutput(this._Result);
            }
        }
        catch (Exception e)
        {
            this._Result.messages.AddRange(parserLogger.Messages);
            this._Result.messages.Add(new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, e.Message));
            return new JsonCommandOutput(this._Result);
        }
        finally
        {
            connection?.Dispose();
        }

        // Logger messages are copied here and on the exception path; the early returns above skip
        // them.
        this._Result.messages.AddRange(parserLogger.Messages);
        // An empty catalog ends the command with an error and no per-GUID entries.
        if (dbDeviceTypes == null || dbDeviceTypes.Count == 0)
        {
            this._Result.messages.Add(new LogMessage(LogLevel.Error, idtmAppError.DatabaseDoesNotContainAnyDeviceTypes, "Database does not contain any device types"));
            return new JsonCommandOutput(this._Result);
        }

        foreach (var eddGuid in eddGuids)
        {
            // The upper-case string form is what the database calls and the result entries
            // receive.
            var guidString = eddGuid.ToString().ToUpperInvariant();

            // A valid GUID that is not in the catalog is skipped with neither a removed nor a
            // failed entry.
            if (!dbDeviceTypes.ContainsKey(eddGuid))
                continue;

            // A new connection for each device type keeps each transaction separate, so one
            // failure does not undo earlier removals; a failure to connect stops the whole loop.
            var bSucess = DbEngine.NewConnection(this._DtmData.DbEngineSettings, out connection, out var errorData);
            if (!bSucess)
            {
                LogMessage message = new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, errorData);
                this._Result.messages.Add(message);
                break;
            }
                

            // Both usings end with the loop body, so the transaction and the connection are
            // disposed on every continue as well as after the commit.
            using var ownedConnection = connection;
            using var transaction = connection.BeginTransaction();
            idtmAppError appError;
            
            // The deployment folder is deleted before any database change.
            bSucess = this.RemoveFromFileSystem(connection, dbDeviceTypes[eddGuid], out appError, out errorData);
            if (!bSucess)
            {
                transaction.Rollback();
                this.AppendResultAsFailed(guidString, appError, errorData);
                continue;;
            }

            // Looks up the UIPs linked to this device type through the same connection and
            // transaction.
            bSucess = this._DbEngine.GetUipGuidList(connection, guidString, out var uipGuidList, out errorData);
            if (!bSucess)
            {
                transaction.Rollback();
                this.AppendResultAsFailed(guidString, appError, "Error getting list of UIPs " + errorData);
                continue;;
            }

            bSucess = RemoveUipsFromFileSystem(this._DtmData, uipGuidList, out appError, out errorData);
            if (!bSucess)
            {
                transaction.Rollback();
                this.AppendResultAsFailed(guidString, appError, "Error removing UIP from file system" + errorData);
                continue;;
            }

            // Stops at the first UIP row that fails to delete; the flag lets the outer loop skip
            // this device type after the inner break.
            var uipsRemoved = true;
            foreach (var uip in uipGuidList)
            {
                bSucess = this._DbEngine.RemoveUip(connection, uip, out errorData);
                if (!bSucess)
                {
                    transaction.Rollback();
                    this.AppendResultAsFailed(guidString, idtmAppError.DatabaseError,
                                              $"Error removing UIP {uip} from database" + errorData);
                    uipsRemoved = false;
                    break;
                }
            }

            if (!uipsRemoved)
            {
                connection = null;
                continue;
            }

            // The idPackage from the earlier read is passed with the GUID to identify the row.
            var idPackage = dbDeviceTypes[eddGuid].idPackage;
            bSucess = this._DbEngine.RemoveDeviceType(connection, guidString, idPackage, out errorData);
            if (!bSucess)
            {
                this.AppendResultAsFailed(guidString, idtmAppError.DatabaseError, errorData);
                transaction.Rollback();
                continue;
            }
                    
            // RemoveFromUserPackages records its own failed entry and message, so only the
            // rollback is needed here.
            bSucess = this.RemoveFromUserPackages(guidString, dbDeviceTypes[eddGuid].idDeviceType);
            if (!bSucess)
            {
                transaction.Rollback();
                continue;
            }

            // The removed entry is added just before Commit.
            this.AppendResultAsRemoved(guidString);
            transaction.Commit();

            connection = null;
        }
            
        return new JsonCommandOutput(this._Result);
    }

    private bool RemoveFromFileSystem(SQLiteConnection connection, DbDeviceType dbDeviceType,
                                      out idtmAppError idtmAppError, out string errorDetails)
    {
        var result = RemoveFromFileSystem(connection, this._DtmData, this._DbEngine, dbDeviceType, out idtmAppError,
                                          out errorDetails);
        return result;
    }

    /// <summary>
    /// The device type folder is Catalog combined with its DeploymentLocation. A missing folder
    /// counts as success, and any exception from the recursive delete is reported as
    /// DeviceTypeInUse.
    /// </summary>
    public static bool RemoveFromFileSystem(SQLiteConnection connection, DtmData dtmData, DbEngine dbEngine,
                                            DbDeviceType dbDeviceType, out idtmAppError idtmAppError, out string errorDetails)
    {
        idtmAppError = idtmAppError.Info;
        errorDetails = null;
            
        var deviceTypePath = Path.Combine(dtmData.Catalog, dbDeviceType.DeploymentLocation);
        if (!Directory.Exists(deviceTypePath))
            return true;

        try
        {
            Directory.Delete(deviceTypePath, true);
            return true;
        }
        catch (Exception)
        {
            idtmAppError = idtmAppError.DeviceTypeInUse;
            errorDetails = "device type is in use";
            return false;
        }
    }

    /// <summary>
    /// Each UIP folder sits under UiPs and is named by its GUID. The loop stops at the first folder
    /// that cannot be deleted, so earlier folders stay deleted and later ones are untouched; an
    /// empty list returns true.
    /// </summary>
    public static bool RemoveUipsFromFileSystem(DtmData dtmData, List<String> uipGuidList, out idtmAppError idtmAppError,
                                          out string errorDetails)
    {
        idtmAppError = idtmAppError.Info;
        errorDetails = null;

        var result = true;
        foreach (var uipGuid in uipGuidList)
        {
            var uipLocation = Path.Combine(dtmData.UiPs, uipGuid);

            // if uip already not in catalog we don't count this as an error
            if (!Directory.Exists(uipLocation))
                continue;
                
            try
            {
                Directory.Delete(uipLocation, true);
            } catch (Exception)
            {
                idtmAppError = idtmAppError.ErrorDeletionFromCatalog;
                errorDetails = $"cannot delete UIP '{uipLocation}'";
                result = false;
                break;;
            }
        }

        return result;
    }
        
    private void AppendResultAsRemoved(string eddGuid)
    {
        var jsonResultRemoveSuccessDetails = new JsonResultRemove.JsonResultRemoveSuccessDetails
        {
            EddGuid = eddGuid
        };

        this._Result.removed.Add(jsonResultRemoveSuccessDetails);
    }

    /// <summary>
    /// Details given here replace the error's own description in the failure text.
    /// </summary>
    private void AppendResultAsFailed(string eddGuid, idtmAppError error, string errorDetails = null)
    {
        var jsonResultRemoveFailedDetails = new JsonResultRemove.JsonResultRemoveFailedDetails
        {
            EddGuid = eddGuid
        };

        if (errorDetails == null)
        {
            jsonResultRemoveFailedDetails.failure = error.description;
        }
        else
        {
            jsonResultRemoveFailedDetails.failure = errorDetails;
        }
            
        this._Result.failed.Add(jsonResultRemoveFailedDetails);
    }

    /// <summary>
    /// Deletes the first file in UserPackages whose name before the first dot parses to
    /// idDeviceType, as "17.fdix" does for id 17; names such as "abc.fdix" are skipped. A missing
    /// folder only adds a warning, and any run without an exception returns true, even when no file
    /// matched.
    /// </summary>
    private bool RemoveFromUserPackages(string eddGuid, int idDeviceType)
    {
        var bReturn = false;
            
        try
        {
            var userPackages = new DirectoryInfo(this._DtmData.UserPackages);
            bReturn = userPackages.Exists;

            if (!bReturn)
            {
                var rmMessage = new LogMessage(LogLevel.Warn, idtmAppError.FolderUserPackagesNotFound, 
                                               string.Format(idtmAppError.FolderUserPackagesNotFound.description, this._DtmData.UserPackages));
                this._Result.messages.Add(rmMessage);
            }
            else
            {
                var fileInfos = userPackages.GetFiles();

                foreach (var fileInfo in fileInfos)
                {
                    var split = fileInfo.Name.Split('.');
                    if (split.Length == 0)
                    {
                        continue;
                    }

                    bReturn = int.TryParse(split[0], out var idInFile);
                    if (!bReturn)
                    {
                        continue;
                    }

                    if (idInFile == idDeviceType)
                    {
                        var fullFileName = fileInfo.FullName;
                        var attributes = File.GetAttributes(fullFileName);

                        // The read-only flag is cleared first, with a warning, because File.Delete
                        // throws on a read-only file.
                        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(fullFileName, attributes & ~FileAttributes.ReadOnly);
                            var message = string.Format(idtmAppError.ReadonlyAttributeDetectedAndRemoved.description, fullFileName);
                            var rmMessage = new LogMessage(LogLevel.Warn, idtmAppError.ReadonlyAttributeDetectedAndRemoved, message);
                            this._Result.messages.Add(rmMessage);
                        }

                        File.Delete(fullFileName);
                        break;
                    }
                }
            }

            bReturn = true;
        }
        catch (Exception e)
        {
            // On any exception the GUID gets both an error message and a failed entry, and the
            // false return makes the caller roll back.
            var exceptionMessage = string.Format(idtmAppError.FailedToRemovePackageFromUserPackages.description, e.Message);
            var message          = new LogMessage(LogLevel.Error, idtmAppError.FailedToRemovePackageFromUserPackages, exceptionMessage);
            this._Result.messages.Add(message);
            this.AppendResultAsFailed(eddGuid, idtmAppError.FailedToRemovePackageFromUserPackages, exceptionMessage);
            bReturn = false;
        }

        return bReturn;
    }
}
