/*
 * Resets local data by closing the data connection, deleting the database, UIP repository and
 * catalog locations as one group, and then re-importing default packages and licenses. Deletion
 * reports a problem by returning a non-null file name. In that case the import is skipped and a
 * PackageLockedException carries that name.
 */
using System.Threading.Tasks;
using ZenbeFen.DtmManager.Environment.FileSystemHelpers;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Services;
using log4net;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    class ResetService : IResetService
    {
        private readonly IDataAccessService _DataAccessService;
        private readonly IMigrationService _MigrationService;

        private readonly IDatabaseLocator _DbLocator;
        private readonly IUipRepositoryLocator _UipRepositoryLocator;
        private readonly ICatalogLocator _CatalogLocator;

        public ResetService(IDataAccessService dataAccessService, IMigrationService migrationService, IDatabaseLocator dbLocator, IUipRepositoryLocator uipRepositoryLocator, ICatalogLocator catalogLocator)
        {
            _DataAccessService = dataAccessService;
            _MigrationService = migrationService;
            _DbLocator = dbLocator;
            _UipRepositoryLocator = uipRepositoryLocator;
            _CatalogLocator = catalogLocator;
        }

        public Task ResetAsync()
        {
            // The reset runs on the thread pool, and any exception it throws, including
            // PackageLockedException, surfaces through the returned Task.
            return Task.Run(() => Reset());
        }

        private void Reset()
        {
            // The connection is closed before deleting so that it does not keep the database
            // location open while the group is removed.
            _DataAccessService.CloseConnection();

            string lockedFile =
                SafeFileSystemObject.DeleteGroup(
                    SafeFileSystemObject.ConvertToFileSystemObjectList(
                        _DbLocator.GetLocation(),
                        _UipRepositoryLocator.GetLocation(),
                        _CatalogLocator.GetLocation()));
            

            // Defaults are imported only after the whole group was deleted; otherwise the reported
            // file name is thrown and the data stays partly removed.
            if (lockedFile == null)
                _MigrationService.ImportDefaultPackagesAndLicenses();
            else
                throw new PackageLockedException(lockedFile);
        }
    }
}
