/*
 * Reports the identity of one FDI package file as JSON: package ID, version, manufacturer, device
 * type code and communication protocol. Execute checks that the file exists, reads the EDD GUID
 * version from the DTM data folder, parses the package and checks it in a fixed order. When the
 * checks pass it fills the result from the catalog and the first device. It then extracts the
 * package into a temporary folder that is deleted afterwards. The exit code is Failure whenever a
 * failure record has been set.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.EddGuidParser;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;
using System;
using System.Collections.Generic;
using System.IO;
using static ZenbeFen.iDtm.CatalogManagement.DeviceTypeSet;

namespace ZenbeFen.iDtm.Commands
{
    public class CommandPackageInfo : Command
    {
        public const string EhdtName = "ehdt";

        private DtmData _DtmData;
        /// <summary>
        /// Created once in the constructor, so messages from repeated Execute calls on the same
        /// instance accumulate in it.
        /// </summary>
        private readonly JsonResultPackageInfo _Result;
        private UipStorage _UipStorage;

        public CommandPackageInfo()
        {
            _DtmData = null;
            _Result = new JsonResultPackageInfo();
        }
        public override ProgramParameter CommandParameter => ProgramParameters.PackageInfo;

        public override CommandOutput Execute()
        {
            var exitCode = ExitCode.Success;

            _DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);
            var logMsg = new LogMessage(LogLevel.Info, IDtmError.Info, "Getting Package Info from " + CommandParameter.Value);
            _Result.messages.Add(logMsg);

            string package = CommandParameter.Value;
            bool bOk = File.Exists(package);
            if (!bOk)
            {
                logMsg = new LogMessage(LogLevel.Error, IDtmError.ErrorCollectingPackageLocations, "Package file not found");
                _Result.messages.Add(logMsg);
                return new JsonCommandOutput(_Result, ExitCode.Failure);
            }

            // The version read here is handed to the PackageParser constructor. A failure returns
            // before the package is parsed.
            bOk = EddGuidVersionHelper.GetEddGuidVersion(_DtmData.DataFolder, out int eddGuidVersion, out string errorMessage);
            if (!bOk)
            {
                logMsg = new LogMessage(LogLevel.Error, IDtmError.ErrorGettingEddGuidVersion, errorMessage);
                _Result.messages.Add(logMsg);
                return new JsonCommandOutput(_Result, ExitCode.Failure);
            }

            var parserLogger = new ParserLogger();
            var parser = new PackageParser(package, eddGuidVersion, parserLogger);
            var packageInfo = parser.ReadPackageContent();
            // The checks run in order, and only the first that applies is recorded: no content, an
            // invalid state, no device types in the catalog, or no devices. The last two share one
            // error code.
            if (packageInfo == null)
                SetResultAsFailed(package, IDtmError.CannotReadPackage, "Cannot read package");
            else if (packageInfo.PackageState != PackageState.Valid)
                SetResultAsFailed(package, IDtmError.PackageReadingErrorPackageNotValid);
            else if (packageInfo.Catalog.DeviceTypes.Count == 0)
                SetResultAsFailed(package, IDtmError.PackageDoesNotContainDeviceTypes);
            else if (packageInfo.Devices.Count == 0)
                SetResultAsFailed(package, IDtmError.PackageDoesNotContainDeviceTypes);
            else
            {
                // Only the first device and the first catalog device type feed the result; any
                // further entries are ignored.
                var device = packageInfo.Devices[0];
                var deviceType = packageInfo.Catalog.DeviceTypes[0];
                var communicationProtocol = PackageParser.FindSupportedCommunicationProtocol(deviceType.Interfaces);

                if (communicationProtocol == CommunicationProtocol.Unknown)
                {
                    SetResultAsFailed(package, IDtmError.CommunicationProtocolNotFound);
                }
                else
                {
                    var catalog = packageInfo.Catalog;

                    var jsonFiles = new JsonPackageInfo();

                    // Path.GetTempFileName returns a rooted path to a new empty file, so
                    // Path.Combine yields that same path. The file is deleted next so that a
                    // directory of the same name can be created in its place.
                    var sTempDir = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
                    try
                    {
                        jsonFiles.packageId = catalog.PackageId;
                        jsonFiles.packageVersion = catalog.Version;
                        jsonFiles.manufacturerName = catalog.ManufacturerName;
                        jsonFiles.manufacturerCode = device.ManufacturerCode.ToString();
                        jsonFiles.deviceTypeCode = device.DeviceTypeCode.ToString();
                        jsonFiles.deviceTypeCommunicationProtocol = communicationProtocol.ToString();

                        File.Delete(sTempDir);
                        Directory.CreateDirectory(sTempDir);

                        // On extraction failure the method returns at once. The finally block
                        // still removes the temporary folder, but on this path the parser messages
                        // are not added to the result.
                        bOk = PackageDecompressor.DecompressPackage(package, sTempDir, out errorMessage);
                        if (!bOk)
                        {
                            SetResultAsFailed(package, IDtmError.ErrorDeployingToCatalog, "Failed to extract the package" + Environment.NewLine + errorMessage);
                            return new JsonCommandOutput(_Result, ExitCode.Failure);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message;
                        if (ex.InnerException != null)
                            msg += Environment.NewLine + ex.InnerException.Message;
                        SetResultAsFailed(package, IDtmError.ErrorDeployingToCatalog, msg);
                    }
                    finally
                    {
                        Directory.Delete(sTempDir, true);
                    }

                    // Also reached after a caught exception, so the fields already filled are
                    // returned alongside the failure record.
                    _Result.packageInfo = jsonFiles;
                    _Result.messages.AddRange(parserLogger.Messages);
                }
            }

            // The exit code depends only on whether a failure record was set, not on the parser's
            // messages.
            if (_Result.failed != null)
                exitCode = ExitCode.Failure;
            return new JsonCommandOutput(_Result, exitCode);
        }

        /// <summary>
        /// Overwrites any earlier failure record, so only the latest call is kept. Without
        /// errorText, the error's own description is used as the details.
        /// </summary>
        private void SetResultAsFailed(string package, IDtmError error, string errorText = null)
        {
            JsonResultPackageInfo.JsonFailingDetails failed = new JsonResultPackageInfo.JsonFailingDetails()
            {
                package = package,
                errorId = (int)error.Id,
                errorDetails = errorText ?? error.description
            };
            _Result.failed = failed;
        }
    }
}
