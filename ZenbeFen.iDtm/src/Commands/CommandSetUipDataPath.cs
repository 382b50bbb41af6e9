/*
 * Stores a UIP runtime data path, given as the command value, under the UIP_TEMP_DATA_PATH option
 * in the DTM database. Execute opens a connection and writes the option through
 * DbEngine.SetOption. It reports success with the TableOptionModified message, or failure with a
 * database error. There are no early returns, so the engine logger's messages are always appended
 * after the command's own messages, and the connection is always disposed.
 */
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;
using System;
using System.Data.SQLite;

namespace ZenbeFen.iDtm.Commands
{
    public class CommandSetUipDataPath : Command
    {
        public const string Option = "-set-uip-data-path";

        private DtmData _DtmData;
        private JsonResultSetUipRuntimeDataPath _Result;
        private DbEngine _DbEngine;

        public CommandSetUipDataPath()
        {
            _DtmData = null;
            _Result = new JsonResultSetUipRuntimeDataPath();
        }
        public override ProgramParameter CommandParameter => ProgramParameters.SetUipRuntimeDataPath;

        public override CommandOutput Execute()
        {
            var exitCode = ExitCode.Success;

            _DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);
            // The deployment location is used here only to name the database location in the
            // opening info message.
            LocationInfo deploymentLocation = LocationInfo.GetNewDeploymentLocation(_DtmData);
            var logMsg = new LogMessage(LogLevel.Info, IDtmError.Info, "Modifying database in '" + deploymentLocation.LocationPath + "'");
            _Result.messages.Add(logMsg);

            // This logger is passed to the engine, and its messages are copied into the result at
            // the end of Execute.
            ParserLogger ret = new ParserLogger();
            _DbEngine = new DbEngine(ret);

            string uip_data_path = CommandParameter.Value;

            SQLiteConnection sqlconn = null;
            try
            {
                bool bOk = DbEngine.NewConnection(_DtmData.DbEngineSettings, out sqlconn, out string errorMessage);
                if (!bOk)
                {
                    exitCode = ExitCode.Failure;
                    var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, errorMessage);
                    _Result.messages.Add(errMsg);
                }
                else
                {
                    const string optionName = "UIP_TEMP_DATA_PATH";
                    string optionValue = uip_data_path;
                    // A failed write sets the Failure exit code and logs the engine's error
                    // message; nothing is retried.
                    bOk = _DbEngine.SetOption(sqlconn, optionName, optionValue, out errorMessage);
                    if (!bOk)
                    {
                        exitCode = ExitCode.Failure;
                        var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, errorMessage);
                        _Result.messages.Add(errMsg);
                    }
                    else
                    {
                        // The TableOptionModified description serves as a format string, with the
                        // option name as argument {0} and the value as {1}.
                        string message = string.Format(IDtmError.TableOptionModified.description, optionName, optionValue);
                        var optionModifiedMsg = new LogMessage
                        {
                            level = LogLevel.Info.ToString(),
                            errorId = (int)IDtmError.TableOptionModified.Id,
                            text = message,
                        };
                        _Result.messages.Add(optionModifiedMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                exitCode = ExitCode.Failure;
                // When an inner exception exists, its message is appended on a new line, so the
                // JSON message carries both texts.
                string msg = ex.Message;
                if (ex.InnerException != null)
                    msg += Environment.NewLine + ex.InnerException.Message;
                _Result.messages.Add(new LogMessage(LogLevel.Error, IDtmError.DatabaseError, msg));
            }
            finally
            {
                sqlconn?.Dispose();
            }

            // Added after all of the command's own messages, so engine messages appear at the end
            // of the output list.
            _Result.messages.AddRange(ret.Messages);
            return new JsonCommandOutput(_Result, exitCode);
        }
    }
}
