/*
 * Adds FDI package files to the local catalog and database. The path given to the command is
 * turned into a list of packages, and the EDD GUID version is read once for all of them. Each
 * package is then checked on its own: parser state, device types, FDI version and protocol. Its
 * package, device type, revision and UIP rows are written in one SQLite transaction, the package
 * is unpacked to a new deployment location, its UIPs are deployed, and the file is copied to user
 * packages. Execute sets _DtmData and _DbEngine, which the private helpers read, so those helpers
 * work only during Execute. Results gather in _Result as added devices, failures and log messages.
 */
namespace ZenbeFen.idtm.Commands {
  using ZenbeFen.FdiDtm.Common;
  using System;
  using System.Collections.Generic;
  using System.Data.SQLite;
  using System.Globalization;
  using System.IO;



  /// <summary>
  /// One instance gathers a single JsonResultAdd over every package handled in one Execute call.
  /// </summary>
  public class CommandAdd : Command {
    #region CONSTRUCTORS

    /// <summary>
    /// _DtmData stays null until Execute resolves it from the command options.
    /// </summary>
    public CommandAdd() {
      _DtmData = null;
      _Result = new JsonTypes.JsonResultAdd();
    }
    #endregion

    #region PROPERTIES

    /// <summary>
    /// Its Value is the package file or directory path, and its Options carry the DTM data path and
    /// the recursive flag.
    /// </summary>
    public override CLI.ProgramParameter CommandParameter => CLI.ProgramParameters.Add;

    #endregion

    #region METHODS

    /// <summary>
    /// Returns early, with nothing added, when no package paths were found or the EDD GUID version
    /// cannot be read. Otherwise every package is attempted, and a failure in one only appends to
    /// _Result.failed before the loop goes on.
    /// </summary>
    public override CommandOutput Execute() {

      _DtmData = CommandHelper.FindDtmDataPath(CommandParameter.Options);
      var recursive = CommandHelper.FindOptionRecursive(CommandParameter.Options);
      var packageLocations = GetPackagesLocationsRecursively(CommandParameter.Value, recursive);
      // An empty list comes from a directory with no .fdix files, or from a missing path, which
      // GetPackagesLocationsRecursively has already recorded as PathNotFound.
      if (packageLocations.Count == 0) {
        string text = string.Format(JsonTypes.idtmAppError.ErrorCollectingPackageLocations.description, "No packages to add");
        _Result.messages.Add(new JsonTypes.LogMessage(JsonTypes.LogLevel.Error, JsonTypes.idtmAppError.ErrorCollectingPackageLocations, text));
        return new JsonCommandOutput(_Result);
      }

      // Read once from the data folder and reused for parsing every package and for building each
      // device type GUID.
      bool success = EddGuidParser.EddGuidVersionHelper.GetEddGuidVersion(_DtmData.DataFolder, out var eddGuidVersion, out var eddGuidError);
      if (!success) {
        var logEntry = new JsonTypes.LogMessage(
            JsonTypes.LogLevel.Error, 
            JsonTypes.idtmAppError.ErrorGettingEddGuidVersion, 
            eddGuidError);
        _Result.messages.Add(logEntry);
        return new JsonCommandOutput(_Result);
      }

      // One logger is shared by every parser and every DbEngine created in the loop.
      var packageParseLog = new PackageManagement.ParserLogger();
      foreach (var packageLocation in packageLocations) {
        var packageParser = new PackageManagement.PackageParser(packageLocation, eddGuidVersion, packageParseLog);
        var packageInfo = packageParser.ReadPackageContent();

        if (packageInfo == null) {
          AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.CannotReadPackage, "Cannot read package");
          continue;
        }

        // The checks run in a fixed order: readable, valid state, at least one device type,
        // parsable FDI version, same major version, then a known protocol.
        if (packageInfo.PackageState != PackageManagement.PackageState.Valid) {
          AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.PackageReadingErrorPackageNotValid);
          continue;
        }

