/*
 * Provides a disposable scope over a dataset transaction monitor, plus the monitor type itself.
 * Start opens a monitor on the controller and waits for the start attempt, State tells whether the
 * dataset lock was obtained, and Dispose closes the monitor, so a using block holds one share of
 * the dataset transaction. DatasetTransactionMonitor stores its state and calls its callback only
 * when the state really changes.
 */
using System;

using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure;

using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Frame.Storage;

using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.DatasetManagement
{
    internal class DatasetTransaction : IDisposable
    {
        #region Fields

        private readonly DatasetLockController _DatasetLockController;
        private readonly IDatasetTransactionMonitor _TransactionMonitor;

        #endregion

        #region Constructor

        private DatasetTransaction(DatasetLockController datasetLockController)
        {
            _DatasetLockController = datasetLockController;
            _TransactionMonitor = datasetLockController.OpenDatasetTransactionMonitor();
        }

        #endregion

        #region Properties

        /// <summary>
        /// May still be Idle after Start if the controller did not get the dataset lock, so callers
        /// check it before doing transactional work.
        /// </summary>
        public DatasetTransactionState State => _TransactionMonitor.State;

        #endregion

        #region Methods

        /// <summary>
        /// Each call closes the monitor on the controller, and the dataset transaction is closed
        /// once no monitor is left open.
        /// </summary>
        public void Dispose()
        {
            _DatasetLockController.CloseDatasetTransactionMonitor(_TransactionMonitor);
        }

        #endregion

        #region Static Methods

        public static DatasetTransaction Start(DatasetLockController datasetLockController)
        {
            return new DatasetTransaction(datasetLockController);
        }

        #endregion
    }

    public sealed class DatasetTransactionMonitor : IDatasetTransactionMonitor
    {
        #region Fields

        private Action<DatasetTransactionState> _StateChangedAction;

        #endregion

        #region Constructor

        public DatasetTransactionMonitor(Action<DatasetTransactionState> stateChangedAction, DatasetTransactionState initialState)
        {
            State = initialState;
            StateChangedAction = stateChangedAction;
        }

        #endregion

        #region Properties

        public DatasetTransactionState State { get; private set; }

        public Action<DatasetTransactionState> StateChangedAction
        {
            [NotNull]
            get { return _StateChangedAction; }
            // A null callback is replaced with a no-op, so ChangeState can call it without a null
            // check.
            set { _StateChangedAction = value ?? (state => { }); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Setting the current state again neither changes anything nor calls the callback.
        /// </summary>
        public void ChangeState(DatasetTransactionState newState)
        {
            if (newState != State)
            {
                State = newState;
                StateChangedAction(newState);
            }
        }

        #endregion
    }
}
