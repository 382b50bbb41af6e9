using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.Infrastructure.LightInject;
using JetBrains.Annotations;
using System;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// Counts nested dataset locks so that only the first lock and the last unlock go out to the
    /// frame. All changes to the counter happen under one lock object.
    /// </summary>
    internal sealed class DatasetLockCounter : DtmAdapterServiceComponent
    {
        private readonly Lazy<ParameterManager> _ParameterManager;
        private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;
        private int _LockCounter;

        private readonly object _DatasetLockCounterLockObject = new object();

        // PROPERTIES

        /// <summary>
        /// The <see cref="ParameterManager"/> instance.
        /// </summary>
        public ParameterManager ParameterManager => _ParameterManager.Value;

        /// <summary>
        /// The <see cref="IOutgoingCallManager"/> instance.
        /// </summary>
        public IOutgoingCallManager OutgoingCallManager => _OutgoingCallManager.Value;

        // SERVICE CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetLockCounter"/> class.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="parameterManager">The <see cref="ParameterManager"/>.</param>
        /// <param name="outgoingCallManager">The outgoing call manager.</param>
        public DatasetLockCounter(
            [Inject] [NotNull] IDtmAdapterEnvironment env,
            [Inject] [NotNull] Lazy<ParameterManager> parameterManager,
            [Inject] [NotNull] Lazy<IOutgoingCallManager> outgoingCallManager)
            : base(env)
        {
            _ParameterManager = parameterManager;
            _OutgoingCallManager = outgoingCallManager;

            // The counter starts at zero, so the first LockDataSet call is the one that reaches
            // the frame.
            _LockCounter = 0;
        }

        // METHODS

        /// <summary>
        /// Tells to the FDT Frame that a transaction is started.
        /// </summary>
        /// <returns></returns>
        public bool LockDataSet()
        {
            var lockAccepted = true;

            // This read happens outside the lock, so the logged value can be stale while another
            // thread is changing the counter.
            Logger.LogVerbose(this, "LockCounter = {0}", _LockCounter);

            lock (_DatasetLockCounterLockObject)
            {
                // Only the move from 0 to 1 asks the frame. Nested locks are accepted locally, so
                // two LockDataSet calls followed by one UnlockDataSet keep the frame locked.
                if (_LockCounter == 0)
                {
                    lockAccepted = OutgoingCallManager.LockDataSet();
                }

                // If the frame refuses, the counter is left alone, so the next attempt at zero
                // asks the frame again.
                if (lockAccepted)
                {
                    _LockCounter += 1;
                }
            }

            Logger.LogVerbose(this, "LockCounter = {0}, lockAccepted = {1}", _LockCounter, lockAccepted);
            return lockAccepted;
        }

        /// <summary>
        /// Tells to the FDT Frame that a transaction is closed.
        /// </summary> 
        /// <returns></returns>
        public bool UnlockDataSet()
        {
            var unlockAccepted = true; 

            Logger.LogVerbose(this, "LockCounter = {0}", _LockCounter);

            lock (_DatasetLockCounterLockObject) 
            {
                // Only the move from 1 to 0 releases the frame lock. If the frame refuses the
                // unlock, the counter stays at 1 and the caller sees false.
                if (_LockCounter == 1)
                {
                    unlockAccepted = OutgoingCallManager.UnlockDataSet();
                }

                if (unlockAccepted && _LockCounter > 0)
                {
                    // At zero the unlock is accepted without asking the frame, and the counter is
                    // left at zero, so the next LockDataSet still reaches the frame.
                    _LockCounter -= 1;
                }
            }

            Logger.LogVerbose(this, "LockCounter = {0}, unlockAccepted = {1}", _LockCounter, unlockAccepted);
            return unlockAccepted;
        }
 
        /// <summary>
        /// This is called when the dataset is locked from the frame side. It only raises the
        /// store's TransactionStarted event and does not touch the counter.
        /// </summary>
        public void OnLockDataset(string userName)
        { 
            ParameterManager.Dataset.DatasetStore.TriggerTransactionStarted();
        }
 
        /// <summary>
        /// This raises the store's TransactionClosed event and always returns false, whatever
        /// happens.
        /// </summary>
        public bool OnUnlockDataset(string userName)
        {
            ParameterManager.Dataset.DatasetStore.TriggerTransactionClosed();
            return false;
        }
    }
}
