/*
 * Writes and restores a backup package: an OPC package holding one zip part per source (the
 * database file, the UIP repository folder and the catalog folder), each linked by a package
 * relationship whose type is the entry type name. Save writes session info options into the live
 * database before zipping it, then removes them or puts the old values back. Restore checks the
 * package version and saves the current state to a temporary inner backup. It then deletes the
 * current files, extracts the package, and on error or cancel rebuilds the state from the inner
 * backup. _Password, _ResultCode, _Notificator and _BackupResultErrorDetails are instance state
 * shared by every step and reset when each operation starts.
 */
#region Using Directives

using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.FileSystemHelpers;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Infrastructure.Notifications;
using ZenbeFen.DtmManager.Infrastructure.Validators;
using ZenbeFen.DtmManager.Interfaces;
using Columns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option.Columns;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;

#endregion

namespace ZenbeFen.DtmManager.Solutions.Services
{
  internal class BackupService : IBackupService
  {
    #region Nested Types

    /// <summary>
    /// Temporary copy of the current state taken before a restore: a temp file plus a random
    /// GUID-string password held as a SecureString, used to encrypt that copy.
    /// </summary>
    private class InnerBackup
    {
      #region Fields
      private readonly ILoggerFacade _Logger;
      #endregion Fields

      #region Constructors

      public InnerBackup(ILoggerFacade logger)
      {
        _Logger = logger;

        // GetTempFileName creates an empty file; SaveInternal later opens it with FileMode.Create
        // and overwrites it.
        FileName = Path.GetTempFileName();
        var password = Guid.NewGuid().ToString();

        Password = new SecureString();
        foreach (var item in password)
        {
          Password.AppendChar(item);
        }
      }

      #endregion Constructors

      #region Properties

      public string FileName { get; }

      public SecureString Password { get; }

      #endregion Properties

      #region Methods

      public void Remove()
      {
        _Logger.TryDelete(FileName);
      }
      #endregion Methods
    }

    /// <summary>
    /// One session option row written during save; OldValue and RestoreOldValue record a row that
    /// already existed so it can be put back afterwards.
    /// </summary>
    private class Info
    {
      #region Properties
      public string Name { get; set; }

      public string Value { get; set; }

      public string OldValue { get; set; }

      public bool RestoreOldValue { get; set; }
      #endregion //Properties
    }
    #endregion //NestedTypes

    #region Constants
    /// <summary>
    /// The {0} placeholder is filled in TryClean with a newline followed by the paths that could
    /// not be deleted.
    /// </summary>
    private static readonly string NoBackupPossibleFilesInUse = LocalizationHelper.L("Cannot restore session. No changes are made. Files are in use {0}");
    #endregion //Constants

    #region Fields

    /// <summary>
    /// Written into the package properties and into SESSION_VERSION; ValidatePackage rejects
    /// packages whose major version is higher than this one.
    /// </summary>
    private static readonly Version BackupVersion = new Version(1, 0, 0);

    private readonly IDatabaseLocator _DbLocator;
    private readonly IUipService _UipService;
    private readonly IPasswordCrypter _Crypter;
    private readonly IUipRepositoryLocator _UipRepositoryLocator;
    private readonly ICatalogLocator _CatalogLocator;
    private readonly IDataAccessService _DataAccessService;
    private readonly ISupportedInfoService _SupportedInfoService;
    private readonly IMigrationService _MigrationService;
    private readonly ILoggerFacade _Logger;

    private INotificator _Notificator;
    /// <summary>
    /// Null means zips are written unencrypted and read without a password; CreateBackup and
    /// RestoreInnerBackup swap it temporarily and then restore it.
    /// </summary>
    private SecureString _Password;
    /// <summary>
    /// Flag set that starts as Success; SetError clears Success, so every later step guarded by
    /// HasFlag(Success) is skipped.
    /// </summary>
    private BackupResultCodes _ResultCode;
    private string _BackupResultErrorDetails;
    #endregion Fields

