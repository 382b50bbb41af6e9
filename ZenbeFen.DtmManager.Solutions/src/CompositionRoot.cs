/*
 * Registers the application's services with the LightInject container and wires the product
 * settings to the database location. Most services get PerContainerLifetime, so each container
 * hands out one shared instance per registration. IDataModeService is resolved through a factory
 * that returns the IDataAccessService instance, so both interfaces reach the same object. The four
 * migration steps are registered under distinct names with no lifetime given, so LightInject
 * creates a new instance on each request. ProductSettings is built lazily on first request, which
 * requires IDatabaseLocator to be resolvable at that moment.
 */
using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.DataAccess;
using ZenbeFen.DtmManager.Solutions.LicenseReader;
using ZenbeFen.DtmManager.Solutions.Services;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Solutions.Cryptos;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Solutions
{
    public class CompositionRoot : ICompositionRoot
    {
        public void Compose(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<IEventAggregator, EventAggregator>(new PerContainerLifetime());
            serviceRegistry.Register<ILoggerFacade, Log4NetLoggerFacade>(new PerContainerLifetime());
            serviceRegistry.Register<IAuthorizationService, AuthorizationService>(new PerContainerLifetime());
            serviceRegistry.Register<IDataAccessService, DataAccessService>(new PerContainerLifetime());
            serviceRegistry.Register<IDataModeService>(f => f.GetInstance<IDataAccessService>(), new PerContainerLifetime());
            serviceRegistry.Register<ILocalizationService, LocalizationService>(new PerContainerLifetime());
            // ILocalizationService and ILocalizer are two independent registrations of
            // LocalizationService, not a shared factory like the one on the previous line.
            serviceRegistry.Register<ILocalizer, LocalizationService>(new PerContainerLifetime());
            serviceRegistry.Register<IConnectionFactory,SqliteConnectionFactory>(new PerContainerLifetime());
            serviceRegistry.Register<ILicenseService, LicenseService>(new PerContainerLifetime());
            serviceRegistry.Register<IMigrationService, MigrationService>(new PerContainerLifetime());
            // Names keep the four IMigrationServiceStep implementations apart, because registering
            // one service type several times without names would overwrite it.
            serviceRegistry.Register<IMigrationServiceStep, MigrationStepFromNotExisting>("Migration.NotExisting");            
            serviceRegistry.Register<IMigrationServiceStep, MigrationStepFromDatabase10>("Migration.FromDbV1.0");            
            serviceRegistry.Register<IMigrationServiceStep, MigrationStepFromDatabase12>("Migration.FromDbV1.2");            
            serviceRegistry.Register<IMigrationServiceStep, MigrationStepToLatestDatabase>("Migration.ToLatest");            
            serviceRegistry.Register<IPackageService, PackageService>(new PerContainerLifetime());
            serviceRegistry.Register<IPackageConflictsService, PackageConflictsService>(new PerContainerLifetime());
            serviceRegistry.Register<IDeviceTypeService, DeviceTypeService>(new PerContainerLifetime());
            serviceRegistry.Register<ILicenseDeviceTypeService, LicenseDeviceTypeService>(new PerContainerLifetime());
            serviceRegistry.Register<IUipService, UipService>(new PerContainerLifetime());
            serviceRegistry.Register<IDocumentService, DocumentService>(new PerContainerLifetime());
            serviceRegistry.Register<ICatalogLocator, CatalogLocator>(new PerContainerLifetime());
            serviceRegistry.Register<IUipRepositoryLocator, UipRepositoryLocator>(new PerContainerLifetime());
            serviceRegistry.Register<INotificationService, NotificationService>(new PerContainerLifetime());
            serviceRegistry.Register<IDeploymentService, DeploymentService>(new PerContainerLifetime());
            serviceRegistry.Register<IDtmServiceEnvironment, DtmServiceEnvironment>(new PerContainerLifetime());
            serviceRegistry.Register<IWildcardService, WildcardService>(new PerContainerLifetime());
            serviceRegistry.Register<IResetService, ResetService>(new PerContainerLifetime());
            serviceRegistry.Register<ISupportedInfoService, SupportedInfoService>(new PerContainerLifetime());
            serviceRegistry.Register<ILicenseReader, Solutions.LicenseReader.LicenseReader>(new PerContainerLifetime());
            serviceRegistry.Register<IPasswordCrypter, DefaultCrypter>(new PerContainerLifetime());
            serviceRegistry.Register<IBackupService, BackupService>(new PerContainerLifetime());
            serviceRegistry.Register<IPackagesLocator, PackagesLocator>(new PerContainerLifetime());

            // The factory defers the database lookup until ProductSettings is first resolved, and
            // the lifetime then keeps that one result.
            serviceRegistry.Register<ProductSettings>(
                serviceFactory => ProductSettingInitializer(serviceFactory), new PerContainerLifetime());
        }

        /// <summary>
        /// Derives the product folder as the parent of the folder that holds the database file,
        /// e.g. "C:\Data\Db\dtm.db" gives "C:\Data\Db", whose parent "C:\Data" is passed to
        /// FromFolder.
        /// </summary>
        private static ProductSettings ProductSettingInitializer(IServiceFactory serviceFactory)
        {
            var locator = serviceFactory.GetInstance<IDatabaseLocator>().GetLocation();
            // A root path such as "C:\" yields a null directory name and makes DirectoryInfo
            // throw, and a database folder directly under the root leaves Parent null.
            var di = new DirectoryInfo(Path.GetDirectoryName(locator));
            return ProductSettings.FromFolder(di.Parent.FullName);
        }
    }
}
