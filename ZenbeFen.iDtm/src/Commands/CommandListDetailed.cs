/*
 * Builds a detailed JSON listing of every device type in the DTM database, with each type's
 * documents and UIP entries. Execute opens one SQLite connection from the settings of the located
 * DTM data and reads all device types. For each type it queries the documents and the UIP GUIDs,
 * then runs one query per UIP. Database errors become error messages in the result rather than
 * exceptions. The connection is disposed in a finally block on every path, including the early
 * returns.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.Database.DbTypes;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZenbeFen.iDtm.Commands
{
    public class CommandListDetailed : Command
    {
        /// <summary>
        /// Set at the start of each Execute call from the command options; its DbEngineSettings
        /// supply the database connection.
        /// </summary>
        private DtmData _DtmData;

        public CommandListDetailed()
        {
            _DtmData = null;
        }
        public override ProgramParameter CommandParameter => ProgramParameters.ListDetailed;

        public override CommandOutput Execute()
        {
            var exitCode = ExitCode.Success;

            // Uses the command options to find the DTM data folder whose database is opened below.
            _DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);

            ParserLogger logger = new ParserLogger();
            DbEngine dbe = new DbEngine(logger);

            // The result is created before any database work, so even a failed connection returns
            // a JSON body with the header and error messages.
            JsonResultListDetailed result = new JsonResultListDetailed
            {
                header = Program.Header.ToString(),
                messages = logger.Messages,
                packages = new List<JsonDeviceTypeDetailed>(),
            };

            SQLiteConnection sqlconn = null;
            try
            {
                // A failed connection returns at once with Failure. The finally block still runs,
                // and the null-conditional call skips disposing a null connection.
                bool bOk = DbEngine.NewConnection(_DtmData.DbEngineSettings, out sqlconn, out string errorMessage);
                if (!bOk)
                {
                    exitCode = ExitCode.Failure;
                    var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, errorMessage);
                    result.messages.Add(errMsg);
                    return new JsonCommandOutput(result, exitCode);
                }

                // Device types come back keyed by EddGuid. The listing follows the dictionary's
                // enumeration order, and nothing here sorts it.
                bOk = dbe.GetDeviceTypes(sqlconn, out Dictionary<EddGuid, DbDeviceType> deviceTypes, out errorMessage);
                if (!bOk)
                {
                    exitCode = ExitCode.Failure;
                    var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, errorMessage);
                    result.messages.Add(errMsg);
                    return new JsonCommandOutput(result, exitCode);
                }

                foreach (DbDeviceType dt in deviceTypes.Values)
                {
                    // Joins the revision strings with commas: revisions "1", "2" and "3" give
                    // "1,2,3". A null or empty revision list leaves the string empty.
                    string revision = "";
                    if (dt.DeviceRevisions != null)
                    {
                        for (int i = 0; i < dt.DeviceRevisions.Count; i++)
                        {
                            revision += dt.DeviceRevisions[i].DeviceRevision;
                            if (i < dt.DeviceRevisions.Count - 1)
                                revision += ",";
                        }
                    }
                    JsonDeviceTypeDetailed ret = new JsonDeviceTypeDetailed
                    {
                        packageLocation = "",
                        packageId = dt.PackageGuid,
                        packageVersion = dt.PackageVersion,
                        manufacturerName = dt.ManufacturerName,
                        manufacturerCode = dt.ManufacturerCode.ToString(),
                        deviceTypeGuid = dt.DeviceTypeGuid,
                        deviceTypeName = dt.DeviceTypeName,
                        deviceTypeCode = dt.DeviceTypeCode.ToString(),
                        deviceTypeCommunicationProtocols = dt.ProtocolName,
                        deviceTypeClassification = dt.DeviceClassificationName,
                        eddFilePath = dt.EddFilePath,
                        deviceTypeRevisionList = revision,
                        deploymentLocation = dt.DeploymentLocation,
                        fdiTechnologyVersion = dt.FdiTechVersion,
                    };
                    // The entry is added before its documents and UIPs are looked up. If a later
                    // lookup stops the loop, this entry stays in the result without its document
                    // or UIP arrays set, and device types not yet reached are left out.
                    result.packages.Add(ret);

                    // A document lookup failure stops the whole listing, logs the error and sets
                    // the Failure exit code.
                    bOk = dbe.GetDocuments(sqlconn, dt.idPackage, out List<DbDocument> docList, out errorMessage);
                    if (!bOk)
                    {
                        errorMessage = "Error getting documents for DeviceTypeGuid='" + dt.DeviceTypeGuid + "': " + errorMessage;
                        var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseErrorWithDetails, errorMessage);
                        result.messages.Add(errMsg);
                        exitCode = ExitCode.Failure;
                        break;
                    }

                    List<JsonDocument> jsonDocList = new List<JsonDocument>();
                    foreach (DbDocument doc in docList)
                    {
                        // The stored integers are cast to the DocumentType and DocumentSource
                        // enums only to get their names. A value with no matching member prints as
                        // its number through the enum's ToString.
                        int integerDocType = Convert.ToInt32(doc.idDocumentType);
                        var dtype = (DocumentType)integerDocType;
                        int integerDocSource = Convert.ToInt32(doc.DocumentSource);
                        var docsource = (DocumentSource)integerDocSource;

                        JsonDocument jdoc = new JsonDocument
                        {
                            filePath = doc.DocumentFilePath,
                            guid = doc.DocumentGuid,
                            source = docsource.ToString(),
                            type = dtype.ToString()
                        };
                        jsonDocList.Add(jdoc);
                    }
                    ret.documentList = jsonDocList.ToArray();

                    // A failure here logs a detailed error and stops the loop, so later device
                    // types are not listed.
                    bOk = dbe.GetUipGuidList(sqlconn, dt.DeviceTypeGuid, out List<string> uipGuidList, out errorMessage);
                    if (!bOk)
                    {
                        errorMessage = "Error getting of list of UIP for DeviceTypeGuid='" + dt.DeviceTypeGuid + "': " + errorMessage;
                        var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseErrorWithDetails, errorMessage);
                        result.messages.Add(errMsg);
                        break;
                    }

                    List<JsonUipInfo> uipList = new List<JsonUipInfo>();
                    foreach (string uipguid in uipGuidList)
                    {
                        // A UIP that cannot be read is logged and skipped, so the other UIPs of
                        // the same device type are still listed.
                        bOk = dbe.GetUipInformation(sqlconn, uipguid, dt.DeviceTypeGuid, out DbUipInformation uipInfo, out errorMessage);
                        if (!bOk)
                        {
                            errorMessage = "Error getting uip information for uipGuid='" + uipguid + "': " + errorMessage;
                            var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseErrorWithDetails, errorMessage);
                            result.messages.Add(errMsg);
                            continue;
                        }

                        JsonUipInfo uip = new JsonUipInfo
                        {
                            cpuArchitecture = uipInfo.CpuArchitecture,
                            fdiTechVersion = uipInfo.FdiTechVersion,
                            guid = uipInfo.UipGuid,
                            style = uipInfo.UipStyle,
                            systemLabelName = uipInfo.UipSystemLabel,
                            version = uipInfo.UipVersion,
                        };
                        uipList.Add(uip);
                    }
                    ret.uipList = uipList.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during the queries is reported as a database error with its
                // message, and the exit code becomes Failure. Entries already added stay in the
                // result.
                var errMsg = new LogMessage(LogLevel.Error, IDtmError.DatabaseError, ex.Message);
                result.messages.Add(errMsg);
                exitCode = ExitCode.Failure;
            }
            finally
            {
                sqlconn?.Dispose();
            }

            return new JsonCommandOutput(result, exitCode);
        }
    }
}
