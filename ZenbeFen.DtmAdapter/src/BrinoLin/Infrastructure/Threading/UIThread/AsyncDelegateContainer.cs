using System;
using System.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread
{
    /// <summary>
    /// Container for the asynchronous delegations execution.
    /// </summary>
    internal class AsyncDelegateContainer : IAsyncResult, System.IDisposable
    {
        /// <summary>
        /// Construcotr of the <see cref="AsyncDelegateContainer"/> class.
        /// </summary>
        /// <param name="del">Delegation.</param>
        /// <param name="args">Parameters for the delegation call.</param>
        /// <remarks>Use this contructor to define parameters for the delegation call.</remarks>
        internal AsyncDelegateContainer(Delegate del, object[] args)
        {
            // Both the delegate and the argument array are required; an empty array is accepted
            // for parameterless delegates.
            DbC.RequireParameterNotNull(this, del);
            DbC.RequireParameterNotNull(this, args);

            _Delegate = del;
            _Arguments = args;
            _IsCompleted = false;
            // The event starts unsignalled; Invoke sets it once the delegate has run, and it stays
            // set so any number of waiters are released.
            _ExecutionFinished = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Disposes resource used by the current instance of the class.
        /// </summary>
        /// <remarks>Use this method when instance of the class is no longer needed.</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);   
        }

        /// <summary>
        /// Disposes resource used by the current instance of the class.
        /// </summary>
        /// <param name="disposing">Indicator whether the method is called from the <see cref="Dispose"/> method or internally.</param>
        /// <remarks>Use this method when instance of the class is no longer needed.</remarks>
        private void Dispose(bool disposing)
        {
            // Locking on the instance serialises disposal with the completion step in Invoke and
            // with IsCompleted, which lock the same object.
            lock (this)
            {
                // If you need thread safety, use a lock around these  
                // operations, as well as in your methods that use the resource. 
                if (disposing)
                {
                    // A second Dispose call skips closing the wait handle again, so disposing
                    // repeatedly does nothing more than the first time.
                    if (_Disposed == false)
                    {
                        _ExecutionFinished.Close();
                        _Delegate = null;
                    }
                }
                // The flag is set even when disposing is false, so later calls to Invoke,
                // AsyncWaitHandle and CompletedSynchronously fail their not-disposed check.
                _Disposed = true;
            }
        }

        /// <summary>
        /// Invoks method defined by <see cref="Delegate"/> property using parameters defined by <see cref="AsyncState"/> property.
        /// </summary>
        /// <remarks>This method allow invoke method defined from another thread using parameters. Result of this invokation can be obtained via <see cref="ExecutionResult"/> property.</remarks>
        public void Invoke()
        {
            // A container runs at most once; a second Invoke or one after Dispose fails the
            // contract checks.
            DbC.RequireNotDisposed(this, _Disposed);
            DbC.Require(this, _IsCompleted == false, "The execution is already completed.");

            // DynamicInvoke runs outside the lock, so a slow delegate does not block readers of
            // IsCompleted. An exception thrown here still completes the container and signals the
            // wait handle before it propagates to the caller of Invoke.
            try
            {
                _Result = _Delegate.DynamicInvoke(_Arguments);
            }
            finally
            {
                // The completion flag and the event are set together under the lock, so no reader sees
                // the flag set while the event is still unsignalled.
                lock (this)
                {
                    _IsCompleted = true;
                    _ExecutionFinished.Set();
                }
            }
        }

        /// <summary>
        /// Gets an <see cref="Boolean"/> indicating whether method invoking defined by <see cref="Delegate"/> was completed.
        /// </summary>
        public bool IsCompleted
        {
            get {
                bool isCompleted;
                lock (this)
                {
                    isCompleted = _IsCompleted;
                }
                return isCompleted;
            }
        }
        /// <summary>
        /// Gets wait handle which wait until delegate execution is finished.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // After Dispose the handle is closed, so the disposed check comes first and stops
                // callers from waiting on a closed handle.
                DbC.RequireNotDisposed(this, _Disposed);

                return _ExecutionFinished;
            }
        }

        /// <summary>
        /// Gets arguments defined for the current delegation.
        /// </summary>
        public Object AsyncState
        {
            get { return _Arguments; }
        }

        /// <summary>
        /// Gest always <see cref="Boolean.False"/>.
        /// This class doesn't support the <see cref="IAsyncResult.CompletedSynchronously"/> property type and always returns <see cref="Boolean.False"/> .
        /// </summary>
        public bool CompletedSynchronously
        {
            get
            {
                DbC.RequireNotDisposed(this, _Disposed);

                return false;
            }
        }

        /// <summary>
        /// Gets result of the method invoking ddefined by <see cref="Delegate"/> property.
        /// </summary>
        public Object ExecutionResult 
        {
            get {
                // The result is read only after completion; reading it earlier fails the contract
                // check instead of returning null.
                DbC.Require(this, _IsCompleted, "Execution is not completed and is still in progress. Please wait until execution is finished.");
                return _Result;
            }
        }
        

        #region Private atributes

        /// <summary>
        /// Delegation object.
        /// </summary>
        private Delegate _Delegate;
        /// <summary>
        /// Arguments for the delegate invoking.
        /// </summary>
        private object[] _Arguments;
        /// <summary>
        /// Indicates whether execution of the delegate is completed.
        /// </summary>
        private bool _IsCompleted;
        /// <summary>
        /// Result of the delegate execution.
        /// </summary>
        private object _Result;
        /// <summary>
        /// Indicates whether delegate execution is finished.
        /// </summary>
        private ManualResetEvent _ExecutionFinished;
        /// <summary>
        /// Indicador if the instance has been disposed. 
        /// </summary>
        private bool _Disposed;
        #endregion
    }
}
