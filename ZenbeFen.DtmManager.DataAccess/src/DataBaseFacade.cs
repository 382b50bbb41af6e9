/*
 * Wraps one SQLite database file behind a set of table repositories that share a single
 * connection. Callers run Initialize first to supply the connection factory, the connection-string
 * provider and the locator. OpenDataBase then builds the connection and checks the file. When the
 * file is missing or cannot be opened, it restores the file from a template copy through DbRepair,
 * and afterwards it creates every repository over that connection. BeginTransaction, Commit and
 * Rollback act on one transaction field, and CloseDataBase or Dispose release that transaction
 * before the connection.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using ZenbeFen.DtmManager.DataAccess.Repositories;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess
{
    internal class DataBaseFacade : IDataBaseFacade
    {
        private IDbConnection _Connection;
        private IConnectionFactory _ConnectionFactory;
        private IConnectionStringProvider _ConnectionStringProvider;
        /// <summary>
        /// Only BeginTransaction sets this, and only CloseDataBase and Dispose clear it; Rollback
        /// checks it for null, while Commit uses it directly.
        /// </summary>
        private IDbTransaction _Transaction;

        #region Initialization
        /// <summary>
        /// Only stores the three dependencies and opens nothing; it must run before OpenDataBase,
        /// which dereferences all three.
        /// </summary>
        public void Initialize(IConnectionFactory connectionFactory, IConnectionStringProvider connectionStringProvider, IDatabaseLocator databaseLocator)
        {
            _ConnectionFactory = connectionFactory;
            _ConnectionStringProvider = connectionStringProvider;
            _DatabaseLocator = databaseLocator;
        }
        #endregion

        /// <summary>
        /// Each repository property stays null until OpenDataBase reaches InitializeRepositories,
        /// and a later successful open replaces every one with a new instance bound to the new
        /// connection.
        /// </summary>
        public IDeviceTypeRepository DeviceTypeRepository { get; private set; }
        public IDeviceManufacturerRepository DeviceManufacturerRepository { get; private set; }
        public IAssemblyRepository AssemblyRepository { get; private set; }
        public ICommunicationInterfaceRepository CommunicationInterfaceRepository { get; private set; }
        public ICommunicationProfileRepository CommunicationProfileRepository { get; private set; }
        public IDeviceClassificationRepository DeviceClassificationRepository { get; private set; }
        public IDeviceTypeDocumentRepository DeviceTypeDocumentRepository { get; private set; }
        public IDeviceTypeRevisionRepository DeviceTypeRevisionRepository { get; private set; }
        public IDocumentRepository DocumentRepository { get; private set; }
        public IDocumentTypeRepository DocumentTypeRepository { get; private set; }
        public ILicenseDeviceTypeRepository LicenseDeviceTypeRepository { get; private set; }
        public ILicenseManufacturerRepository LicenseManufacturerRepository { get; private set; }
        public ILicenseRepository LicenseRepository { get; private set; }
        public IPackageRepository PackageRepository { get; private set; }
        public IPackageTypeRepository PackageTypeRepository { get; private set; }
        public IProtocolRepository ProtocolRepository { get; private set; }
        public IUipRepository UipRepository { get; private set; }
        public ILocalizationRepository LocalizationRepository { get; private set; }
        public IWildcardLicenseRepository WildcardLicenseRepository { get; private set; }
        public IQueryRepository QueryRepository { get; private set; }
        public IRuntimeRepository RuntimeRepository { get; private set; }
        public IOptionRepository OptionRepository { get; private set; }
        public IPackageExceptionRepository PackageExceptionRepository { get; private set; }
        public ITranslationKeyRepository TranslationKeyRepository { get; private set; }
        public ITranslationTextRepository TranslationTextRepository { get; private set; }

        /// <summary>
        /// Does nothing when no transaction was begun, so error paths can call it without checking
        /// first.
        /// </summary>
        public void Rollback()
        {
            if (_Transaction != null)
            {
                _Transaction.Rollback();
            }
        }

        public void Commit()
        {
            _Transaction.Commit();
        }


        /// <summary>
        /// Returns false only when SQLite reports ReadOnly. A missing file or a CantOpen error
        /// leads to repair and then an open, and any other SQLiteException closes the connection
        /// and is rethrown. Every other completed path builds the repositories and returns true.
        /// </summary>
        public bool OpenDataBase(DataBaseOption option)
        {
            var connectionString = _ConnectionStringProvider.GetConnectionString(_DatabaseLocator, option);
            _Connection = _ConnectionFactory.GetConnection(connectionString);

            var location = _DatabaseLocator.GetLocation();
            var needsRepair = false;

            try
            {
                // A missing file skips the open attempt and goes to repair; only an existing file
                // is opened here.
                if (File.Exists(location))
                {
                    _Connection.Open();
                    // The ReadOnly bit clear means a writable open. A transaction is then started
                    // and disposed at once, and any SQLiteException it raises is handled by the
                    // catch below, the same as one from Open.
                    if ((option & DataBaseOption.ReadOnly) == 0)
                    {
                        _Connection.BeginTransaction().Dispose();
                    }
                }
                else
                {
                    needsRepair = true;
                }                
            }
            catch (SQLiteException e)
            {
                // CantOpen is treated like a missing file: after the try, the template is copied
                // over the file and the connection is opened again.
                if (e.ResultCode == SQLiteErrorCode.CantOpen)
                {
                    needsRepair = true;
                }
                else if (e.ResultCode == SQLiteErrorCode.ReadOnly)
                {
                    // The repositories are not rebuilt on this path and keep whatever values they
                    // held before.
                    return false;
                }
                else
                {
                    // Closes the connection before rethrowing, so the caller gets the original
                    // exception without the connection left open.
                    _Connection.Close();
                    throw;
                }
            }

            if (needsRepair)
                RepairAndOpenDatabase();

            // The repositories receive the connection and the current value of _Transaction, which
            // is whatever that field holds at this point.
            InitializeRepositories(_Connection, _Transaction);

            return true;
        }

        /// <summary>
        /// Copies the template over the database location and then opens the connection. If the
        /// copy fails, it throws a CantOpen SQLiteException; that throw is outside OpenDataBase's
        /// try, so it reaches the caller.
        /// </summary>
        private void RepairAndOpenDatabase()
        {
            var repair = new DbRepair(_DatabaseLocator, new DbRepairLocator());
            if (!repair.TryRepair())
            {
                throw new SQLiteException(SQLiteErrorCode.CantOpen, "Cannot open and cannot repair database");
            }

            _Connection.Open();
        }


        private void InitializeRepositories(IDbConnection connection, IDbTransaction transaction)
        {
            DeviceTypeRepository = new DeviceTypeRepository(connection, transaction);
            DeviceManufacturerRepository = new DeviceManufacturerRepository(connection, transaction);
            AssemblyRepository = new AssemblyRepository(connection, transaction);
            CommunicationInterfaceRepository = new CommunicationInterfaceRepository(connection, transaction);
            CommunicationProfileRepository = new CommunicationProfileRepository(connection, transaction);
            DeviceClassificationRepository = new DeviceClassificationRepository(connection, transaction);
            DeviceTypeDocumentRepository = new DeviceTypeDocumentRepository(connection, transaction);
            DeviceTypeRevisionRepository = new DeviceTypeRevisionRepository(connection, transaction);
            DocumentRepository = new DocumentRepository(connection, transaction);
            DocumentTypeRepository = new DocumentTypeRepository(connection, transaction);
            LicenseDeviceTypeRepository = new LicenseDeviceTypeRepository(connection, transaction);            
            LicenseManufacturerRepository = new LicenseManufacturerRepository(connection, transaction);
            LicenseRepository = new LicenseRepository(connection, transaction);
            PackageRepository = new PackageRepository(connection, transaction);
            PackageTypeRepository = new PackageTypeRepository(connection, transaction);
            LocalizationRepository = new LocalizationRepository(connection, transaction);
            ProtocolRepository = new ProtocolRepository(connection, transaction);
            UipRepository = new UipRepository(connection, transaction);
            WildcardLicenseRepository = new WildcardLicenseRepository(connection, transaction);
            QueryRepository = new QueryRepository(connection, transaction);
            RuntimeRepository = new RuntimeRepository(connection, transaction);
            OptionRepository = new OptionRepository(connection, transaction);
            PackageExceptionRepository = new PackageExceptionRepository(connection, transaction);
            TranslationKeyRepository = new TranslationKeyRepository(connection, transaction);
            TranslationTextRepository = new TranslationTextRepository(connection, transaction);
        }

        /// <summary>
        /// Has an effect only when the connection is an SQLiteConnection; any other IDbConnection
        /// type, or a null connection, is skipped without error.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            (_Connection as SQLiteConnection)?.ChangePassword(newPassword);
        }

        /// <summary>
        /// Releases the transaction before the connection and swallows any exception from either,
        /// so disposal never throws; unlike CloseDataBase, it does not call Close explicitly.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_Transaction != null)
                {
                    _Transaction.Dispose();
                    _Transaction = null;
                }

                if (_Connection != null)
                {
                    _Connection.Dispose();
                    _Connection = null;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            
        }

        #region Repair

        /// <summary>
        /// Used by OpenDataBase for the connection string and the existence check, and by both
        /// repair paths as the target file.
        /// </summary>
        private IDatabaseLocator _DatabaseLocator;

        /// <summary>
        /// Overwrites the database file with the template copy and discards TryRepair's result, so
        /// a failed reset is not reported; the current connection and repositories are left as they
        /// are.
        /// </summary>
        public void Reset()
        {
            var repair = new DbRepair(_DatabaseLocator, new DbRepairLocator());
            repair.TryRepair();
        }

        #endregion
        #region Unit of Work
        /// <summary>
        /// Needs the connection set by OpenDataBase; Commit and Rollback act on the transaction
        /// stored here.
        /// </summary>
        public void BeginTransaction()
        {
            _Transaction = _Connection.BeginTransaction();
        }

        /// <summary>
        /// Uses the same order as Dispose, transaction first, but does not catch exceptions; a
        /// second call does nothing because both fields are null-checked and cleared.
        /// </summary>
        public void CloseDataBase()
        {
            if (_Transaction != null)
            {
                _Transaction.Dispose();
                _Transaction = null;
            }

            if (_Connection != null)
            {
                _Connection.Close();
                _Connection.Dispose();
                _Connection = null;
            }
        }
        #endregion
    }
    
}
