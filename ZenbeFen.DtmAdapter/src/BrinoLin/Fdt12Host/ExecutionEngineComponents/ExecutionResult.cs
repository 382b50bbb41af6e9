using System;
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Events;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;

using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    #region ExecutionResult
    /// <summary>
    /// Implements a class to represent execution results.
    /// </summary>
    internal sealed class ExecutionResult
    {
        #region Construction

        /// <summary>
        /// Constructs the execution result object.
        /// </summary>
        public ExecutionResult()
        {
            _SyncEvent = new ManualResetEvent(false);
            _Result = BrinoLinException.Success;
            ResponseValue = null;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Clears a return reason from the internal state.
        /// </summary>
        /// <param name="reason">Return reason to clear.</param>
        public void ClearInterruptionReason(ExecutionInterruptionReason reason)
        {
            lock (this)
            {
#if !DOTNET_FRAMEWORK_20
                _InterruptionReason &= ~reason;
#else
                _InterruptionReason = (ExecutionInterruptionReason)((Int32)_InterruptionReason & ~(Int32)reason);
#endif
            }
        }

        /// <summary>
        /// Interrupts the waiting caller with the given reason.
        /// </summary>
        /// <param name="reason">Reason of the interruption.</param>
        public void Interrupt(ExecutionInterruptionReason reason)
        {
            lock (this)
            {
                _InterruptionReason |= reason;
                if (_SyncEvent != null)
                {
                    _SyncEvent.Set();
                }
            }
        }

        /// <summary>
        /// Wait for result.
        /// </summary>
        public void WaitForInterruption()
        {
            if (_SyncEvent != null)
            {
                // Wait for return or exception.
                _SyncEvent.WaitOne();
                lock (this)
                {
                    // Reset for further use.
                    if (_SyncEvent != null)
                    {
                        _SyncEvent.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Check whether this result is finished or not.
        /// </summary>
        /// <returns>True if the function was returned or an exception occured.</returns>
        public Boolean IsFinished()
        {
            lock (this)
            {
#if !DOTNET_FRAMEWORK_20
                return (_InterruptionReason & ExecutionInterruptionReason.FunctionFinished) > 0;
#else
                return ((Int32)_InterruptionReason & (Int32)ExecutionInterruptionReason.FunctionFinished) > 0;
#endif
            }
        }

        /// <summary>
        /// Check whether a fatal error occured or not.
        /// </summary>
        /// <returns>True if the interruption was caused by a fatal error.</returns>
        public Boolean IsFatalError()
        {
            lock (this)
            {
#if !DOTNET_FRAMEWORK_20
                return (_InterruptionReason & ExecutionInterruptionReason.FatalError) > 0;
#else
                return ((Int32)_InterruptionReason & (Int32)ExecutionInterruptionReason.FatalError) > 0;
#endif
            }
        }
        /// <summary>
        /// Check whether there is a want to call synchronously or not.
        /// </summary>
        /// <returns>True if the function should indicate nested calls.</returns>
        public Boolean IsSynchronousNestedCall()
        {
            lock (this)
            {
#if !DOTNET_FRAMEWORK_20
                return (_InterruptionReason & ExecutionInterruptionReason.WantSynchronousCall) > 0;
#else
                return ((Int32)_InterruptionReason & (Int32)ExecutionInterruptionReason.WantSynchronousCall) > 0;
#endif
            }
        }

        /// <summary>
        /// Closes the execution result and frees and resources
        /// allocated during lifetime. Do not leave without
        /// Close() being called.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (_SyncEvent != null)
                {
                    _SyncEvent.Close();
                    _SyncEvent = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the last result of the corresponding call.
        /// </summary>
        public BrinoLinException Result
        {
            get
            {
                BrinoLinException result;
                lock (this)
                {
                    result = _Result;
                }
                return result;
            }
            set
            {
                lock (this)
                {
                    _Result = value;
                }
            }
        }

        /// <summary>
        /// The location where the return value is stored.
        /// </summary>
        public Object ResponseValue;

        #endregion

        #region Private behavior

        /// <summary>
        /// Determines whether the function is finished. A function can force return if it wants
        /// to call synchronously for instance to call a handle implemented by the hammering code.
        /// </summary>
        private ExecutionInterruptionReason _InterruptionReason;

        /// <summary>
        /// The result that is returned back to the process that hammer interface function we
        /// are currently running in.
        /// </summary>
        private BrinoLinException _Result;

        /// <summary>
        /// Event to signal that exception or result is available.
        /// </summary>
        private ManualResetEvent _SyncEvent;

        #endregion
    }
    #endregion
}