    #region Constructors
    public BackupService(
      IDatabaseLocator dbLocator,
      IUipService uipService,
      IPasswordCrypter crypter,
      IUipRepositoryLocator uipRepositoryLocator,
      ICatalogLocator catalogLocator,
      IDataAccessService dataAccessService,
      ISupportedInfoService supportedInfoService,
      IMigrationService migrationService,
      ILoggerFacade logger)
    {
      _DbLocator = dbLocator;
      _UipService = uipService;
      _Crypter = crypter;
      _UipRepositoryLocator = uipRepositoryLocator;
      _CatalogLocator = catalogLocator;
      _DataAccessService = dataAccessService;
      _SupportedInfoService = supportedInfoService;
      _MigrationService = migrationService;
      _Logger = logger;
      _BackupResultErrorDetails = null;
    }

    #endregion Constructors

    #region Methods

    #region Save
    /// <summary>
    /// Runs the synchronous Save on a thread-pool thread.
    /// </summary>
    public Task<BackupResult> SaveAsync(string packagePath, IProgress<BackupProgressItem> progress)
    {
      return Task.Run(() => Save(packagePath, progress));
    }

    private BackupResult Save(string packagePath, IProgress<BackupProgressItem> progress)
    {
      _Password = null;
      _ResultCode = BackupResultCodes.Success;

      // If a DTM_MANAGER_PASSWORD option exists, its decrypted value becomes the zip password;
      // without it the backup is unencrypted.
      var passwordItem = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == "DTM_MANAGER_PASSWORD", 1).FirstOrDefault();
      if (passwordItem != null)
      {
        _Password = _Crypter.Decrypt(passwordItem.OptionValue);
      }

      SaveInternal(packagePath, progress);

      // The path is returned even when SaveInternal deleted the package because of an error.
      return new BackupResult(_ResultCode, packagePath, null);
    }

    /// <summary>
    /// Order matters: the info rows are added before the database is zipped so the copy contains
    /// them, and removed afterwards whether or not zipping succeeded. Each later step runs only
    /// while Success is still set.
    /// </summary>
    private void SaveInternal(string packagePath, IProgress<BackupProgressItem> progress)
    {
      using (var package = Package.Open(packagePath, FileMode.Create))
      {
        package.PackageProperties.Version = BackupVersion.ToString();

        // ToList keeps one set of Info objects, so the OldValue that AddInfoToCurrentDb fills in
        // reaches RemoveInfoFromCurrentDb; enumerating the iterator again would create fresh
        // objects without it.
        var infos = GetInfo().ToList();
        AddInfoToCurrentDb(infos);

        if (_ResultCode.HasFlag(BackupResultCodes.Success))
        {
          SaveDatabase(package, progress);
        }

        RemoveInfoFromCurrentDb(infos);

        if (_ResultCode.HasFlag(BackupResultCodes.Success))
        {
          SaveUipsStorage(package, progress);
        }

        if (_ResultCode.HasFlag(BackupResultCodes.Success))
        {
          SaveBralaTiasStorage(package, progress);
        }

        if (_ResultCode.HasFlag(BackupResultCodes.Success))
        {
          ReportDatabaseRecordsCount(progress);
        }
      }

      // Deletes the partly written package after the using block has closed it.
      if (_ResultCode.HasFlag(BackupResultCodes.Error))
      {
        _Logger.TryDelete(packagePath);
      }
    }

