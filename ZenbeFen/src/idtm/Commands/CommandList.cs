/*
 * Lists every device type stored in the catalog database as JSON. It resolves the data location
 * from the -list options, opens one SQLite connection, reads the device types, maps each to a
 * JsonDeviceType and returns them with any log messages. Database failures end up as error
 * messages in the same result and do not propagate, whether they come as a false return or as an
 * exception.
 */
namespace ZenbeFen.idtm.Commands;

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using CatalogManagement;
using CLI;
using Database;
using JsonTypes;
using PackageManagement;

public class CommandList : Command
{
    /// <summary>
    /// Set on each Execute from the current options.
    /// </summary>
    private DtmData _DtmData;

    public CommandList()
    {
        this._DtmData = null;
    }

    public override ProgramParameter CommandParameter => ProgramParameters.List;

    public override CommandOutput Execute()
    {
        // The options come from the shared ProgramParameters.List, which ParseArguments fills
        // earlier.
        this._DtmData = CommandHelper.FindDtmDataPath(this.CommandParameter.Options);

        var parserLogger = new ParserLogger();
        var dbEngine     = new DbEngine(parserLogger);

        var result = new JsonResultList
        {
            header   = Program.Header.ToString(),
            messages = parserLogger.Messages,
            packages = new List<JsonDeviceType>()
        };

        SQLiteConnection connection = null;
                
        try
        {
            // The returns inside the try still run the finally, so the connection is disposed on
            // every path.
            var bSuccess = DbEngine.NewConnection(this._DtmData.DbEngineSettings, out connection, out var errorData);
            if (!bSuccess)
            {
                var message = new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, errorData);
                result.messages.Add(message);

                return new JsonCommandOutput(result);
            }
                    
            bSuccess = dbEngine.GetDeviceTypes(connection, out var deviceTypeDictionary, out errorData);
            if (!bSuccess)
            {
                var message = new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, errorData);
                result.messages.Add(message);

                return new JsonCommandOutput(result);
            }

            foreach (var dbDeviceType in deviceTypeDictionary.Values)
            {
                var deviceRevisions = "";
                // Revisions are joined with commas and no spaces, so revisions 1, 2 and 3 give
                // "1,2,3"; a null list gives "".
                if (dbDeviceType.DeviceRevisions != null)
                {
                    for (var i = 0; i < dbDeviceType.DeviceRevisions.Count; i++)
                    {
                        deviceRevisions += dbDeviceType.DeviceRevisions[i].DeviceRevision;
                        if (i < dbDeviceType.DeviceRevisions.Count - 1)
                            deviceRevisions += ",";
                    }
                }

                // packageLocation is always empty in this listing, and the numeric manufacturer
                // and device type codes become strings.
                var jsonDeviceType = new JsonDeviceType
                {
                    packageLocation              = "",
                    packageId                    = dbDeviceType.PackageGuid,
                    packageVersion               = dbDeviceType.PackageVersion,
                    manufacturerName             = dbDeviceType.ManufacturerName,
                    manufacturerCode             = dbDeviceType.ManufacturerCode.ToString(),
                    deviceTypeGuid               = dbDeviceType.DeviceTypeGuid,
                    deviceTypeName               = dbDeviceType.DeviceTypeName,
                    deviceTypeCode               = dbDeviceType.DeviceTypeCode.ToString(),
                    deviceTypeCommunicationProtocols = dbDeviceType.ProtocolName,
                    deviceTypeRevisionList       = deviceRevisions,
                    deploymentLocation           = dbDeviceType.DeploymentLocation
                };

                result.packages.Add(jsonDeviceType);
            }
        }
        catch (Exception e)
        {
            // An exception in the middle of the loop keeps the device types already added, so the
            // output can hold a partial list plus an error.
            var message = new LogMessage(LogLevel.Error, idtmAppError.DatabaseError, e.Message);
            result.messages.Add(message);
        }
        finally
        {
            connection?.Dispose();
        }
                
        var commandOutput = new JsonCommandOutput(result);

        return commandOutput;
    }
}
