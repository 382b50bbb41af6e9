/*
 * Saves and restores backup packages at a given path, reports progress through
 * IProgress<BackupProgressItem> and returns a BackupResult. Restoring also takes an INotificator.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System;
    using System.Security;
    using System.Threading.Tasks;

    public interface IBackupService
    {
        Task<BackupResult> SaveAsync(string packagePath, IProgress<BackupProgressItem> progress);

        Task<BackupResult> RestoreAsync(string packagePath, INotificator notificator, IProgress<BackupProgressItem> progress);
    }
}