        if (packageInfo.Catalog.DeviceTypes.Count == 0) {
          AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.PackageDoesNotContainDeviceTypes);
          continue;
        }

        string packageFdi = packageInfo.Catalog.FdiVersionSupported;
        success = Version.TryParse(packageFdi, out var packageFdiVersion);
        if (!success) {
          AppendResultAsFailed(packageLocation, 
            JsonTypes.idtmAppError.CannotParseFdiTechnologyVersion, 
            string.Format(JsonTypes.idtmAppError.CannotParseFdiTechnologyVersion.description, packageFdi));
          continue;
        }
        // Only the major part must match. For example, package 1.3 passes against an idtm version
        // of 1.2, but package 2.0 fails against 1.2.
        var packageFdiMajorVersion = packageFdiVersion.Major;
        var idtmFdiMajorVersion = FdiTechnology.Version.Major;

        if (packageFdiMajorVersion != idtmFdiMajorVersion) {
          AppendResultAsFailed(packageLocation,
            JsonTypes.idtmAppError.UnsupportedFdiTechnologyVersionMajor,
            string.Format(
              JsonTypes.idtmAppError.UnsupportedFdiTechnologyVersionMajor.description,
              packageFdi,
              packageFdiMajorVersion,
              idtmFdiMajorVersion));
          continue;
        }

        // A newer version within the same major only warns. Package 1.3 against 1.2 logs a Warn
        // that names the package version, 1.0.0 and 1.2.
        if (packageFdiVersion > FdiTechnology.Version) {
          Version majorFdiVersionOnly = new Version(FdiTechnology.Version.Major, 0, 0);

          var warning = new JsonTypes.LogMessage(
            JsonTypes.LogLevel.Warn,
            JsonTypes.idtmAppError.UnsupportedFdiTechnologyVersion,
            packageFdi, 
            majorFdiVersionOnly, 
            FdiTechnology.Version);
          _Result.messages.Add(warning);
        }

