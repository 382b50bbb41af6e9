/*
 * Upgrades an existing database file to the current format and seeds the database with product
 * packages and licenses. MigrateAsync runs Migrate on a worker thread. Migrate reads the stored
 * VERSION, chains the injected migration steps in ascending source-version order, then backs up
 * the file and writes the upgraded content into a freshly reset database, restoring the backup if
 * writing fails. With CopyResources set, it also applies default UIP settings and imports product
 * package files, the user package folder and official license files. Most service calls block on
 * tasks through Wait or Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Infrastructure.PackageManagement;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.Infrastructure.LightInject;


namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
  internal class MigrationService : IMigrationService
  {
    /// <summary>
    /// Name of the option row whose value ReadVersion parses as the database version.
    /// </summary>
    private const string OptionDbVersionOptionName = "VERSION";


    private readonly IServiceContainer _ServiceContainer;
    private readonly IDatabaseLocator _DatabaseLocator;
    private readonly IDataAccessService _DataAccessService;
    private readonly IPackageService _PackageService;
    private readonly ILicenseService _LicenseService;
    private readonly IPackagesLocator _PackagesLocator;
    private readonly IPackageConflictsService _PackageConflictsService;
    private readonly IUipService _UipService;
    private readonly IWildcardService _WildcardService;
    private readonly ILoggerFacade _LoggerFacade;



    public MigrationService(IServiceContainer serviceContainer, IDataAccessService dataAccessService, IDatabaseLocator databaseLocator, ILoggerFacade loggerFacade,
      IPackageService packageService, ILicenseService licenseService, IPackagesLocator productPackagesLocator, IPackageConflictsService packageConflictsService, 
      IUipService uipService, IWildcardService wildcardService)
    {
      _ServiceContainer = serviceContainer;
      _DatabaseLocator = databaseLocator;
      _DataAccessService = dataAccessService;
      _PackageService = packageService;
      _LicenseService = licenseService;
      _PackagesLocator = productPackagesLocator;
      _PackageConflictsService = packageConflictsService;
      _UipService = uipService;
      _WildcardService = wildcardService;
      _LoggerFacade = loggerFacade;
    }

    /// <summary>
    /// The elapsed time is logged on success and on failure. An exception is logged at Info level
    /// and rethrown, so the returned task faults.
    /// </summary>
    public Task MigrateAsync(MigrationActions migrationActions)
    {
      return Task.Run(() =>
      {
        _LoggerFacade.Info($"Migration started with options {migrationActions}");
        var stopwatch = Stopwatch.StartNew();
        try
        {
          Migrate(migrationActions);
        }
        catch (Exception e)
        {
          _LoggerFacade.Info("Exception during migration", e);
          throw;
        }
        finally
        {
          stopwatch.Stop();
          _LoggerFacade.Info($"Migration completed in {stopwatch.ElapsedMilliseconds} ms");
        }
      });
    }

    /// <summary>
    /// Imports with a source version of 0.0, so the version check in ImportPackageDirectories never
    /// skips the import. Every exception, including one from building the step list, is swallowed
    /// without logging.
    /// </summary>
    public void ImportDefaultPackagesAndLicenses()
    {
      try
      {
        var steps = _ServiceContainer.GetAllInstances<IMigrationServiceStep>();
        var sortedSteps = new SortedList<Version, IMigrationServiceStep>(new VersionComparer());
        foreach (var step in steps)
        {
          sortedSteps.Add(step.SourceDbVersion, step);
        }
        ImportPackageDirectories(new Version(0,0), sortedSteps);
        ImportOfficialLicense();
      }
      catch (Exception)
      {
      }
    }


    private void Migrate(MigrationActions migrationActions)
    {
      var dbExists = File.Exists(_DatabaseLocator.GetLocation());
      _LoggerFacade.Info($"Database existing is {dbExists}");

      var sortedSteps = GetMigrationSteps();

      // A missing file counts as version 0.0, and that value is also used later to decide whether
      // packages are imported.
      var migrateFromVersion = dbExists ? ReadVersion() : new Version(0,0);

      if (dbExists)
      {
        UpgradeDatabase(migrateFromVersion, sortedSteps);
      }
      else
      {
        // With no file to upgrade, the database is only reset and no step reads anything.
        _DataAccessService.DataBaseFacade.Reset();
      }
      if (migrationActions.HasFlag(MigrationActions.CopyResources))
      {
        _UipService.SetDefaultUipSettings();

        // Receives the version read before the upgrade, not the version that results from it.
        ImportPackageDirectories(migrateFromVersion, sortedSteps);
        ImportOfficialLicense();
      }
      _LoggerFacade.Info("Migration finished");
    }

    /// <summary>
    /// Steps are keyed by SourceDbVersion under VersionComparer, so Values enumerates them from the
    /// lowest to the highest major.minor. SortedList.Add throws ArgumentException when two steps
    /// compare equal.
    /// </summary>
    private SortedList<Version, IMigrationServiceStep> GetMigrationSteps()
    {
      var steps = _ServiceContainer.GetAllInstances<IMigrationServiceStep>();
      var sortedSteps = new SortedList<Version, IMigrationServiceStep>(new VersionComparer());
      foreach (var step in steps)
      {
        sortedSteps.Add(step.SourceDbVersion, step);
      }
      return sortedSteps;
    }

    /// <summary>
    /// A database without a VERSION row is taken as 1.0. Otherwise the first matching row is
    /// parsed, and Version.Parse throws on a malformed value.
    /// </summary>
    private Version ReadVersion()
    {
      Version version = null;
      _DataAccessService.DoInTransaction(() =>
      {
        var optionList = (List<ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option.Columns>)_DataAccessService.DataBaseFacade.OptionRepository.Find(columns => columns.OptionName == OptionDbVersionOptionName);
        if (optionList == null || !optionList.Any())
        {
          version = new Version(1, 0);
        }
        else
        {
          version = Version.Parse(optionList[0].OptionValue);
        }
      });
      return version;
    }

    /// <summary>
    /// Walks the sorted steps and runs only the step whose source equals the version reached so
    /// far, then moves to that step's target. For example, with stored version 1.3 and steps
    /// 1.3→1.4 and 1.4→2.0, the first step reads the file and upgrades it, the second upgrades that
    /// result, and 2.0 is reached. Steps whose source does not match are skipped.
    /// </summary>
    private void UpgradeDatabase(Version existingVersion, SortedList<Version, IMigrationServiceStep> sortedSteps)
    {
      var currentFromVersion = existingVersion;

      _LoggerFacade.Info($"The current version of the database is {currentFromVersion}");
      IDatabaseContent converter = null;

      foreach (var step in sortedSteps.Values)
      {
        // Closed before every step, skipped ones included, so that a step's own engine can open
        // the file.
        _DataAccessService.CloseConnection();
        if (step.SourceDbVersion != currentFromVersion)
        {
          continue;
        }

        // Only the first step that runs reads the file. Each later step receives the previous
        // step's output.
        if (step.SourceDbVersion == existingVersion)
        {
          _LoggerFacade.Info($"Reading database version {step.SourceDbVersion} ...");
          converter = step.ReadDatabase();
        }

        converter = step.Upgrade(converter);
        currentFromVersion = step.TargetDbVersion;
      }

      // Stays null when no step's source equals the stored version, and the database file is then
      // left untouched.
      if (converter != null)
      {
        WriteDatabase(converter);
      }
    }

    /// <summary>
    /// Packages are written first, then licenses, the wildcard license and the options, all into a
    /// freshly reset database, with the old file kept as a backup. If writing fails, the backup is
    /// moved back before the exception is rethrown.
    /// </summary>
    private void WriteDatabase(IDatabaseContent databaseContent)
    {
      var backupFile = PrepareNewDatabase();
      // The cast requires the last step that ran to produce DatabaseContentLatest; any other type
      // throws InvalidCastException.
      var databaseContentConverter = (DatabaseContentLatest)databaseContent;
      try
      {
        ImportPackages(databaseContentConverter);
        ImportLicenses(databaseContentConverter);
        RestoreWildcardLicense(databaseContentConverter);
        ImportOptions(databaseContentConverter);
      }
      catch (Exception e)
      {
        _LoggerFacade.Error("An exception occurred while writing the database.", e);
        RestoreOldDatabase(backupFile);
        throw;
      }
      finally
      {
        // After a restore, the backup path no longer exists, so the file is only deleted after a
        // successful write.
        DeleteBackupDatabase(backupFile);
      }
    }

    /// <summary>
    /// Carries the options of the old database (protection password, UIP settings, ...) into the new one; the new
    /// database keeps its own rows (its VERSION).
    /// </summary>
    private void ImportOptions(DatabaseContentLatest databaseContentConverter)
    {
      if (databaseContentConverter.Options == null)
        return;
      // Every option from the old database is added inside a single transaction.
      _DataAccessService.DoInTransaction(() =>
      {
        var options = _DataAccessService.DataBaseFacade.OptionRepository;
        foreach (var option in databaseContentConverter.Options)
        {
          // Options whose name already exists in the new database are skipped, so the new
          // database's VERSION row is kept.
          if (!options.Find(x => x.OptionName == option.OptionName, 1).Any())
            options.Add(option);
        }
      });
    }

    /// <summary>
    /// The wildcard license is assigned again by device type GUID, only when the old database
    /// recorded one.
    /// </summary>
    private void RestoreWildcardLicense(DatabaseContentLatest databaseContentConverter)
    {
      var wildcardLicenseEddGuid = databaseContentConverter.WildcardLicenseEddGuid;
      if (!string.IsNullOrEmpty(wildcardLicenseEddGuid))
      {
        _WildcardService.AssignWildcardLicense(wildcardLicenseEddGuid);
      }
    }

    /// <summary>
    /// Each license is imported one at a time with an empty file name and the New pre-import
    /// status. Its import date is then reset to the old value.
    /// </summary>
    private void ImportLicenses(DatabaseContentLatest databaseContentConverter)
    {
      foreach (var license in databaseContentConverter.Licenses)
      {
        var messages = new List<StatusMessage>();
        var licenseFileDetails = new LicenseFileDetails(String.Empty, license, LicensePreImportStatus.New, messages);
        _LicenseService.ImportLicensesAsync(licenseFileDetails).Wait();
        FixLicenseImportDate(databaseContentConverter, license);
      }
    }

    private void FixLicenseImportDate(DatabaseContentLatest databaseContentConverter, DtmLicenseV1 license)
    {
      // Every license row with the same Version and Published values gets the old import date.
      foreach (var contract in _DataAccessService.DataBaseFacade.LicenseRepository.Find(columns => columns.Version == license.Version && columns.Published == license.Published))
      {
        contract.Imported = databaseContentConverter.LicenseImportDate[license];
        _DataAccessService.DataBaseFacade.LicenseRepository.Update(contract);
      }
    }

    /// <summary>
    /// Packages are written one at a time, blocking, and each one's import date is restored. UIP
    /// restrictions are applied only after all packages are stored.
    /// </summary>
    private void ImportPackages(DatabaseContentLatest databaseContentConverter)
    {
      foreach (var pkg in databaseContentConverter.Packages)
      {
        _PackageService.WriteBralaTia(pkg).Wait();
        FixPackageImportDate(databaseContentConverter, pkg);
      }
      FixUipRestrictions(databaseContentConverter);
    }

    /// <summary>
    /// Every UIP row whose GUID matches a key gets that key's restriction flag. A null map is
    /// skipped.
    /// </summary>
    private void FixUipRestrictions(DatabaseContentLatest databaseContentConverter)
    {
      if (databaseContentConverter.UipRestrictions != null)
      {
        foreach (var uipRestriction in databaseContentConverter.UipRestrictions)
        {
          foreach (var uip in _DataAccessService.DataBaseFacade.UipRepository.Find(columns => columns.UipGuid == uipRestriction.Key))
          {
            uip.Restricted = uipRestriction.Value;
            _DataAccessService.DataBaseFacade.UipRepository.Update(uip);
          }
        }
      }
    }

    private void FixPackageImportDate(DatabaseContentLatest databaseContentConverter, PackageInfo packageInfo)
    {
      // Rows are matched by the package GUID and version from the package catalog.
      foreach (var package in _DataAccessService.DataBaseFacade.PackageRepository.Find(columns => columns.PackageGuid == packageInfo.Catalog.PackageId && columns.PackageVersion == packageInfo.Catalog.Version))
      {
        package.Imported = databaseContentConverter.PackageImportDate[packageInfo];
        _DataAccessService.DataBaseFacade.PackageRepository.Update(package);
      }
    }

    /// <summary>
    /// The connection is closed so that File.Move can rename the file. The backup name is the
    /// database path plus the current tick count and ".backup", which differs between calls. The
    /// facade is then reset so that writes go to a new database at the original path.
    /// </summary>
    private string PrepareNewDatabase()
    {
      _DataAccessService.CloseConnection();

      var dbFileName = _DatabaseLocator.GetLocation();
      var backupFile = dbFileName + "." + DateTime.Now.Ticks + ".backup";
      File.Move(dbFileName, backupFile);

      _DataAccessService.DataBaseFacade.Reset();
      _LoggerFacade.Info("Created backup database '" + backupFile + "'");
      return backupFile;
    }

    /// <summary>
    /// Deletes the partially written new file and moves the backup back to the original path. The
    /// connection is closed first so the file is not held open.
    /// </summary>
    private void RestoreOldDatabase(string backupFile)
    {
      _LoggerFacade.Info("Restoring backup database '" + backupFile + "'");
      _DataAccessService.CloseConnection();

      var dbFileName = _DatabaseLocator.GetLocation();
      File.Delete(dbFileName);
      File.Move(backupFile, dbFileName);
    }

    /// <summary>
    /// A failed delete is only logged, so a leftover backup does not change the migration's
    /// outcome.
    /// </summary>
    private void DeleteBackupDatabase(string backupFile)
    {
      try
      {
        if (File.Exists(backupFile))
        {
          File.Delete(backupFile);
        }
      }
      catch (Exception ex)
      {
        _LoggerFacade.Info("Exception trying to delete the backup database", ex);
      }
    }

    /// <summary>
    /// Only the step with the highest source version is checked. The import is skipped when the
    /// stored version is above that step's source version, or when the step has no
    /// ImportPackageDirectory.
    /// </summary>
    private void ImportPackageDirectories(Version existingVersion, SortedList<Version, IMigrationServiceStep> sortedSteps)
    {
      var lastStep = sortedSteps.Values.Last();

      _DataAccessService.CloseConnection();

      if (lastStep.SourceDbVersion < existingVersion)
      {
        _LoggerFacade.Info($"Omit import packages from version {lastStep.SourceDbVersion}");
        return;
      }

      if (String.IsNullOrEmpty(lastStep.ImportPackageDirectory))
      {
        _LoggerFacade.Warn($"Omit import packages from version {lastStep.SourceDbVersion} (ImportPackageDirectory not set)");
        return;
      }

      // A missing product folder only logs a warning. The user packages below are still imported.
      var packagesLocation = _PackagesLocator.GetProductPackagesLocation();
      if (!packagesLocation.Exists)
      {
        _LoggerFacade.Warn($"Omit import packages from version {lastStep.SourceDbVersion} (directory '{packagesLocation.FullName}' not found)");
      }

      if (packagesLocation.Exists)
      {
        _LoggerFacade.Info("Import packages from '" + packagesLocation.FullName + "'");
        try
        {
          var files = packagesLocation.GetFiles("*.fdix");
          _LoggerFacade.Info($"Found '{files.Length}' files");
          // Each *.fdix file is imported without a wildcard license. The success flag is ignored,
          // but any exception stops the loop and is rethrown.
          foreach (var file in files)
          {
            long _;
            Import(file.FullName, false, out _);
          }
        }
        catch (Exception ex)
        {
          _LoggerFacade.Error("Import packages from '" + packagesLocation.FullName + "' failed", ex);
          throw;
        }
      }

      ImportPreviousPackages();
    }

    /// <summary>
    /// Import or replace an existing package file.
    /// </summary>
    private bool Import(string path, bool assignWildcardLicense, out long id)
    {
      _LoggerFacade.Info("Import package " + path);
      var packageInfo = _PackageService.ReadPackageAsync(path).Result;
      var conflicts = _PackageConflictsService.FindConflicts(packageInfo, FindConflictsOptions.None);

      foreach (var fixableConflit in conflicts.Where(c => c is FixableConflict).OfType<FixableConflict>())
      {
        fixableConflit.ResolveState = TriState.True;
      }
      var arg = new StoreDeviceTypeArg
      {
        Package = packageInfo,
        DeviceType = packageInfo.Devices.First(),
        Conflicts = conflicts
      };
      var errors = new List<string>();
      var success = ImportDevice(arg, errors, out id);

      if (assignWildcardLicense)
      {
        _WildcardService.AssignWildcardLicense(arg.DeviceType.Id);
      }
      return success;
    }

    /// <summary>
    /// There are three outcomes. With critical conflicts, their details go to errors and the method
    /// returns false with an id of -1. With no fixable conflicts, it returns true with the stored
    /// device type's Id. Otherwise the fixable conflicts from the result are marked resolved and
    /// copied to arg, and the result's IsSuccess decides the return value and whether the id is
    /// set.
    /// </summary>
    private bool ImportDevice(StoreDeviceTypeArg arg, List<string> errors, out long id)
    {
      id = -1;

      var result = _PackageService.StoreDeviceTypeAsync(arg).Result;

      if (result.Conflicts.IsCriticalExists)
      {
        errors.AddRange(result.Conflicts.Where(c => c is CriticalConflict).Select(c => c.Details));
        id = -1;
        return false;
      }

      if (!result.Conflicts.IsFixableExists)
      {
        id = result.DeviceTypeObject.Id;
        return true;
      }

      foreach (var fixableConflit in result.Conflicts.Where(c => c is FixableConflict).OfType<FixableConflict>())
      {
        fixableConflit.ResolveState = TriState.True;
      }

      arg.Conflicts = result.Conflicts;
      var success = result.IsSuccess;
      if (success)
      {
        id = result.DeviceTypeObject.Id;
      }
      return success;
    }


    /// <summary>
    /// Import the old packages into a temporary folder and import them again renaming the file names to the database version.
    /// </summary>
    private void ImportPreviousPackages()
    {
      // Move the old package folder to another one in order to import packages without renaming file names.
      var packagesLocation = _PackagesLocator.GetUserPackagesLocation();
      // The user folder is moved aside so that re-imported files can be renamed back into it under
      // their new ids.
      var oldPackages = packagesLocation.FullName;

      if (!packagesLocation.Exists)
      {
        _LoggerFacade.Warn("Omit import packages from '" + oldPackages + "'. Folder not found.");
        return;
      }

      // A PrevPackages folder next to the user folder, left from an earlier run, is deleted first
      // so that Directory.Move can succeed.
      var tempFolder = Path.Combine(packagesLocation.Parent.FullName, @"PrevPackages");
      if (Directory.Exists(tempFolder))
      {
        Directory.Delete(tempFolder, true);
      }
      Directory.Move(oldPackages, tempFolder);

      _LoggerFacade.Info("Import packages from '" + tempFolder + "'");
      try
      {
        foreach (var file in new DirectoryInfo(tempFolder).ToSortedPackagesList())
        {
          long id;
          var imported = Import(file.FullName, true, out id);

          if (imported)
          {
            var filePath = file.FullName;
            int serialNumber;
            // A file named "<serial>.<rest>" is renamed to "<id>.<rest>" in the original folder.
            // For example, "7.device.fdix" imported with id 42 becomes "42.device.fdix". Files
            // without a serial prefix, and files that failed to import, stay in the temporary
            // folder.
            if (UserPackageComparer.GetSerialNumber(file.Name, out serialNumber))
            {
              var prefix = $"{serialNumber}.";
              var restOfFile = file.Name.Substring(prefix.Length, file.Name.Length - prefix.Length);
              var newFilePath = Path.Combine(oldPackages, $"{id}.{restOfFile}");

              // The original folder may be gone after the move, so it is recreated before the
              // first rename.
              if (!Directory.Exists(oldPackages))
              {
                Directory.CreateDirectory(oldPackages);
              }
              File.Move(filePath, newFilePath);
            }
          }
        }

        // Also removes every file that was not renamed. After an exception, the temporary folder
        // is kept and the exception is rethrown.
        Directory.Delete(tempFolder, true);
      }
      catch (Exception ex)
      {
        _LoggerFacade.Error("Import packages from '" + oldPackages + "' failed", ex);
        throw;
      }
    }

    /// <summary>
    /// Import of the official license files
    /// </summary>
    private void ImportOfficialLicense()
    {
      // License files come from the same product folder as the .fdix packages. Each *.idtml file
      // is extracted and imported, blocking. A missing folder only logs a warning, and any failure
      // is logged and rethrown, stopping the remaining files.
      var dmlicRepo = _PackagesLocator.GetProductPackagesLocation();

      _LoggerFacade.Info("Import licenses from '" + dmlicRepo.FullName + "'");
      try
      {
        if (!dmlicRepo.Exists)
        {
          _LoggerFacade.Warn("License not imported. path not found '" + dmlicRepo.FullName + "'");
          return;
        }

        foreach (var file in dmlicRepo.GetFiles("*.idtml"))
        {
          _LoggerFacade.Info("Importing license " + file.FullName + " ...");
          var licenseFileDetails = _LicenseService.ExtractLicenseFromFileAsync(file.FullName).Result;
          _LicenseService.ImportLicensesAsync(licenseFileDetails).Wait();
        }
      }
      catch (Exception ex)
      {
        _LoggerFacade.Error("Failed to import licenses from '" + dmlicRepo.FullName + "'", ex);
        throw;
      }
    }

    /// <summary>
    /// Orders versions by Major*1000+Minor, ignoring build and revision. For example, 1.3 gives
    /// 1003 and 2.0 gives 2000, so the result is negative and 1.3 sorts first. Likewise 1.3.1 and
    /// 1.3 compare equal. Null throws ArgumentException.
    /// </summary>
    private class VersionComparer : IComparer<Version>
    {
      public int Compare(Version x, Version y)
      {
        if (x == null || y == null)
        {
          throw new ArgumentException("The versions should not be null");
        }

        var versionX = x.Major * 1000 + x.Minor;
        var versionY = y.Major * 1000 + y.Minor;

        return versionX - versionY;
      }
    }
  }
}
