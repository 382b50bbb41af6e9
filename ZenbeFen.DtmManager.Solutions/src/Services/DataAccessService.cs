/*
 * Wraps a database facade with lazy opening, transaction helpers and password changes. The
 * constructor hands the connection factory, connection-string provider and database locator to the
 * facade, but the database opens only on the first read of DataBaseFacade. A failed writable open,
 * or a busy probe transaction, switches the service to read-only, and the final mode is published
 * as an event. Password calls open and close the facade themselves and reset the opened flag, so
 * the next DataBaseFacade read reopens with the current option.
 */
using System;
using System.Data.SQLite;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class DataAccessService : IDataAccessService, IDataModeService
    {
        #region Data immutable

        readonly IDatabaseLocator _DatabaseLocator;
        readonly IEventAggregator _EventAggregator;
        readonly IDataBaseFacade _DbFacade;

        #endregion

        #region Data
  
        bool _IsDbOpened;
        /// <summary>
        /// Flags passed to the facade on every open; starts as ReadOnlyCache, and the IsReadOnly
        /// setter can add the ReadOnly bit later.
        /// </summary>
        DataBaseOption _Option = DataBaseOption.ReadOnlyCache;

        #endregion

        #region Properties

        protected IConnectionFactory ConnectionFactory { get; set; }

        protected IConnectionStringProvider ConnectionStringProvider { get; set; }

        public ILoggerFacade LoggerFacade { get; set; }

        /// <summary>
        /// Tests and sets only the ReadOnly bit of _Option, so the other flags in it stay as they
        /// are.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (_Option & DataBaseOption.ReadOnly) != 0; }
            private set
            {
                if (value)
                    _Option |= DataBaseOption.ReadOnly;
                else
                    _Option &= ~DataBaseOption.ReadOnly;
            }
        }

        public IDataBaseFacade DataBaseFacade
        {
            get
            {
                // After the first successful open the flag skips reopening until CloseConnection
                // or a password call clears it.
                if (!_IsDbOpened)
                {
                    OpenDataBase();
                }
                return _DbFacade;
            }
        }

        #endregion

        #region Constructors

        public DataAccessService(IDataBaseFacade dbFacade, IConnectionFactory connectionFactory, IConnectionStringProvider connectionStringProvider,
            IDatabaseLocator databaseLocator, IEventAggregator eventAggregator, ILoggerFacade loggerFacade)

        {
            _DbFacade = dbFacade;
            _DatabaseLocator = databaseLocator;
            _EventAggregator = eventAggregator;
            ConnectionFactory = connectionFactory;
            ConnectionStringProvider = connectionStringProvider;
            LoggerFacade = loggerFacade;

            // Only configures the facade; no connection is opened at construction.
            Initialize();
        }

        #endregion

        #region Public methods

        public void BeginTransaction()
        {
            DataBaseFacade.BeginTransaction();
        }

        public void Rollback()
        {
            DataBaseFacade.Rollback();
        }

        /// <summary>
        /// A failed commit is rolled back before rethrowing, so the facade is not left with a
        /// pending transaction.
        /// </summary>
        public void SaveChanges()
        {
            try
            {
                DataBaseFacade.Commit();
            }
            catch
            {
                Rollback();  // prevent already running transaction bug occured when DbContext is created with DBContextTransacrionScope scope
                throw;
            }
        }

        public void DoInTransaction(Action action)
        {
            try
            {
                BeginTransaction();
                action();
                SaveChanges();
            }
            catch (Exception ex)
            {
                // No rollback is tried in read-only mode. When the commit itself failed,
                // SaveChanges has already rolled back once before this point. The error is logged
                // and rethrown in every case.
                if (!IsReadOnly)
                {
                    Rollback(); // prevent the already running transaction bug occurred when DbContext is created with DBContextTransacrionScope scope
                }
                LoggerFacade.Error("Error during executing transaction", ex);
                throw;
            }
        }

        public void SetPassword(string password)
        {
            // A null or empty password is ignored here; RemovePassword clears a password by
            // passing null instead.
            if (string.IsNullOrEmpty(password))
                return;

            try
            {
                // The database is opened here for a single operation and always closed in finally,
                // which also clears the _IsDbOpened flag.
                _DbFacade.OpenDataBase(DataBaseOption.WithoutCache);
                _DbFacade.ChangePassword(password);
            }
            catch (SQLiteException ex)
            {
                // Other SQLite errors and any non-SQLite exception still propagate, after the
                // finally block has closed the database.
                if (ex.ResultCode != SQLiteErrorCode.NotADb)
                {
                    throw;
                }
                // The file opened is not a database file. 
                // Trying to set a password for unencrypted database
            }
            finally
            {
                _IsDbOpened = false;
                _DbFacade.CloseDataBase();
            }
        }

        public void RemovePassword()
        {
            try
            {
                // This call opens with ReadOnlyCache, whereas SetPassword uses WithoutCache;
                // either way the finally block closes the database and resets the flag.
                _DbFacade.OpenDataBase(DataBaseOption.ReadOnlyCache);
                _DbFacade.ChangePassword(null);
            }
            catch (SQLiteException ex)
            {
                if (ex.ResultCode != SQLiteErrorCode.NotADb)
                {
                    throw;
                }
                // The file opened is not a database file. 
                // Trying to remove a password from unencrypted database
            }
            finally
            {
                _IsDbOpened = false;
                _DbFacade.CloseDataBase();
            }
       
        }

        /// <summary>
        /// The flag is cleared, so the next DataBaseFacade read reopens the database.
        /// </summary>
        public void CloseConnection()
        {
            _IsDbOpened = false;
            _DbFacade.CloseDataBase();
        }

        #endregion

        #region Private methods

        void Initialize()
        {
            _DbFacade.Initialize(ConnectionFactory, ConnectionStringProvider, _DatabaseLocator);
        }

        private void OpenDataBase()
        {
            // The first attempt uses the current option. If it fails while writable, the ReadOnly
            // bit is set and exactly one retry is made.
            _IsDbOpened = _DbFacade.OpenDataBase(_Option);

            if (!_IsDbOpened && !IsReadOnly)
            {
                IsReadOnly = true;
                _IsDbOpened = _DbFacade.OpenDataBase(_Option);
            }

            if (!_IsDbOpened)
            {
                // Reached only after the last attempt failed: after two attempts when the service
                // started writable, after one when it was already read-only.
                throw new Exception("Error while opening database");
            }

            // This runs after the flag is true, so the probe's use of DataBaseFacade does not
            // trigger another open.
            CheckIsDbLocked();

            // Subscribers receive the final mode, including a switch to read-only made by the lock
            // probe.
            _EventAggregator.Publish("DatabaseInReadOnlyMode", IsReadOnly);
        }

        private void CheckIsDbLocked()
        {
            // A begin/rollback pair probes for a lock. SQLite Busy only flips the mode flag and
            // does not reopen the connection. Other SQLite errors are swallowed with the mode
            // unchanged, and non-SQLite exceptions propagate.
            try
            {
                DataBaseFacade.BeginTransaction();
                DataBaseFacade.Rollback();
            }
            catch (SQLiteException exc)
            {
                if (exc.ResultCode == SQLiteErrorCode.Busy)
                {
                    IsReadOnly = true;
                }
            }
        }

        #endregion

    }
}