        // Only the first device type is used; the count check above keeps this index in range.
        var device = packageInfo.Catalog.DeviceTypes[0];
        var communicationProtocol = PackageManagement.PackageParser.FindSupportedCommunicationProtocol(device.Interfaces);
        if (communicationProtocol == CommunicationProtocol.Unknown) {
          AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.CommunicationProtocolNotFound);
          continue;
        }

        // A fresh engine is made for each package and stored in _DbEngine so that AddToDatabase,
        // RemoveDeviceType and DeployUips can reach it.
        _DbEngine = new Database.DbEngine(packageParseLog);
        var deploymentLocation = CatalogManagement.LocationInfo.GetNewDeploymentLocation(_DtmData);
        SQLiteConnection connection = null;
        // Any exception from here on, whether from parsing, unpacking or the database, is caught
        // below and reported as ErrorDeployingToCatalog with the exception message.
        try {
          var deviceInfo = packageInfo.Devices[0];
          if (deviceInfo.DeviceRevisionVersions.Count == 0) {
            AppendResultAsFailed(
              packageLocation, 
              JsonTypes.idtmAppError.DeviceRevisionListIsEmpty, 
              JsonTypes.idtmAppError.DeviceRevisionListIsEmpty.description);
            continue;
          }

          // Each revision Version becomes a row holding its string form, for example 1.2.0 becomes
          // "1.2.0".
          List<Database.DbDeviceRevision> dbDeviceResisions = new List<Database.DbDeviceRevision>();
          foreach (Version version in deviceInfo.DeviceRevisionVersions) {
            var dbDeviceResivion = new Database.DbDeviceRevision() {
              DeviceRevision = version.ToString(),
              idDeviceType = -1,
            };
            dbDeviceResisions.Add(dbDeviceResivion);
          }

          // On failure the connection may be null; the finally block allows for that.
          success = Database.DbEngine.NewConnection(_DtmData.DbEngineSettings, out connection, out var database_error);
          if (!success) {
            AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.DatabaseError, database_error);
            continue;
          }

          // Device type, package and UIP rows all go through this transaction, which is committed
          // only after the package file has been copied to user packages.
          var transaction = connection.BeginTransaction();

          // Also returns false when the device type already exists and is rejected. The error text
          // then explains the version clash, and it is reported as DatabaseError.
          success = AddToDatabase(
              connection,
              packageInfo,
              dbDeviceResisions,
              deploymentLocation,
              communicationProtocol,
              eddGuidVersion,
              out var packageIdOut,
              out var deviceTypeGuid,
              out var idDeviceTypeOut,
              out database_error);
          if (!success) {
            transaction.Rollback();
            AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.DatabaseError, database_error);
            continue;
          }
          // If unpacking or UIP deployment fails, the transaction is rolled back first.
          // RemoveDeviceType is then called with the GUID upper-cased, matching how AddToDatabase
          // stores it, and its result is discarded.
          success = AddToFileSystemAndGetUipList(connection, packageLocation, deploymentLocation, out var uips);
          if (!success) {
            AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.ErrorDeployingToCatalog, "error deploying to catalog");
            var deviceGuidString = deviceTypeGuid.ToString().ToUpper(CultureInfo.InvariantCulture);
            transaction.Rollback();
            _ = _DbEngine.RemoveDeviceType(connection, deviceGuidString, packageIdOut, out database_error);

            continue;
          }

          bool uipsAdded = true;
          foreach (var uip in uips) {
            bool runtimeSupported;
            // Only these two runtime names are accepted. Any other UIP runtime stops the package
            // and rolls back all rows written so far in this transaction.
            switch (uip.Runtime) {
            case "FdiHtml1":
            case ".NET Framework CLR4":
              runtimeSupported = true;
              break;
            default:
              runtimeSupported = false;
              break;
            }

            if (!runtimeSupported) {
              AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.ErrorDeployingToCatalog, "Not supported UIP runtime detected " + uip.Runtime);
              transaction.Rollback();
              uipsAdded = false;
              break;
            }

            // Reads from the absolute path that ApplyDeployment set during DeployUips.
            var dotNetUipLanguage = PackageManagement.AssemblyInfoRetriever.GetInfo(uip.Assembly.AbsolutePath, uip.Runtime);

            var dbAssembly = new Database.DbAssembly() {
              AssemblyFilePath = uip.Assembly.RelativePath,
              AssemblyMajorVersion = dotNetUipLanguage.MajorVersion,
              AssemblyVersion = dotNetUipLanguage.Version,
              AssemblyName = dotNetUipLanguage.Name,
              AssemblyPublicKeyToken = dotNetUipLanguage.TokenHexString,
            };
            var dbUipInformation = new Database.DbUipInformation() {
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
              idAssembly = 0,
              idPackage = 0,
              idRuntime = 0,
            };

            // Links the UIP and assembly rows to the package id returned by AddToDatabase.
            success = _DbEngine.AddUipInformation(connection, dbUipInformation, dbAssembly, packageIdOut, out database_error);
            if (!success) {
              transaction.Rollback();
              AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.ErrorDeployingToCatalog, "Error writing UIP/Assembly information to database " + database_error);
              uipsAdded = false;
              break;
            }
          }

          // When this is false, a failure has already been appended and the transaction rolled
          // back.
          if (uipsAdded) {
            // On failure, AddToUserPackages has already recorded both a log message and a failed
            // entry.
            success = AddToUserPackages(packageLocation, idDeviceTypeOut);
            if (!success) {
              transaction.Rollback();
              // Only this package is rolled back; the loop goes on with the next package.
            }
            else {
              transaction.Commit();
              AppendResultAsSucceeded(packageLocation, deviceTypeGuid, communicationProtocol, packageInfo, deploymentLocation);
            }
          }
        }
        catch (Exception ee) {
          AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.ErrorDeployingToCatalog, ee.Message);
        }
        finally {
          // Runs for success, for each continue inside the try, and for exceptions.
          connection?.Dispose();
        }

        // Reached only when the body did not continue; a continue inside the try runs the finally
        // block but skips this append.
        _Result.messages.AddRange(packageParseLog.Messages);
      }

      return new JsonCommandOutput(_Result);
    }

    /// <summary>
    /// An existing file is accepted whatever its extension. A directory gives its own *.fdix files
    /// and, when recursive, those of every subdirectory. For a tree A/a.fdix and A/B/b.fdix this
    /// returns [A/a.fdix, A/B/b.fdix] when recursive and [A/a.fdix] when not. A missing path
    /// records PathNotFound and gives an empty list.
    /// </summary>
    private List<string> GetPackagesLocationsRecursively(string path, bool recursive) {
      List<string> packagesLocations = new List<string>();

      bool isFile = File.Exists(path);
      if (isFile) {
        packagesLocations.Add(path);
      }
      else {
        bool isDirectory = Directory.Exists(path);
        if (isDirectory) {
          var thisDirectoryFdix = Directory.GetFiles(path, "*.fdix");
          packagesLocations.AddRange(thisDirectoryFdix);
          if (recursive) {
            var innerDirectories = Directory.GetDirectories(path);
            foreach (var innerDirectory in innerDirectories) {
              var inDirectory = GetPackagesLocationsRecursively(innerDirectory, recursive);
              packagesLocations.AddRange(inDirectory);
            }
          }
        }
        else {
          string addNotExists = string.Format(JsonTypes.idtmAppError.PathNotFound.description, path);
          AppendResultAsFailed(path, JsonTypes.idtmAppError.PathNotFound, addNotExists);
        }
      }

      return packagesLocations;
    }

    /// <summary>
    /// Describes the first device of the package; revisions ["1","2","3"] are joined as "1,2,3",
    /// and a null list gives an empty string.
    /// </summary>
    private void AppendResultAsSucceeded(string packageLocation, EddGuid deviceTypeGuid, CommunicationProtocol communicationProtocol,
                                         PackageManagement.PackageInfo packageInfo, CatalogManagement.LocationInfo deploymentLocation) {
      var device = packageInfo.Devices[0];
      string deviceRevisionList = "";
      if (device.DeviceRevisions != null) {
        for (int i = 0; i < device.DeviceRevisions.Count; i++) {
          deviceRevisionList += device.DeviceRevisions[i];
          if (i < device.DeviceRevisions.Count - 1)
            deviceRevisionList += ",";
        }
      }
      JsonTypes.JsonDeviceType addedDevice = new JsonTypes.JsonDeviceType() {
        packageLocation = packageLocation,
        packageId = packageInfo.Catalog.PackageId,
        packageVersion = packageInfo.Catalog.Version,
        manufacturerName = packageInfo.ManufacturerName,
        manufacturerCode = device.ManufacturerCode.ToString(),
        deviceTypeGuid = deviceTypeGuid.ToString(),
        deviceTypeName = device.Name,
        deviceTypeCode = device.DeviceTypeCode.ToString(),
        deviceTypeCommunicationProtocols = communicationProtocol.ToString(),
        deviceTypeRevisionList = deviceRevisionList,
        deploymentLocation = deploymentLocation.LocationName,
      };
      _Result.added.Add(addedDevice);
    }

    /// <summary>
    /// When errorText is null, the error's own description is used as the details.
    /// </summary>
    private void AppendResultAsFailed(string package, JsonTypes.idtmAppError error, string errorText = null) {

      JsonTypes.JsonResultAdd.JsonFailingDetails failDetails = new JsonTypes.JsonResultAdd.JsonFailingDetails() {
        package = package,
        errorId = (int)error.Id,
        errorDetails = errorText ?? error.description,
      };

      _Result.failed.Add(failDetails);
    }

    /// <summary>
    /// Builds the device type GUID from the manufacturer code, device type code, EDD GUID version,
    /// protocol and package major version. An existing entry with that GUID is then upgraded,
    /// rejected or kept, and the new package and device type rows are inserted. idPackage and
    /// idDeviceType stay -1 unless AddDeviceType sets them, and deviceTypeGuid is assigned before
    /// any return.
    /// </summary>
    private bool AddToDatabase(SQLiteConnection connection,
                               PackageManagement.PackageInfo packageInfo,
                               List<Database.DbDeviceRevision> dbDeviceResisions,
                               CatalogManagement.LocationInfo deploymentLocation,
                               CommunicationProtocol communicationProtocol,
                               int eddGuidVersion,
                               out int idPackage,
                               out EddGuid deviceTypeGuid,
                               out int idDeviceType,
                               out string error) {
      error = null;
      idPackage = -1;
      idDeviceType = -1;

      var catalog = packageInfo.Catalog;
      var info = packageInfo.Devices[0];
      // Version.Parse throws on a malformed catalog version, and the exception reaches the catch
      // in Execute.
      int packageMajorVersion = Version.Parse(catalog.Version).Major;

      deviceTypeGuid = new EddGuid(info.ManufacturerCode, info.DeviceTypeCode, eddGuidVersion, EddGuidType.DeviceType, communicationProtocol, 1, packageMajorVersion);

      bool success;
      success = _DbEngine.CheckIfDeviceTypePresent(connection, deviceTypeGuid, out bool desivceTypeExisting);
      if (!success) {
        error = string.Format("error checking if device type {0} is present", deviceTypeGuid);
        return false;
      }

      // Reject returns false with the error text from CheckIfDeviceTypeUpgradeNeeded. Upgrade
      // first removes the old device type's files, UIPs and rows. Add falls through and inserts
      // the new package as well.
      if (desivceTypeExisting) {
        success = CheckIfDeviceTypeUpgradeNeeded(connection, deviceTypeGuid, catalog.Version, out var dbDeviceTypeExisting, out var packageUpgradeBehaviour, out error);
        if (!success) {
          error = string.Format("error checking if '{0}' needs to be updated failed", deviceTypeGuid);
          return false;
        }

        if (packageUpgradeBehaviour == PackageUpgradeBehaviour.Reject) {
          return false;
        }

        switch (packageUpgradeBehaviour) {
        case PackageUpgradeBehaviour.Upgrade:
          success = RemoveDeviceType(connection, dbDeviceTypeExisting, out error);
          if (!success) {
            error = string.Format("Error removing deviceType '{0}' ", deviceTypeGuid) + error;
            return false;
          }
          break;
        }
      }


      // With no interfaces, false is returned with an error text and no idPackage.
      if (info.CommunicationInterfaces == null || info.CommunicationInterfaces.Count == 0) {
        error = "Error getting communication interface";
        success = false;
      }
      else {
        // The package GUID is stored in upper case and the import time in local time.
        var dbPackage = new Database.DbPackage() {
          FdiTechVersion = catalog.FdiVersionSupported,
          PackageGuid = catalog.PackageId.ToUpperInvariant(),
          PackageVersion = catalog.Version,
          PackageMajorVersion = packageMajorVersion.ToString(),
          PackageFileName = Path.GetFileName(packageInfo.PackagePath),
          Imported = DateTime.Now,
          SignatureStatus = 0,
          CertificateStatus = 0,
        };
        var dbDeviceType = new Database.DbDeviceType() {
          ManufacturerCode = info.ManufacturerCode,
          ManufacturerName = packageInfo.ManufacturerName,
          ManufacturerContact = packageInfo.ManufacturerContact,
          ManufacturerUrl = packageInfo.ManufacturerUrl,
          DeviceTypeCode = info.DeviceTypeCode,
          DeviceTypeGuid = deviceTypeGuid.ToString().ToUpperInvariant(),
          DeviceTypeName = info.Name,
          DeviceTypeDate = info.Date,
          DeviceClassificationName = info.Classification,
          DeploymentLocation = deploymentLocation.LocationName,
          EddFilePath = info.EddFilePath,
          PackageVersion = catalog.Version,
          FdiTechVersion = catalog.FdiVersionSupported,
          PackageFileName = packageInfo.PackageFileName,
          LicenseSignature = null,
          NotMaintained = null,
          LicenseWildcardAssigned = null,
          LicenseWildcardCount = 0,
          idDeviceType = 0,
          idPackage = -1,
          PackageGuid = null,
          DeviceRevisions = null,
          CommunicationInterfaces = null,
          ProtocolName = null,
        };
        dbDeviceType.DeviceRevisions = dbDeviceResisions;
        var dbCommunicationInterfaces = new List<Database.DbCommunicationInterface>();
        foreach (var communicationInterface in info.CommunicationInterfaces) {
          var dbComIf = new Database.DbCommunicationInterface() {
            idDeviceType = -1,
            Name = communicationInterface.Profile,
            Version = communicationInterface.Version,

          };
          dbCommunicationInterfaces.Add(dbComIf);
        }

        // The protocol is passed as the byte value of its enum.
        success = _DbEngine.AddDeviceType(connection, dbPackage, dbDeviceType, (byte)communicationProtocol, dbCommunicationInterfaces, 
          out idPackage, out idDeviceType, out error);
      }
      return success;
    }

    /// <summary>
    /// Chooses Add, Upgrade or Reject for a device type that is already present. A stored major
    /// version that differs gives Add. With the same major, a newer package gives Upgrade, and an
    /// equal or older one gives Reject with an error text. For example, stored 2.1.0 with new 2.3.0
    /// gives Upgrade, new 2.1.0 gives Reject, and stored major "1" with new 2.0 gives Add.
    /// </summary>
    private bool CheckIfDeviceTypeUpgradeNeeded(SQLiteConnection connection, EddGuid deviceTypeGuid, string packageVersion, 
      out Database.DbDeviceType dbDeviceTypeExisting, out PackageUpgradeBehaviour packageUpgradeBehaviour, out string error) {

      packageUpgradeBehaviour = PackageUpgradeBehaviour.Add;
      error = null;

      bool success = _DbEngine.GetDeviceType(connection, deviceTypeGuid, out dbDeviceTypeExisting, out error);
      if (!success) {
        error = $"Error getting existing device type '{deviceTypeGuid}'";
        return success;
      }

      int packageIdExisting = dbDeviceTypeExisting.idPackage;
      success = _DbEngine.GetPackageByIdPackage(connection, packageIdExisting, out var dbPackageExisting, out error);
      if (!success || packageIdExisting == -1) {
        error = string.Format("Getting package Id of existing device '{0}' failed, + {1}", deviceTypeGuid, error);
        return success;
      }

      int packageMajorVersionDevice = Version.Parse(packageVersion).Major;
      // Compared as strings; AddToDatabase writes PackageMajorVersion as the integer's ToString,
      // so both sides use the same format.
      if (dbPackageExisting.PackageMajorVersion != packageMajorVersionDevice.ToString()) {
        packageUpgradeBehaviour = PackageUpgradeBehaviour.Add;
        return success;
      }

      Version versionExisting = new Version(dbPackageExisting.PackageVersion);
      Version versionPackage = new Version(packageVersion);

      if (versionPackage > versionExisting) {
        packageUpgradeBehaviour = PackageUpgradeBehaviour.Upgrade;
      }
      else {
        packageUpgradeBehaviour = PackageUpgradeBehaviour.Reject;
        error = string.Format(
          JsonTypes.idtmAppError.UpgradeFailedDeviceTypeAlreadyPresent.description,
          deviceTypeGuid, versionExisting, versionPackage, packageMajorVersionDevice);
      }

      return success;
    }

    /// <summary>
    /// Removes the device type's deployed files, then its UIP folders, then its database rows. The
    /// UIP GUID list is read before the rows are deleted at the end, since the list comes from the
    /// database.
    /// </summary>
    private bool RemoveDeviceType(SQLiteConnection connection, Database.DbDeviceType dbDeviceType, out string error) {
      bool success = false;
      error = null;

      JsonTypes.idtmAppError jsonTypes;
      success = CommandRemove.RemoveFromFileSystem(connection, _DtmData, _DbEngine, dbDeviceType, out jsonTypes, out var removeError);

      success = _DbEngine.GetUipGuidList(connection, dbDeviceType.DeviceTypeGuid, out List<string> uipList, out removeError);
      if (!success) {
        error = "Error getting of list of UIP";
        return success;
      }


      // With no UIPs, success keeps the value from the list lookup.
      if (uipList.Count > 0) {
        success = CommandRemove.RemoveUipsFromFileSystem(_DtmData, uipList, out jsonTypes, out removeError);
      }

      if (!success) {
        error = "Error Removing UIPs from file system";
        return success;
      }

      success = _DbEngine.RemoveDeviceType(connection, dbDeviceType.DeviceTypeGuid, dbDeviceType.idPackage, out error);
      return success;
    }

    /// <summary>
    /// Unpacks the whole package into the deployment path, parses the .uip files found there and
    /// deploys them. With no UIPs this returns true.
    /// </summary>
    private bool AddToFileSystemAndGetUipList(SQLiteConnection connection, string packageLocation, CatalogManagement.LocationInfo deploymentLocation, out List<CatalogManagement.DeviceTypeSet.Uip> uipList) {
      CatalogManagement.PackageDecompressor.DecompressPackage(packageLocation, deploymentLocation.LocationPath);

      bool success = true;

      uipList = GetPackageUips(deploymentLocation.LocationPath);
      if (uipList.Count > 0) {
        success = DeployUips(connection, uipList);
      }
      return success;
    }

    /// <summary>
    /// Only .uip files directly in the deployment folder are read, not those in subfolders.
    /// </summary>
    private List<CatalogManagement.DeviceTypeSet.Uip> GetPackageUips(string locationPath) {
      var uipList = new List<CatalogManagement.DeviceTypeSet.Uip>();

      var directory = new DirectoryInfo(locationPath);
      var uipFiles = directory.GetFiles("*.uip");
      foreach (var uipFile in uipFiles) {
        var uip = PackageManagement.PackageUipOperations.ParseUip(uipFile.FullName);
        uipList.Add(uip);
      }
      return uipList;
    }

    /// <summary>
    /// For each UIP, a stored UIP with the same id is replaced only when the package version is
    /// newer. For example, stored 1.0.0 and package 1.2.0 removes the old location and redeploys.
    /// An equal or older UIP is left as it is, and its assembly paths keep the values from parsing.
    /// A UIP with no stored row is always deployed. The returned value is that of the last
    /// GetUipInformation call.
    /// </summary>
    private bool DeployUips(SQLiteConnection connection, IEnumerable<CatalogManagement.DeviceTypeSet.Uip> uips) {
      bool success = true;
      // Created on the UIP storage folder of _DtmData, which Execute must already have set.
      _UipStorage = new CatalogManagement.UipStorage(_DtmData.UiPs);

      foreach (var uip in uips) {
        CatalogManagement.LocationInfo uipLocationInfo;
        success = _DbEngine.GetUipInformation(connection, uip.Id, out var dbUipInformation, out var error);

        if (dbUipInformation != null) {
          if (uip.Version > new Version(dbUipInformation.UipVersion)) {
            _UipStorage.RemoveLocation(uip.Id);
            uipLocationInfo = DeployUip(uip);
            ApplyDeployment(uip, uipLocationInfo);
          }
        }
        else {
          uipLocationInfo = DeployUip(uip);
          ApplyDeployment(uip, uipLocationInfo);
        }
      }
      return success;
    }

    /// <summary>
    /// Gets a new storage location and unpacks the UIP into it.
    /// </summary>
    private CatalogManagement.LocationInfo DeployUip(CatalogManagement.DeviceTypeSet.Uip uip) {
      var locationInfo = _UipStorage.GetNewLocation(uip);
      PackageManagement.PackageUipOperations.DecompressUip(uip, locationInfo.LocationPath);
      return locationInfo;
    }

    /// <summary>
    /// Looks for the assembly at the location's relative path, then inside a folder named after the
    /// assembly. For "Ui.dll" it tries X/Ui.dll, then X/Ui/Ui.dll. If it finds one, RelativePath
    /// becomes the location name joined with the path that matched, and AbsolutePath becomes the
    /// full path. If neither exists, both are set to null.
    /// </summary>
    private void ApplyDeployment(CatalogManagement.DeviceTypeSet.Uip uip, CatalogManagement.LocationInfo location) {
      string uipAssemblyRelativePath = uip.Assembly.RelativePath;
      string uipAssemblyLocation = Path.Combine(location.LocationPath, uipAssemblyRelativePath);

      if (!File.Exists(uipAssemblyLocation)) {
        uipAssemblyRelativePath = Path.Combine(Path.GetFileNameWithoutExtension(uip.Assembly.RelativePath), uip.Assembly.RelativePath);
        uipAssemblyLocation = Path.Combine(location.LocationPath, uipAssemblyRelativePath);
        if (!File.Exists(uipAssemblyLocation)) {
          uip.Assembly.RelativePath = null;
          uip.Assembly.AbsolutePath = null;
          return;
        }
      }

      var info = new CatalogManagement.LocationInfo() {
        LocationPath = uipAssemblyLocation,
        LocationName = Path.Combine(location.LocationName, uipAssemblyRelativePath),
      };

      uip.Assembly.RelativePath = info.LocationName;
      uip.Assembly.AbsolutePath = info.LocationPath;
    }

    private bool AddToUserPackages(string packageLocation, int idDeviceType) {
      try {
        string srcPackagePath = packageLocation;
        string destPackageFileName = Path.GetFileName(packageLocation);

        string destPackagePath = Path.Combine(_DtmData.UserPackages, string.Format("{0}.{1}", idDeviceType, destPackageFileName));
        File.Copy(srcPackagePath, destPackagePath, overwrite: true);
      }
      catch (Exception addUserPackageException) {
        string logErrorText = string.Format(JsonTypes.idtmAppError.FailedToAddPackageToUserPackages.description, addUserPackageException.Message);
        _Result.messages.Add(new JsonTypes.LogMessage(JsonTypes.LogLevel.Error, JsonTypes.idtmAppError.FailedToAddPackageToUserPackages, logErrorText));
        AppendResultAsFailed(packageLocation, JsonTypes.idtmAppError.FailedToAddPackageToUserPackages, logErrorText);
        return false;
      }
      return true;
    }
    #endregion

    #region FIELDS

    /// <summary>
    /// Set in Execute and read by the helper methods.
    /// </summary>
    private CatalogManagement.DtmData _DtmData;
    private JsonTypes.JsonResultAdd _Result;
    /// <summary>
    /// Replaced for each package in Execute.
    /// </summary>
    private Database.DbEngine _DbEngine;
    /// <summary>
    /// Created anew in each DeployUips call and used by DeployUip.
    /// </summary>
    private CatalogManagement.UipStorage _UipStorage;

    /// <summary>
    /// Set by CheckIfDeviceTypeUpgradeNeeded, where Add is both the starting value and the result
    /// for a different stored major version.
    /// </summary>
    private enum PackageUpgradeBehaviour {
      /// <summary>
      /// Package with different DeviceType GUID is added
      /// </summary>
      Add,
      /// <summary>
      /// Package with the same DeviceGuid and different version is added.
      /// Older Package is removed from idtm.
      /// </summary>
      Upgrade,
      /// <summary>
      /// Package with the same DeviceGuid and older version is added.
      /// Package is not added at all.
      /// </summary>
      Reject,
    }
    #endregion
  }
}