    /// <summary>
    /// Iterator, so every enumeration builds new objects; SESSION_CREATED is the current UTC time
    /// formatted with the invariant culture.
    /// </summary>
    private IEnumerable<Info> GetInfo()
    {
      yield return new Info() { Name = "SESSION_VERSION", Value = BackupVersion.ToString() };
      yield return new Info() { Name = "SESSION_FDI_TECHNOLOGY_VERSION", Value = _SupportedInfoService.GetSupportedFdiTechnologyVersion().ToString() };
      yield return new Info() { Name = "SESSION_MANAGER_VERSION", Value = _SupportedInfoService.GetManagerVersion().ToString() };
      yield return new Info() { Name = "SESSION_CREATED", Value = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture) };
    }

    /// <summary>
    /// In one transaction, deletes each session row and re-adds the previous value where one
    /// existed before the save. Any exception sets Fail_DbError.
    /// </summary>
    private void RemoveInfoFromCurrentDb(IEnumerable<Info> infos)
    {
      try
      {
        _DataAccessService.DoInTransaction(
            delegate
            {
              foreach (var info in infos)
              {
                var dbInfo = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == info.Name, 1).FirstOrDefault();
                if (dbInfo != null)
                {
                  _DataAccessService.DataBaseFacade.OptionRepository.Remove(dbInfo);
                  if (info.RestoreOldValue)
                  {
                    _DataAccessService.DataBaseFacade.OptionRepository.Add(new Columns
                    {
                      OptionName = info.Name,
                      OptionValue = info.OldValue
                    });
                  }
                }
              }
            });
      }
      catch
      {
        SetError(BackupResultCodes.Fail_DbError);
      }
    }

    /// <summary>
    /// For each info: if a row exists, its value is remembered and the row is removed, then the
    /// same object is re-added with the new value; otherwise a new row is added. Any exception sets
    /// Fail_DbError, which skips SaveDatabase.
    /// </summary>
    private void AddInfoToCurrentDb(IEnumerable<Info> infos)
    {
      try
      {
        _DataAccessService.DoInTransaction(
            delegate
            {
              foreach (var info in infos)
              {
                var dbInfo = _DataAccessService.DataBaseFacade.OptionRepository.Find(x => x.OptionName == info.Name, 1).FirstOrDefault();
                if (dbInfo != null)
                {
                  info.OldValue = dbInfo.OptionValue;
                  info.RestoreOldValue = true;

                  _DataAccessService.DataBaseFacade.OptionRepository.Remove(dbInfo);
                }
                else
                {
                  dbInfo = new Columns();
                }

                dbInfo.OptionName = info.Name;
                dbInfo.OptionValue = info.Value;

                _DataAccessService.DataBaseFacade.OptionRepository.Add(dbInfo);
              }
            });
      }
      catch
      {
        SetError(BackupResultCodes.Fail_DbError);
      }
    }

    /// <summary>
    /// Reports 0 and then the number of top-level entries saved from the catalog folder; if the
    /// folder is missing, only the 0 is reported and no part is added.
    /// </summary>
    private void SaveBralaTiasStorage(Package package, IProgress<BackupProgressItem> progress)
    {
      progress.Report(new BackupProgressItem(0, BackupEntryType.CatalogPath));
      var source = _CatalogLocator.GetLocation();

      if (Directory.Exists(source))
      {
        var savedCount = AddPart(package, BackupEntryType.CatalogStorage, source);
        progress.Report(new BackupProgressItem(savedCount, BackupEntryType.CatalogPath));
      }
    }

    /// <summary>
    /// Same pattern as the catalog: the UIP repository folder becomes the UipStorage part.
    /// </summary>
    private void SaveUipsStorage(Package package, IProgress<BackupProgressItem> progress)
    {
      progress.Report(new BackupProgressItem(0, BackupEntryType.UipRepositoryPath));
      var source = _UipRepositoryLocator.GetLocation();

      if (Directory.Exists(source))
      {
        var savedCount = AddPart(package, BackupEntryType.UipStorage, source);
        progress.Report(new BackupProgressItem(savedCount, BackupEntryType.UipRepositoryPath));
      }
    }

    /// <summary>
    /// Checks File.Exists rather than Directory.Exists because the database is a single file.
    /// </summary>
    private void SaveDatabase(Package package, IProgress<BackupProgressItem> progress)
    {
      var source = _DbLocator.GetLocation();

      progress.Report(new BackupProgressItem(0, BackupEntryType.DataBase));
      if (File.Exists(source))
      {
        var savedCount = AddPart(package, BackupEntryType.DataBase, source);
        progress.Report(new BackupProgressItem(savedCount, BackupEntryType.DataBase));
      }
    }

    /// <summary>
    /// Zips the source into a part named after its file or folder name, for example source
    /// db.sqlite gives Content\db.sqlite.zip. Returns the number of top-level entries, or 0 when
    /// creating the part fails or writing hits an IOException. The relationship is created only on
    /// success.
    /// </summary>
    private int AddPart(Package package, BackupEntryType entryType, string source)
    {
      string name = Path.GetFileName(source);
      name = name + ".zip";

      var zipUri = PackUriHelper.CreatePartUri(new Uri("Content\\" + name, UriKind.Relative));

      var zipPackagePart = package.CreatePart(zipUri, "application/zip");
      if (zipPackagePart == null)
      {
        SetError(BackupResultCodes.Fail_PackageInvalid);
        return 0;
      }

      var savedCount = 0;
      using (var zipFile = new ZipFile())
      {
        SetEncryption(zipFile);

        // The empty archive directory puts the item at the archive root, which IsRootLevel counts
        // and RestorePart extracts directly into the target path.
        zipFile.AddItem(source, string.Empty);
        using (var stream = zipPackagePart.GetStream())
        {
          try
          {
            // An IOException while writing, such as from a source file in use, sets
            // Error_FilesInUse, and SaveInternal then deletes the package.
            zipFile.Save(stream);
          }
          catch (IOException)
          {
            SetError(BackupResultCodes.Error_FilesInUse);
            return 0;
          }
        }

        // Only top-level entries count: a folder holding a.txt and sub/b.txt counts a.txt and sub,
        // giving 2.
        savedCount = zipFile.EntryFileNames.Count(IsRootLevel);
      }

      package.CreateRelationship(zipPackagePart.Uri, TargetMode.Internal, entryType.ToString());
      return savedCount;
    }

    /// <summary>
    /// Trims leading and trailing slashes, then counts the segments: "a.txt" and "sub/" give 1
    /// (true), "sub/b.txt" gives 2 (false).
    /// </summary>
    private bool IsRootLevel(string path)
    {
      return path.Trim(@"\/".ToCharArray()).Split(@"\/".ToCharArray()).Length == 1;
    }
    #endregion Save

    #region Restore
    /// <summary>
    /// Runs Restore on a thread-pool thread and awaits it there.
    /// </summary>
    public Task<BackupResult> RestoreAsync(string packagePath, INotificator notificator, IProgress<BackupProgressItem> progress)
    {
      return Task.Run(async () => await Restore(packagePath, notificator, progress).ConfigureAwait(false));
    }

    /// <summary>
    /// Each step runs only if no Error flag is set so far. After extraction, an Error or Cancel
    /// rebuilds the previous state from the inner backup; otherwise the UIP settings check may add
    /// a warning. The inner backup file is removed whenever one was created.
    /// </summary>
    private async Task<BackupResult> Restore(string packagePath, INotificator notificator, IProgress<BackupProgressItem> progress)
    {
      _Password = null;
      _ResultCode = BackupResultCodes.Success;
      _Notificator = notificator;

      InnerBackup innerBackup = null;
      ValidatePackage(packagePath);

      if (!_ResultCode.HasFlag(BackupResultCodes.Error))
      {
        innerBackup = CreateBackup();

        if (!_ResultCode.HasFlag(BackupResultCodes.Error))
        {
          // The connection is closed before TryClean so the database file can be deleted.
          _DataAccessService.CloseConnection();
          TryClean();

          if (!_ResultCode.HasFlag(BackupResultCodes.Error))
          {
            RestoreInternal(packagePath, progress, false);

            if (_ResultCode.HasFlag(BackupResultCodes.Error) || _ResultCode.HasFlag(BackupResultCodes.Cancel))
            {
              RestoreInnerBackup(innerBackup);
            }
            else
            {
              await ValidateUipsSettings().ConfigureAwait(false);
            }
          }
        }
      }

      innerBackup?.Remove();
      return new BackupResult(_ResultCode, packagePath, _BackupResultErrorDetails);
    }

    /// <summary>
    /// Deletes the current files again and restores the inner backup with its own random password.
    /// force makes every step run despite the error flags already set. The original result code is
    /// kept, and a throwaway Progress discards the reports.
    /// </summary>
    private void RestoreInnerBackup(InnerBackup innerBackup)
    {
      _DataAccessService.CloseConnection();
      TryClean();

      var tempPassword = _Password;
      _Password = innerBackup.Password;

      RestoreInternal(innerBackup.FileName, new Progress<BackupProgressItem>(), true);

      _Password = tempPassword;
    }

    /// <summary>
    /// Saves the current state through the same SaveInternal path, encrypted with the inner
    /// backup's password. Any save error is left in _ResultCode, which stops Restore.
    /// </summary>
    private InnerBackup CreateBackup()
    {
      var backupBackup = new InnerBackup(_Logger);

      var tempPassword = _Password;
      _Password = backupBackup.Password;

      SaveInternal(backupBackup.FileName, new Progress<BackupProgressItem>());

      _Password = tempPassword;
      return backupBackup;
    }

    /// <summary>
    /// A missing or unparsable version, or a higher major version, gives Fail_PackageWrong; for
    /// example "1.4.0" passes and "2.0.0" fails. Any failure to open the package also gives
    /// Fail_PackageWrong.
    /// </summary>
    private void ValidatePackage(string packagePath)
    {
      try
      {
        using (var package = Package.Open(packagePath, FileMode.Open, FileAccess.Read))
        {
          if (!Version.TryParse(package.PackageProperties.Version, out Version packageVersion))
          {
            SetError(BackupResultCodes.Fail_PackageWrong);
            return;
          }

          if (packageVersion.Major > BackupVersion.Major)
          {
            SetError(BackupResultCodes.Fail_PackageWrong);
            return;
          }
        }
      }
      catch (Exception)
      {
        SetError(BackupResultCodes.Fail_PackageWrong);
      }
    }

    /// <summary>
    /// Critical validation findings add the Error_NotEnoughUipSettings code as a warning; Success
    /// stays set.
    /// </summary>
    private async Task ValidateUipsSettings()
    {
      var settingsLogic = await _UipService.GetSettingsAsync().ConfigureAwait(false);

      var validator = new UipSettingsValidator(_Logger, settingsLogic);
      validator.Validate();

      if (validator.Result.IsCriticalExists)
      {
        SetWarning(BackupResultCodes.Error_NotEnoughUipSettings);
      }
    }

    /// <summary>
    /// The database is restored first, then the UIPs and the catalog only while Success holds, or
    /// when force is set. A Cancel stops before Upgrade and before the counts, even when force is
    /// set.
    /// </summary>
    private void RestoreInternal(string packagePath, IProgress<BackupProgressItem> progress, bool force)
    {
      using (var package = Package.Open(packagePath, FileMode.Open, FileAccess.Read))
      {
        RestoreDatabase(package, progress);

        if (force || _ResultCode.HasFlag(BackupResultCodes.Success))
        {
          RestoreUips(package, progress);
        }

        if (force || _ResultCode.HasFlag(BackupResultCodes.Success))
        {
          RestoreCatalog(package, progress);
        }

        if (_ResultCode.HasFlag(BackupResultCodes.Cancel))
        {
          return;
        }

        if (force || _ResultCode.HasFlag(BackupResultCodes.Success))
        {
          Upgrade();
        }

        if (_ResultCode.HasFlag(BackupResultCodes.Cancel))
        {
          return;
        }

        // The counts are read from the restored and migrated database.
        ReportDatabaseRecordsCount(progress);
      }
    }

    private void ReportDatabaseRecordsCount(IProgress<BackupProgressItem> progress)
    {
      var packagesCount = _DataAccessService.DataBaseFacade.PackageRepository.GetCount();
      progress.Report(new BackupProgressItem(packagesCount, BackupEntryType.CatalogStorage));

      var uipsCount = _DataAccessService.DataBaseFacade.UipRepository.GetCount();
      progress.Report(new BackupProgressItem(uipsCount, BackupEntryType.UipStorage));

      var deviceTypesCount = _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository.GetCount();
      progress.Report(new BackupProgressItem(deviceTypesCount, BackupEntryType.LicenseDeviceTypeStorage));
    }

    private void RestoreCatalog(Package package, IProgress<BackupProgressItem> progress)
    {
      progress.Report(new BackupProgressItem(0, BackupEntryType.CatalogPath));
      var restoredCount = RestorePart(package, BackupEntryType.CatalogStorage, _CatalogLocator.GetLocation());
      progress.Report(new BackupProgressItem(restoredCount, BackupEntryType.CatalogPath));
    }

    private void RestoreUips(Package package, IProgress<BackupProgressItem> progress)
    {
      progress.Report(new BackupProgressItem(0, BackupEntryType.UipRepositoryPath));
      var restoredCount = RestorePart(package, BackupEntryType.UipStorage, _UipRepositoryLocator.GetLocation());
      progress.Report(new BackupProgressItem(restoredCount, BackupEntryType.UipRepositoryPath));
    }

    /// <summary>
    /// Extracts into the database file's folder because the zip stores the file at its root.
    /// </summary>
    private void RestoreDatabase(Package package, IProgress<BackupProgressItem> progress)
    {
      var path = Path.GetDirectoryName(_DbLocator.GetLocation());

      progress.Report(new BackupProgressItem(0, BackupEntryType.DataBase));
      var restoredCount = RestorePart(package, BackupEntryType.DataBase, path);
      progress.Report(new BackupProgressItem(restoredCount, BackupEntryType.DataBase));
    }

    /// <summary>
    /// Blocks on the migration task; a failure surfaces from Wait, is logged and becomes
    /// Fail_Upgrade.
    /// </summary>
    private void Upgrade()
    {
      var migrationTask = _MigrationService.MigrateAsync(MigrationActions.Migrate);
      try
      {
        migrationTask.Wait();
      }
      catch (Exception ex)
      {
        _Logger.Error("An exception occurred while upgrading idtms database", ex);
        SetError(BackupResultCodes.Fail_Upgrade);
      }
    }

    /// <summary>
    /// Deletes the database file and both storage folders. DeleteGroup returns non-null when
    /// something could not be deleted, and that text becomes the error details.
    /// </summary>
    private void TryClean()
    {
      var objectsToDelete = new string[]
      {
        _DbLocator.GetLocation(),
        _UipRepositoryLocator.GetLocation(),
        _CatalogLocator.GetLocation(),
      };

      var unremovedFiles = SafeFileSystemObject.DeleteGroup(SafeFileSystemObject.ConvertToFileSystemObjectList(objectsToDelete));

      if (unremovedFiles != null)
      {
        var notification = string.Format(NoBackupPossibleFilesInUse, System.Environment.NewLine + unremovedFiles);
        SetError(BackupResultCodes.Error_FilesInUse, notification);
      }
    }

    /// <summary>
    /// Extracts every part linked by the entry type into path and sums their top-level entry
    /// counts. With no such relationship it returns 0 and writes nothing. Any exception, including
    /// an entry outside path, sets Fail_PackageInvalid and returns the count so far.
    /// </summary>
    private int RestorePart(Package package, BackupEntryType entryType, string path)
    {
      var restoredCount = 0;

      try
      {
        foreach (var relationShip in package.GetRelationshipsByType(entryType.ToString()))
        {
          using (var stream = package.GetPart(relationShip.TargetUri).GetStream(FileMode.Open, FileAccess.Read))
          using (var zipFile = ZipFile.Read(stream))
          {
            // Runs before extraction, so an archive with any escaping entry writes nothing.
            EnsureEntriesWithin(zipFile, path);

            // Retries with a user-supplied password until extraction succeeds or the user cancels.
            // A dialog that was not handled is treated like a cancel.
            while (true)
            {
              SetEncryption(zipFile);
              try
              {
                // Files already at the target are overwritten without asking.
                zipFile.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
                break;
              }
              catch (BadPasswordException)
              {
                SecureString password = null;
                var notification = new PasswordRequiredNotification();
                _Notificator.Notify(notification);
                if (notification.IsHandled)
                {
                  password = notification.Password;
                }

                if (notification.IsCanceled || !notification.IsHandled)
                {
                  SetCanceled();
                  return 0;
                }

                // The new password stays in _Password, so later parts and steps try it first.
                _Password = password;
              }
            }

            // Counts only top-level entries, the same way AddPart does.
            restoredCount += zipFile.EntryFileNames.Count(IsRootLevel);
          }
        }
      }
      catch (Exception)
      {
        SetError(BackupResultCodes.Fail_PackageInvalid);
      }

      return restoredCount;
    }

    /// <summary>
    /// Throws if any entry resolves outside path. With base C:\Target, the entry ..\x.txt resolves
    /// to C:\x.txt and throws, while sub\ resolves to C:\Target\sub and passes. The comparison
    /// ignores case.
    /// </summary>
    private static void EnsureEntriesWithin(ZipFile zipFile, string path)
    {
      var basePath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      // The trailing separator keeps a sibling such as C:\TargetOther from matching C:\Target as a
      // prefix.
      var basePrefix = basePath + Path.DirectorySeparatorChar;

      foreach (var entry in zipFile.Entries)
      {
        var target = Path.GetFullPath(Path.Combine(basePrefix, entry.FileName))
          .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        if (!string.Equals(target, basePath, StringComparison.OrdinalIgnoreCase)
            && !target.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
        {
          throw new InvalidDataException("Archive entry points outside of the target folder: " + entry.FileName);
        }
      }
    }

    /// <summary>
    /// A null _Password leaves the zip settings untouched; otherwise it sets AES-256 and converts
    /// the SecureString to a plain string through NetworkCredential.
    /// </summary>
    private void SetEncryption(ZipFile zipFile)
    {
      if (_Password == null)
      {
        return;
      }

      zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
      zipFile.Password = new NetworkCredential(string.Empty, _Password).Password;
    }

    /// <summary>
    /// Example: Success becomes Error plus the given code. Details are stored only when provided,
    /// and they also add the ErrorDetails flag.
    /// </summary>
    private void SetError(BackupResultCodes code, string errorDetails = null)
    {
      _ResultCode = _ResultCode & ~BackupResultCodes.Success;
      _ResultCode = _ResultCode | BackupResultCodes.Error;
      _ResultCode = _ResultCode | code;

      if (errorDetails != null)
      {
        _ResultCode = _ResultCode | BackupResultCodes.ErrorDetails;
        _BackupResultErrorDetails = errorDetails;
      }
    }

    /// <summary>
    /// Adds the flags without clearing Success, so the later steps still run.
    /// </summary>
    private void SetWarning(BackupResultCodes code)
    {
      _ResultCode = _ResultCode | BackupResultCodes.Warning;
      _ResultCode = _ResultCode | code;
    }

    /// <summary>
    /// Replaces every flag with Cancel, clearing Success and any Error, so Restore's Cancel check
    /// triggers the inner restore.
    /// </summary>
    private void SetCanceled()
    {
      _ResultCode = BackupResultCodes.Cancel;
    }
    #endregion Restore
    #endregion Methods
  }
}
