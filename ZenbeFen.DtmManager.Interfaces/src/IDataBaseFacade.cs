/*
 * Gives one access point to the catalog database, with a repository property for each table listed
 * in Tables plus a general QueryRepository. It inherits Commit and Rollback from IUnitOfWork and
 * adds BeginTransaction. Initialize receives a connection factory, a connection string provider
 * and a database locator. The other interfaces here chain these together: the locator goes into
 * GetConnectionString, and the string it returns goes into GetConnection. OpenDataBase takes
 * DataBaseOption flags and reports success as a bool, and CloseDataBase, Reset and ChangePassword
 * act on the database opened that way.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System;
    using Repositories;

    public interface IDataBaseFacade : IUnitOfWork, IDisposable
    {
        IDeviceTypeRepository DeviceTypeRepository { get; }

        ILocalizationRepository LocalizationRepository { get; }

        IDeviceManufacturerRepository DeviceManufacturerRepository { get; }

        IAssemblyRepository AssemblyRepository { get; }

        ICommunicationInterfaceRepository CommunicationInterfaceRepository { get; }

        ICommunicationProfileRepository CommunicationProfileRepository { get; }

        IDeviceClassificationRepository DeviceClassificationRepository { get; }

        IDeviceTypeDocumentRepository DeviceTypeDocumentRepository { get; }

        IDeviceTypeRevisionRepository DeviceTypeRevisionRepository { get; }

        IDocumentRepository DocumentRepository { get; }

        IDocumentTypeRepository DocumentTypeRepository { get; }

        ILicenseDeviceTypeRepository LicenseDeviceTypeRepository { get; }

        ILicenseManufacturerRepository LicenseManufacturerRepository { get; }

        ILicenseRepository LicenseRepository { get; }

        IPackageRepository PackageRepository { get; }

        IPackageTypeRepository PackageTypeRepository { get; }

        IProtocolRepository ProtocolRepository { get; }

        IUipRepository UipRepository { get; }

        IWildcardLicenseRepository WildcardLicenseRepository { get; }

        IQueryRepository QueryRepository { get; }

        IRuntimeRepository RuntimeRepository { get; }

        IOptionRepository OptionRepository { get; }

        IPackageExceptionRepository PackageExceptionRepository { get; }

        ITranslationKeyRepository TranslationKeyRepository { get; }

        ITranslationTextRepository TranslationTextRepository { get; }

        void Initialize(IConnectionFactory connectionFactory, IConnectionStringProvider connectionStringProvider, IDatabaseLocator databaseLocator);

        /// <summary>
        /// Defaults, ReadOnlyCache and WithoutCache all equal UsePassword (2), so any of them
        /// passes the same flags.
        /// </summary>
        bool OpenDataBase(DataBaseOption option);

        void ChangePassword(string newPassword);

        void Reset();

        /// <summary>
        /// Starts the transaction that Commit or Rollback from IUnitOfWork ends.
        /// </summary>
        void BeginTransaction();

        void CloseDataBase();
    }
}
