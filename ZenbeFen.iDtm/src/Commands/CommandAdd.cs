/*
 * Adds device packages to a local catalog backed by a SQLite database and a set of folders.
 * Execute gathers package paths from a file or directory and reads the EDD GUID version and the
 * device type license once. Each package then goes through parsing and validation checks, database
 * rows written in one transaction per package, decompression into a new deployment location, UIP
 * deployment and UIP rows, and an optional copy into the user packages folder before commit.
 * _DbEngine and _UipStorage are replaced while the loop runs and are read by the private helpers.
 * Every outcome is collected in one JsonResultAdd whose failed list sets the exit code.
 */
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.CLI;
using ZenbeFen.iDtm.EddGuidParser;
using ZenbeFen.iDtm.JsonTypes;
using ZenbeFen.iDtm.PackageManagement;
using ZenbeFen.FdiDtm.Common;
using System;
using System.IO;
using System.Data.SQLite;
using System.Collections.Generic;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.Database.DbTypes;
using System.Linq;

namespace ZenbeFen.iDtm.Commands
{
    /// <summary>
    /// The result object is created once in the constructor and never reset, so every Execute call
    /// on the same instance appends to the same added, failed and messages lists.
    /// </summary>
    public class CommandAdd : Command
    {
        /// <summary>
        /// Stays null until Execute fills it from the options. The helpers read its data folder,
        /// product settings, database settings, UiPs and UserPackages paths, so none of them can
        /// run before Execute sets it.
        /// </summary>
        DtmData _DtmData;
        private readonly JsonResultAdd _Result;
        /// <summary>
        /// A new instance is created for each package in Execute before any database call.
        /// AddToDatabase, CheckIfDeviceTypeUpgradeNeeded, RemoveDeviceType and DeployUips all use
        /// whichever instance is current.
        /// </summary>
        private DbEngine _DbEngine;

        /// <summary>
        /// Created by DeployUips over the UiPs folder. The UIP loop in Execute also calls it to
        /// remove a UIP location after a database write fails.
        /// </summary>
        private UipStorage _UipStorage;

        public CommandAdd()
        {
            _DtmData = null;
            _Result = new JsonResultAdd();
        }

        public override ProgramParameter CommandParameter => ProgramParameters.Add;

        /// <summary>
        /// Three early checks stop the whole command with Failure: no package locations, no EDD
        /// GUID version, and an unreadable license. After them, a problem with one package only
        /// adds a failed entry and the loop moves on to the next package.
        /// </summary>
        public override CommandOutput Execute()
        {
            ExitCode exitCode = ExitCode.Success;
            _DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);
            bool recursive = CommandHelper.FindOptionRecursive(CommandParameter.Options);
            // When set, a package is committed without being copied into the UserPackages folder.
            bool no_user = CommandHelper.IsAnyOptionSet(CommandParameter.Options, "no-user");

            LogMessage resultMessage = new LogMessage(LogLevel.Info, IDtmError.Info, $"Adding from {CommandParameter.Value}");
            _Result.messages.Add(resultMessage);

            // A path that is neither a file nor a directory adds a PathNotFound failed entry and
            // returns an empty list. That then also produces the "No packages to add" message and
            // the Failure exit below.
            List<string> locations = GetPackagesLocationsRecursively(CommandParameter.Value, recursive);
            if (locations.Count == 0)
            {
                resultMessage = new LogMessage(
                    LogLevel.Error,
                    IDtmError.ErrorCollectingPackageLocations,
                    $"No packages to add"
                );
                _Result.messages.Add(resultMessage);
                return new JsonCommandOutput(_Result, ExitCode.Failure);
            }

            // The version is read once from the data folder. It is used by every package's parser
            // and in both EDD GUIDs built for each package.
            bool success = EddGuidVersionHelper.GetEddGuidVersion(
                _DtmData.DataFolder,
                out int eddGuidVersion,
                out string errorMessage
            );
            if (!success)
            {
                resultMessage = new LogMessage(
                    LogLevel.Error,
                    IDtmError.ErrorGettingEddGuidVersion,
                    errorMessage
                );
                _Result.messages.Add(resultMessage);
                return new JsonCommandOutput(_Result, ExitCode.Failure);
            }


            // The license is parsed once and checked for each package further down. On failure the
            // message carries the product settings path together with the exception text.
            if (!TryGetDeviceTypeLicense(_DtmData.ProductSettings, out var license, out errorMessage))
            {
                resultMessage = new LogMessage(
                    LogLevel.Error,
                    IDtmError.ErrorParsingProductSettings,
                    _DtmData.ProductSettings,
                    errorMessage
                );
                _Result.messages.Add(resultMessage);
                return new JsonCommandOutput(_Result, ExitCode.Failure);
            }

            // One logger is shared by every parser and by each per-package DbEngine. Its messages
            // are copied into the result only at the bottom of the loop body.
            var logger = new ParserLogger();


            // The checks run in a fixed order: readable, valid state, device types present,
            // protocol supported, licensed, FDI version parseable, same major version. Each failed
            // check records the package as failed and skips to the next package before any
            // database work.
            foreach (string packageLocation in locations)
            {

                PackageParser packageParser = new PackageParser(packageLocation, eddGuidVersion, logger);
                PackageInfo packageInfo = packageParser.ReadPackageContent();

                if (packageInfo == null)
                {
                    AppendResultAsFailed(packageLocation, IDtmError.CannotReadPackage, "Cannot read package");
                    continue;
                }
                if (packageInfo.PackageState != PackageState.Valid)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.PackageReadingErrorPackageNotValid
                    );
                    continue;
                }
                // Both the catalog device type list and the device list must be non-empty, because
                // the first entry of each is read below.
                if (packageInfo.Catalog.DeviceTypes.Count == 0)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.PackageDoesNotContainDeviceTypes
                    );
                    continue;
                }
                if (packageInfo.Devices.Count == 0)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.PackageDoesNotContainDeviceTypes
                    );
                    continue;
                }
                // Only the first device and the first catalog device type are used. Any further
                // entries in a package are ignored here.
                DeviceTypeSet.DeviceType device = packageInfo.Devices[0];
                DeviceType deviceType = packageInfo.Catalog.DeviceTypes[0];
                CommunicationProtocol communicationProtocol =
                    PackageParser.FindSupportedCommunicationProtocol(
                        deviceType.Interfaces
                    );

                // The protocol comes from the catalog device type's interfaces. Unknown means none
                // of them is a supported protocol.
                if (communicationProtocol == CommunicationProtocol.Unknown)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.CommunicationProtocolNotFound
                    );
                    continue;
                }

                // This GUID only feeds the license check. AddToDatabase builds the stored device
                // type GUID again with two extra arguments, 1 and the package major version.
                var eddGuid = new EddGuid(
                    device.ManufacturerCode,
                    device.DeviceTypeCode,
                    eddGuidVersion,
                    EddGuidType.TechnologySpecific,
                    communicationProtocol);

                var deviceTypeIsLicensed = license.IsLicensed(eddGuid);
                if (!deviceTypeIsLicensed)
                {
                    // The license error text is built from the description template, filled with
                    // protocol, manufacturer code and device type code.
                    errorMessage = string.Format(
                        IDtmError.DeviceTypeNotLicensed.description,
                        communicationProtocol,
                        device.ManufacturerCode,
                        device.DeviceTypeCode
                    );
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.DeviceTypeNotLicensed,
                        errorMessage
                    );
                    continue;
                }

                // get Fdi Tech version
                string fdiTechnologyVersion = packageInfo.Catalog.FdiVersionSupported;
                // Version.TryParse needs at least two parts. For example, "1.2" parses, while "1"
                // fails and records CannotParseFdiTechnologyVersion.
                success = Version.TryParse(fdiTechnologyVersion, out Version packageVersion);
                if (!success)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.CannotParseFdiTechnologyVersion,
                        string.Format(IDtmError.CannotParseFdiTechnologyVersion.description, fdiTechnologyVersion)
                    );
                    continue;
                }

                // Only the major part must match. With a DTM version of 1.3, a package declaring
                // 2.0 is rejected here, while 1.4 passes on to the warning below.
                var dtmMajorVersion = FdiTechnology.Version.Major;
                var packageMajorsVersion = packageVersion.Major;
                if (packageMajorsVersion != dtmMajorVersion)
                {
                    AppendResultAsFailed(
                        packageLocation,
                        IDtmError.UnsupportedFdiTechnologyVersionMajor,
                        string.Format(
                            IDtmError.UnsupportedFdiTechnologyVersionMajor.description,
                            fdiTechnologyVersion,
                            packageVersion.Major,
                            dtmMajorVersion
                        )
                    );
                    continue;
                }

                // A newer minor or build version does not block the package; it only adds a
                // warning. For example, 1.4 > 1.3 logs the package version, the major-only DTM
                // version 1.0.0 and the full DTM version.
                if (packageVersion > FdiTechnology.Version)
                {
                    var dtmVersionMajor = new Version(FdiTechnology.Version.Major, 0, 0);
                    var dtmVersionFull = FdiTechnology.Version;
                    resultMessage = new LogMessage(
                        LogLevel.Warn,
                        IDtmError.UnsupportedFdiTechnologyVersion,
                        fdiTechnologyVersion,
                        dtmVersionMajor,
                        dtmVersionFull
                    );
                    _Result.messages.Add(resultMessage);
                }

                // A fresh engine for each package, sharing the loop's logger.
                _DbEngine = new DbEngine(logger);

                // The location is taken before any database work. Its name is stored in the device
                // type row and its path receives the decompressed package.
                LocationInfo deploymentLocation = LocationInfo.GetNewDeploymentLocation(_DtmData);
                int idPackage;
                int idDeviceType;
                EddGuid deviceTypeGuid;

                // Declared outside the try so the finally block can dispose it. That block also
                // runs for each continue inside the try, including the one before the connection
                // is opened, where it is still null.
                SQLiteConnection connection = null;
                try
                {
                    // read device revision and UIPs
                    if (device.DeviceRevisionVersions.Count == 0)
                    {
                        // The revision list is checked before a connection exists. Leaving here
                        // records a failure without opening or rolling back anything.
                        AppendResultAsFailed(packageLocation,
                                    IDtmError.DeviceRevisionListIsEmpty,
                                    IDtmError.DeviceRevisionListIsEmpty.description
                        );
                        continue;
                    }
                    // Each revision and supported UIP gets -1 as its device type id. They are
                    // handed to AddToDatabase, which attaches them to the device type row it
                    // inserts.
                    List<DbDeviceRevision> dbDeviceResisions = new List<DbDeviceRevision>();
                    foreach (Version deviceRevision in device.DeviceRevisionVersions)
                    {
                        DbDeviceRevision deviceResision = new DbDeviceRevision
                        {
                            DeviceRevision = deviceRevision.ToString(),
                            idDeviceType = -1
                        };
                        dbDeviceResisions.Add(deviceResision);
                    }

                    // The boolean Optional flag is stored as the integer 1 or 0.
                    List<DbSupportedUip> dbSupportedUips = device.SupportedUips.Select((x) =>
                    {
                        return new DbSupportedUip()
                        {
                            idDeviceType = -1,
                            Name = x.Name,
                            Optional = x.Optional ? 1 : 0,
                            UipGuid = x.UipGuid,
                            Version = x.Version
                        };
                    }).ToList();

                    // One connection is opened per package and closed in the finally block.
                    success = DbEngine.NewConnection(_DtmData.DbEngineSettings, out connection, out errorMessage);
                    if (!success)
                    {
                        AppendResultAsFailed(packageLocation,
                                    IDtmError.DatabaseError,
                                    errorMessage
                        );
                        continue;
                    }
                    // A single transaction covers the package, device type, document and UIP rows
                    // of this package. It is committed only after every later step, including the
                    // optional user-package copy, has succeeded.
                    SQLiteTransaction transaction = connection.BeginTransaction();

                    // database operations
                    success = AddToDatabase(connection,
                                                    packageInfo,
                                                    dbDeviceResisions,
                                                    dbSupportedUips,
                                                    deploymentLocation,
                                                    communicationProtocol,
                                                    eddGuidVersion,
                                                    out idPackage,
                                                    out deviceTypeGuid,
                                                    out idDeviceType,
                                                    out errorMessage);
                    if (!success)
                    {
                        transaction.Rollback();
                        AppendResultAsFailed(packageLocation,
                                                        IDtmError.DatabaseError,
                                                        errorMessage
                        );
                        continue;
                    }

                    // add to Device directory, decompress, deploy UIPs
                    success = AddToFileSystemAndGetUipList(connection, packageLocation, deploymentLocation, out List<DeviceTypeSet.Uip> uipList, out errorMessage);
                    if (!success)
                    {
                        AppendResultAsFailed(packageLocation,
                                                            IDtmError.ErrorDeployingToCatalog,
                                                            "Error deploying to catalog" + Environment.NewLine + errorMessage
                        );
                        // The upper-case GUID string is the same form AddToDatabase stores as the
                        // device type key. After the rollback, RemoveDeviceType is called with it
                        // and idPackage, and its result is ignored.
                        string deviceTypeDirectory = deviceTypeGuid.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                        transaction.Rollback();
                        _DbEngine.RemoveDeviceType(connection, deviceTypeDirectory, idPackage, out _);
                        continue;
                    }

                    bool normalDeployedRuntimes = true;
                    foreach (DeviceTypeSet.Uip uip in uipList)
                    {
                        // Only these two runtime names are accepted, compared exactly and
                        // case-sensitively. The first other runtime stops the loop, rolls back,
                        // and leaves the package with neither a commit nor an added entry.
                        if (uip.Runtime != "FdiHtml1" && uip.Runtime != ".NET Framework CLR4")
                        {
                            AppendResultAsFailed(packageLocation,
                                                            IDtmError.ErrorDeployingToCatalog,
                                                            "Not supported UIP runtime detected " + uip.Runtime
                            );
                            transaction.Rollback();
                            normalDeployedRuntimes = false;
                            break;
                        }

                        // add UIP to Database
                        AssemblyInfoRetriever.FdiAssemblyInfo fdiAssemblyInfo = AssemblyInfoRetriever.GetInfo(uip.Assembly.AbsolutePath, uip.Runtime);

                        DbAssembly assemblyInfo = new DbAssembly()
                        {
                            AssemblyFilePath = uip.Assembly.RelativePath,
                            AssemblyMajorVersion = fdiAssemblyInfo.MajorVersion,
                            AssemblyVersion = fdiAssemblyInfo.Version,
                            AssemblyName = fdiAssemblyInfo.Name,
                            AssemblyPublicKeyToken = fdiAssemblyInfo.TokenHexString
                        };

                        // The major version is stored as text. For example, UIP version 2.1.0
                        // gives UipMajorVersion "2".
                        DbUipInformation uipInformation = new DbUipInformation
                        {
                            UipGuid = uip.Id,
                            UipSystemLabel = uip.SystemLabel,
                            UipStyle = uip.Style,
                            UipVersion = uip.Version.ToString(),
                            UipMajorVersion = uip.Version.Major.ToString(),
                            FdiTechVersion = uip.FdiVersionSupported.ToString(),
                            CpuArchitecture = uip.CpuInformation,
                            AssemblyFilePath = uip.Assembly.RelativePath,
                            RuntimeName = uip.Runtime,
                            Information = uip.Information,

                            // not used in this version
                            idAssembly = 0,
                            idPackage = 0,
                            idRuntime = 0
                        };

                        // The UIP and assembly rows are linked to the package row created by
                        // AddToDatabase through idPackage.
                        success = _DbEngine.AddUipInformation(connection, uipInformation, assemblyInfo, idPackage, out errorMessage);

                        if (!success)
                        {
                            transaction.Rollback();
                            // The UIP's deployed location is removed by its id before the failure
                            // is recorded.
                            _UipStorage.RemoveLocation(uip.Id);
                            AppendResultAsFailed(packageLocation,
                                                            IDtmError.ErrorDeployingToCatalog,
                                                            "Error writing UIP/Assembly information to database " + errorMessage
                            );
                            normalDeployedRuntimes = false;
                            break;
                        }
                    }

                    // False means a failed entry was already added and the transaction rolled
                    // back. In that case both the commit and the added entry are skipped.
                    if (normalDeployedRuntimes)
                    {
                        // copy package file to UserPackages
                        if (!no_user)
                        {
                            // Runs inside the transaction, so a copy failure rolls back this
                            // package's database rows. AddToUserPackages records the failure
                            // itself.
                            success = AddToUserPackages(packageLocation, idDeviceType);
                            if (!success)
                            {
                                transaction.Rollback();
                                // Only this package is rolled back; the loop goes on with the next
                                // package. The finally block still disposes the connection, but the
                                // logger messages gathered for this package are not appended.
                                continue;
                            }
                        }

                        transaction.Commit();

                        // Only committed packages reach the added list. The registry flag at the
                        // end depends on that list.
                        AppendResultAsSucceeded(packageLocation, deviceTypeGuid, communicationProtocol, packageInfo, deploymentLocation, fdiTechnologyVersion);
                    }

                }
                catch (Exception ex)
                {
                    // An exception from any step, such as a malformed version string or a file
                    // error, becomes a failed entry. Its text is the exception message plus, after
                    // a line break, the message of one inner exception level.
                    string exceptionMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        exceptionMessage += Environment.NewLine + ex.InnerException.Message;
                    }
                    AppendResultAsFailed(packageLocation,
                                            IDtmError.ErrorDeployingToCatalog,
                                            exceptionMessage
                        );
                }
                finally
                {
                    // Runs on every exit from the try, including the continue statements inside
                    // it.
                    connection?.Dispose();
                }

                // Reached only when the try ends without a continue: on success, after a runtime
                // or UIP-row failure, or after an exception. Packages rejected earlier never add
                // the logger's messages here.
                _Result.messages.AddRange(logger.Messages);
                continue;
            }

            // The catalog modification flag is set only when at least one package was added in
            // this run.
            if (_Result.added.Count > 0)
            {
                RegistryHelper.SetCatalogModificationFlag();
            }
            // Any failed entry makes the whole command fail, even when other packages were added.
            if (_Result.failed.Count > 0)
            {
                exitCode = ExitCode.Failure;
            }
            return new JsonCommandOutput(_Result, exitCode);
        }

        /// <summary>
        /// Any exception while reading the settings file or parsing its license field is turned
        /// into false plus the exception message, with license set to null.
        /// </summary>
        private static bool TryGetDeviceTypeLicense(string productSettingsPath, out DeviceTypeLicense license, out string error)
        {
            try
            {
                ProductSettings productSettings = ProductSettings.FromFile(productSettingsPath);
                license = DeviceTypeLicenseParser.Parse(productSettings.DeviceTypeLicense);
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                license = null;
                return false;
            }
        }

        /// <summary>
        /// An existing file is returned as the only location whatever its extension. For a
        /// directory, only *.fdix files in it are taken, and subdirectories are searched as well
        /// when recursive is set. Recursive calls only receive existing directories, so
        /// PathNotFound can come only from the starting path.
        /// </summary>
        List<string> GetPackagesLocationsRecursively(string path, bool recursive)
        {
            var locations = new List<string>();
            bool success = File.Exists(path);
            if (success)
            {
                locations.Add(path);
            }
            else
            {
                success = Directory.Exists(path);
                if (success)
                {
                    string[] files = Directory.GetFiles(path, "*.fdix");
                    locations.AddRange(files);
                    if (recursive)
                    {
                        string[] directories = Directory.GetDirectories(path);
                        foreach (string directory in directories)
                        {
                            List<string> subLocations = GetPackagesLocationsRecursively(directory, recursive);
                            locations.AddRange(subLocations);
                        }
                    }
                }
                else
                {
                    string messageValue = string.Format(IDtmError.PathNotFound.description, path);
                    AppendResultAsFailed(path, IDtmError.PathNotFound, messageValue);
                }
            }
            return locations;
        }

        /// <summary>
        /// Revisions are joined with commas and no spaces. For example, ["1","2","3"] becomes
        /// "1,2,3", and a null list gives an empty string.
        /// </summary>
        private void AppendResultAsSucceeded(
            string packageLocation,
            EddGuid deviceTypeGuid,
            CommunicationProtocol communicationProtocol,
            PackageInfo packageInfo,
            LocationInfo deploymentLocation,
            string fdiTechnologyVersion)
        {
            var device = packageInfo.Devices[0];
            string deviceRevisions = "";
            if (device.DeviceRevisions != null)
            {
                for (int i = 0; i < device.DeviceRevisions.Count; i++)
                {
                    deviceRevisions += device.DeviceRevisions[i];
                    if (i < device.DeviceRevisions.Count - 1)
                        deviceRevisions += ",";
                }
            }
            var jsonDeviceType = new JsonDeviceType
            {
                packageLocation = packageLocation,
                packageId = packageInfo.Catalog.PackageId,
                packageVersion = packageInfo.Catalog.Version,
                manufacturerName = packageInfo.ManufacturerName,
                manufacturerCode = device.ManufacturerCode.ToString(),
                deviceTypeGuid = deviceTypeGuid.ToString(),
                deviceTypeName = device.Name,
                deviceTypeCode = device.DeviceTypeCode.ToString(),
                deviceTypeCommunicationProtocols = communicationProtocol.ToString(),
                deviceTypeRevisionList = deviceRevisions,
                deploymentLocation = deploymentLocation.LocationName,
                fdiTechnologyVersion = fdiTechnologyVersion
            };
            _Result.added.Add(jsonDeviceType);
        }

        /// <summary>
        /// When errorText is null, the error's own description becomes the details. The numeric id
        /// is stored as an int.
        /// </summary>
        private void AppendResultAsFailed(string package, IDtmError error, string errorText = null)
        {
            var failing = new JsonResultAdd.JsonFailingDetails
            {
                package = package,
                errorId = (int)error.Id,
                errorDetails = errorText ?? error.description
            };
            _Result.failed.Add(failing);
        }

        /// <summary>
        /// Builds the stored device type GUID and, if that GUID already exists, decides between
        /// Add, Upgrade and Reject. Upgrade removes the old device type first; Reject returns false
        /// with the text from CheckIfDeviceTypeUpgradeNeeded. It then inserts the package, device
        /// type, interfaces and documents. idPackage and idDeviceType stay -1 unless AddDeviceType
        /// sets them.
        /// </summary>
        private bool AddToDatabase(SQLiteConnection connection,
                                    PackageInfo packageInfo,
                                    List<DbDeviceRevision> dbDeviceResisions,
                                    List<DbSupportedUip> dbSupportedUips,
                                    LocationInfo deploymentLocation,
                                    CommunicationProtocol communicationProtocol,
                                    int eddGuidVersion,
                                    out int idPackage,
                                    out EddGuid deviceTypeGuid,
                                    out int idDeviceType,
                                    out string error)
        {
            error = null;


            idPackage = -1;
            idDeviceType = -1;

            var catalog = packageInfo.Catalog;
            var device = packageInfo.Devices[0];
            // Version.Parse throws on a malformed catalog version, and Execute's catch records
            // that. For example, "2.1.0" gives major 2.
            var packageMajorsVersion = Version.Parse(catalog.Version).Major;
            deviceTypeGuid = new EddGuid(device.ManufacturerCode,
                                                    device.DeviceTypeCode,
                                                    eddGuidVersion,
                                                    EddGuidType.TechnologySpecific,
                                                    communicationProtocol,
                                                    1,
                                                    packageMajorsVersion);



            var success = _DbEngine.CheckIfDeviceTypePresent(connection, deviceTypeGuid, out bool deviceTypeExists);
            if (!success)
            {
                // success stays false and the else branch is skipped, so control reaches the end
                // label with this message.
                error = $"error checking if device type {deviceTypeGuid} is present";
            }
            else
            {
                if (deviceTypeExists)
                {
                    // check if upgrade needed
                    success = CheckIfDeviceTypeUpgradeNeeded(
                                        connection,
                                        deviceTypeGuid,
                                        catalog.Version,
                                        out DbDeviceType dbDeviceTypeExisting,
                                        out PackageUpgradeBehaviour packageUpgradeBehaviour,
                                        out error);


                    if (!success)
                    {
                        error = $"error checking if '{deviceTypeGuid}' needs to be updated failed";
                        goto end;
                    }

                    // The error text for a rejected package was already set by
                    // CheckIfDeviceTypeUpgradeNeeded.
                    if (packageUpgradeBehaviour == PackageUpgradeBehaviour.Reject)
                    {
                        success = false;
                        goto end;
                    }
                    if (packageUpgradeBehaviour == PackageUpgradeBehaviour.Upgrade)
                    {
                        // delete before
                        success = RemoveDeviceType(connection, dbDeviceTypeExisting, out error);
                        if (!success)
                        {
                            error = $"Error removing deviceType '{deviceTypeGuid}' " + error;
                            goto end;
                        }
                    }
                }

                // At least one communication interface is required. In the Upgrade case this check
                // runs after the old device type has already been removed.
                if (device.CommunicationInterfaces == null || device.CommunicationInterfaces.Count == 0)
                {
                    error = "Error getting communication interface";
                    success = false;
                    goto end;
                }

                // The package GUID is stored in upper case and the import time in local time. Both
                // status fields start at 0. The file name here comes from PackagePath, while the
                // device type row below uses PackageFileName.
                DbPackage dbPackage = new DbPackage
                {
                    FdiTechVersion = catalog.FdiVersionSupported,
                    PackageGuid = catalog.PackageId.ToUpperInvariant(),
                    PackageVersion = catalog.Version,
                    PackageMajorVersion = packageMajorsVersion.ToString(),
                    PackageFileName = Path.GetFileName(packageInfo.PackagePath),
                    Imported = DateTime.Now,
                    SignatureStatus = 0,
                    CertificateStatus = 0
                };

                // DeviceTypeGuid is stored in upper case. That is the same key form Execute passes
                // to RemoveDeviceType after a file-system failure.
                DbDeviceType dbDeviceType = new DbDeviceType
                {
                    ManufacturerCode = device.ManufacturerCode,
                    ManufacturerName = packageInfo.ManufacturerName,
                    ManufacturerContact = packageInfo.ManufacturerContact,
                    ManufacturerUrl = packageInfo.ManufacturerUrl,
                    DeviceTypeCode = device.DeviceTypeCode,
                    DeviceTypeGuid = deviceTypeGuid.ToString().ToUpperInvariant(),
                    DeviceTypeName = device.Name,
                    DeviceTypeDate = device.Date,
                    DeviceClassificationName = device.Classification,
                    DeploymentLocation = deploymentLocation.LocationName,
                    EddFilePath = device.EddFilePath,

                    PackageVersion = catalog.Version,
                    FdiTechVersion = catalog.FdiVersionSupported,
                    PackageFileName = packageInfo.PackageFileName,

                    // to be set on connection
                    idDeviceType = 0,
                    idPackage = -1,
                    PackageGuid = null,
                    DeviceRevisions = null,
                    CommunicationInterfaces = null,
                    ProtocolName = null
                };
                // The revision and supported UIP lists built in Execute are attached here, after
                // the initializer.
                dbDeviceType.DeviceRevisions = dbDeviceResisions;
                dbDeviceType.SupportedUips = dbSupportedUips;

                // Each device communication interface becomes one row holding its profile and
                // version, with a placeholder device type id.
                var interfaces = new List<DbCommunicationInterface>();
                foreach (DeviceTypeSet.CommunicationInterface description in device.CommunicationInterfaces)
                {
                    var @interface = new DbCommunicationInterface
                    {
                        idDeviceType = -1,
                        Name = description.Profile,
                        Version = description.Version
                    };
                    interfaces.Add(@interface);
                }
                // A failed AddDeviceType returns at once, before any document is added.
                success = _DbEngine.AddDeviceType(connection, dbPackage, dbDeviceType, (int)communicationProtocol, interfaces, out idPackage, out idDeviceType, out error);
                if (!success)
                {
                    goto end;
                }

                // Null documents and document types that do not parse are skipped silently; the
                // parse ignores case. A leading "/" is removed, so "/docs/manual.pdf" is stored as
                // "docs/manual.pdf". The first failed AddDocument stops the loop and returns false
                // with its error.
                for (int i = 0; i < device.Documents.Count; i++)
                {
                    var document = device.Documents[i];
                    if (document == null)
                        continue;

                    bool typeParseSuccess = Enum.TryParse(document.DocumentType, true, out DocumentType documentType);
                    if (!typeParseSuccess)
                    {
                        continue;
                    }
                    var dbDocument = new DbDocument
                    {
                        idDocument = -1,
                        idPackage = idPackage,
                        idDocumentType = (int)documentType,
                        DocumentGuid = document.Id,
                        DocumentFilePath = document.FileName.StartsWith("/") ? document.FileName.Remove(0, 1) : document.FileName,
                        DocumentSource = (int)document.DocumentSource
                    };
                    success = _DbEngine.AddDocument(connection, dbDocument, idPackage, out error);
                    if (!success)
                    {
                        break;
                    }
                }
            }
        // The single exit point. success and error keep whatever the last step set.
        end:
            return success;
        }

        /// <summary>
        /// Starts with Add and looks up the existing device type and its package. A different
        /// stored major version keeps Add. A higher new version gives Upgrade, and an equal or
        /// lower one gives Reject with a formatted error. For example, stored 1.2.0 and new 1.3.0
        /// gives Upgrade, stored 1.3.0 and new 1.3.0 gives Reject, and new 2.0.0 gives Add. Reject
        /// still returns true.
        /// </summary>
        private bool CheckIfDeviceTypeUpgradeNeeded(
                SQLiteConnection connection,
                EddGuid deviceTypeGuid,
                string packageVersion,
                out DbDeviceType dbDeviceTypeExisting,
                out PackageUpgradeBehaviour packageUpgradeBehaviour,
                out string error)
        {
            packageUpgradeBehaviour = PackageUpgradeBehaviour.Add;
            error = null;

            bool success = _DbEngine.GetDeviceType(
                                connection,
                                deviceTypeGuid,
                                out dbDeviceTypeExisting,
                                out error);
            if (!success)
            {
                error = $"Error getting existing device type '{deviceTypeGuid}'";
                goto end;
            }

            var packageId = dbDeviceTypeExisting.idPackage;

            success = _DbEngine.GetPackageByIdPackage(connection, packageId, out var dbPackageExisting, out error);
            // A package id of -1 counts as failure even when the lookup call itself succeeded.
            if (!success || packageId == -1)
            {
                error = $"Getting package Id of existing device '{deviceTypeGuid}' failed, + {error}";
                goto end;
            }
            var packageMajorsVersion = Version.Parse(packageVersion).Major;
            // Majors are compared as strings, for example the stored "1" against the "1" from new
            // version 1.4.0.
            if (dbPackageExisting.PackageMajorVersion != packageMajorsVersion.ToString())
            {
                // different major version in use, it is allowed to add to database
                packageUpgradeBehaviour = PackageUpgradeBehaviour.Add;
                goto end;
            }

            // upgrade if version is higher. Rejects on lower and equal version
            var oldPackageVersion = new Version(dbPackageExisting.PackageVersion);
            // new Version throws on malformed text. Versions compare part by part, and a missing
            // part counts as lower, so a new "1.3.0" against a stored "1.3" gives Upgrade.
            var newPackageVersion = new Version(packageVersion);
            if (newPackageVersion > oldPackageVersion)
            {
                packageUpgradeBehaviour = PackageUpgradeBehaviour.Upgrade;
                goto end;
            }

            packageUpgradeBehaviour = PackageUpgradeBehaviour.Reject;
            error = string.Format(
                IDtmError.UpgradeFailedDeviceTypeAlreadyPresent.description,
                deviceTypeGuid,
                oldPackageVersion,
                newPackageVersion,
                packageMajorsVersion
            );
        end:
            return success;
        }

        /// <summary>
        /// Removes the device type's files, reads and removes its UIPs, and finally removes its
        /// database rows, in that order. The result of the first file removal is overwritten. The
        /// value returned is that of the UIP lookup, the UIP removal, or the final row removal.
        /// </summary>
        private bool RemoveDeviceType(SQLiteConnection connection, DbDeviceType dbDeviceType, out string error)
        {
            var success = false;
            error = null;
            success = CommandRemove.RemoveFromFileSystem(connection, _DtmData, _DbEngine, dbDeviceType, out _, out var errorMessage);
            if (!success)
            {
                // disregardded 
            }

            // get all UIPs Installed
            success = _DbEngine.GetUipsForDeviceType(connection, dbDeviceType.DeviceTypeGuid, out var dbUips, out errorMessage);
            if (!success)
            {
                error = "Error getting of list of UIP";
                goto end;
            }
            // With no UIPs, success keeps the lookup's true value, so the check below passes.
            if (dbUips.Count > 0)
            {
                // delete  UIPs
                success = CommandRemove.RemoveUipsFromFileSystem(_DtmData, dbUips, out _, out errorMessage);
            }
            if (!success)
            {
                error = "Error Removing UIPs from file system";
                goto end;
            }

            success = _DbEngine.RemoveDeviceType(connection, dbDeviceType.DeviceTypeGuid, dbDeviceType.idPackage, out error);
            if (!success)
            {
                // Disregarded. If does not exits, doeas not mater, hat we try to remove
            }
        end:
            return success;
        }

        /// <summary>
        /// Parses only the .uip files directly in the location folder, not in subfolders. It stops
        /// at the first file that fails to parse; the list keeps the UIPs parsed before it. A
        /// folder with no .uip files returns true and an empty list.
        /// </summary>
        private bool GetPackageUips(string locationPath, out List<DeviceTypeSet.Uip> uipList, out string error)
        {
            bool success = true;
            error = null;
            uipList = new List<DeviceTypeSet.Uip>();

            DirectoryInfo directoryInfo = new DirectoryInfo(locationPath);
            FileInfo[] fileInfos = directoryInfo.GetFiles("*.uip");
            foreach (FileInfo fileInfo in fileInfos)
            {
                success = PackageUipOperations.ParseUip(fileInfo.FullName, out var uip, out error);
                if (!success)
                {
                    break;
                }
                uipList.Add(uip);
            }

            return success;
        }

        /// <summary>
        /// The copy is named from the device type id and the original file name. For example, id 42
        /// and "Sensor.fdix" gives "42.Sensor.fdix", and an existing file of that name is
        /// overwritten. On failure it adds both a log message and a failed entry before returning
        /// false.
        /// </summary>
        private bool AddToUserPackages(string packageLocation, int idDeviceType)
        {
            try
            {
                var sourceFile = packageLocation;
                var fileName = Path.GetFileName(packageLocation);
                var newFileName = Path.Combine(
                        _DtmData.UserPackages,
                        $"{idDeviceType}.{fileName}");
                File.Copy(sourceFile, newFileName, overwrite: true);
            }
            catch (Exception e)
            {
                string exceptionMessage = string.Format(
                                    IDtmError.FailedToAddPackageToUserPackages.description,
                                    e.Message);

                LogMessage message = new LogMessage(LogLevel.Error,
                                    IDtmError.FailedToAddPackageToUserPackages,
                                    exceptionMessage);
                _Result.messages.Add(message);
                AppendResultAsFailed(
                    packageLocation,
                    IDtmError.FailedToAddPackageToUserPackages,
                    exceptionMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs three steps in order, decompress, parse UIPs and deploy UIPs, and stops at the
        /// first failure with that step's error. uipList always starts as an empty list, so the
        /// caller can loop over it on any result.
        /// </summary>
        private bool AddToFileSystemAndGetUipList(
                                SQLiteConnection connection,
                                string packageLocation,
                                LocationInfo deploymentLocation,
                                out List<DeviceTypeSet.Uip> uipList,
                                out string error)
        {
            uipList = new List<DeviceTypeSet.Uip>();
            var success = PackageDecompressor.DecompressPackage(packageLocation, deploymentLocation.LocationPath, out error);
            if (!success)
            {
                goto end;
            }

            success = GetPackageUips(deploymentLocation.LocationPath, out uipList, out error);
            if (!success)
            {
                goto end;
            }

            // Deploy UIPs
            if (uipList.Count > 0)
            {
                success = DeployUips(connection, uipList, out error);
                if (!success)
                {
                    goto end;
                }
            }

        end:
            return success;
        }

        /// <summary>
        /// For each UIP, the database is asked whether the same id and version is already deployed.
        /// A known variant only has its assembly paths pointed at a storage location without
        /// decompressing. A new one is decompressed and its start file resolved. If resolving
        /// fails, every location deployed in this call is removed by UIP id.
        /// </summary>
        private bool DeployUips(SQLiteConnection connection, IEnumerable<DeviceTypeSet.Uip> uips, out string error)
        {
            bool success = true;
            error = null;
            _UipStorage = new UipStorage(_DtmData.UiPs);

            List<string> uipLocations = new List<string>();
            foreach (DeviceTypeSet.Uip uip in uips)
            {
                // Check if UIP variant has already been deployed
                success = _DbEngine.GetUipInformationWithSpecificVersion(
                                    connection,
                                    uip.Id,
                                    uip.Version.ToString(),
                                    out var uipInformation,
                                    out error);

                // For an already deployed variant, the relative path is prefixed with the location
                // name and the absolute path with the location path. Nothing is decompressed and
                // the UIP is not added to the removal list.
                if (uipInformation != null)
                {
                    LocationInfo location = _UipStorage.GetNewLocation(uip);
                    uip.Assembly.AbsolutePath = Path.Combine(location.LocationPath, uip.Assembly.RelativePath);
                    uip.Assembly.RelativePath = Path.Combine(location.LocationName, uip.Assembly.RelativePath);
                    continue;
                }

                var locationInfo = DeployUip(uip);
                // The id is recorded before ApplyDeployment, so a failing UIP's own location is
                // also removed.
                uipLocations.Add(uip.Id);
                success = ApplyDeployment(uip, locationInfo, out error);

                if (!success)
                {
                    foreach (string uipLocation in uipLocations)
                    {
                        _UipStorage.RemoveLocation(uipLocation);
                    }
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Takes a new storage location for the UIP and decompresses the UIP into it. The location
        /// is returned so ApplyDeployment can resolve the start file inside it.
        /// </summary>
        private LocationInfo DeployUip(DeviceTypeSet.Uip uip)
        {
            LocationInfo locationInfo = _UipStorage.GetNewLocation(uip);
            PackageUipOperations.DecompressUip(uip, locationInfo.LocationPath);
            return locationInfo;
        }

        /// <summary>
        /// Looks for the start file first directly under the location and then in a subfolder named
        /// after the file. For example, "Ui.dll" is also looked for as "Ui/Ui.dll". When found,
        /// RelativePath becomes the location name joined with the path found, and AbsolutePath the
        /// full path. Otherwise both are set to null, the error explains the missing file, and
        /// false is returned.
        /// </summary>
        private bool ApplyDeployment(DeviceTypeSet.Uip uip, LocationInfo location, out string error)
        {
            error = null;
            string mainFileRelativePath = uip.Assembly.RelativePath;
            string mainFileAbsolutePath = Path.Combine(location.LocationPath, mainFileRelativePath);
            bool exists = File.Exists(mainFileAbsolutePath);

            if (!exists)
            {
                // try nested
                string moreNested = Path.Combine(location.LocationPath, Path.GetFileNameWithoutExtension(mainFileRelativePath), mainFileRelativePath);
                exists = File.Exists(moreNested);
                if (exists)
                {
                    mainFileAbsolutePath = moreNested;
                    mainFileRelativePath = Path.Combine(Path.GetFileNameWithoutExtension(mainFileRelativePath), mainFileRelativePath);
                }
                else
                {
                    error = "File specified as start element '" + mainFileRelativePath + "' not found."
                                  + Environment.NewLine
                                  +$"Check uipatalog.xml element UipCatalog-->ListOfUipVariants-->UipVariant--><StartElementName>{mainFileRelativePath}<StartElementName>"
                                  + Environment.NewLine
                                  +$"Ensure that UIP contains file '{mainFileRelativePath}'";
                    uip.Assembly.RelativePath = null;
                    uip.Assembly.AbsolutePath = null;
                }
            }
            if (exists)
            {
                LocationInfo mainFileLocation = new LocationInfo
                {
                    LocationPath = mainFileAbsolutePath,
                    LocationName = Path.Combine(location.LocationName, mainFileRelativePath)
                };
                uip.Assembly.RelativePath = mainFileLocation.LocationName;
                uip.Assembly.AbsolutePath = mainFileLocation.LocationPath;
            }
            return exists;
        }

        /// <summary>
        /// Set by CheckIfDeviceTypeUpgradeNeeded and acted on in AddToDatabase: Add inserts beside
        /// the existing device type, Upgrade removes it first, and Reject stops the package.
        /// </summary>
        private enum PackageUpgradeBehaviour
        {
            Add,     // separate databases
            Upgrade, // only one package, replace allowed
            Reject   // no action
        }
    }
}
