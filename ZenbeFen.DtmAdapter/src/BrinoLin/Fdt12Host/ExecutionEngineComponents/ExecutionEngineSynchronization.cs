/*
 * Serializes host code run for DTM calls through one auto-reset event. Enter waits for the signal
 * and Exit sets it again, so only one caller at a time gets past Enter until an Exit follows. Exit
 * can also record a call in a reference-counted table, which keeps shutdown waiting until that
 * call has been entered again as many times. EnterShutdown loops until the table holds no blocking
 * calls; it does not count the shutdown call itself or thread-pool asynchronous notifications.
 * Dispose releases the table and the event, after which Enter and Exit only log a warning.
 */
using System;
using System.Collections;
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Tags;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DtmSemantic;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces;

using Fdt.Dtm.CommonComponent.Contract;
using FdtTypes=Fdt.Datatypes;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// Synchronization helper for execution engine context and close events.
    /// </summary>
    internal class ExecutionEngineSynchronization : DtmAdapterServiceComponent, IDisposable
    {
        /// <summary>
        /// Constructs the synchronization helper.
        /// </summary>
        /// <param name="env">Adapter environment.</param>
        public ExecutionEngineSynchronization(IDtmAdapterEnvironment env) : base(env)
        {
            // Maps each ICallContainer to a boxed int count of Exit(..., true) calls not yet
            // matched by an Enter for that call.
            _ActiveCallsThatDisableClose = new Hashtable();
            // Created signalled so the first Enter passes at once; each later Enter needs an Exit
            // to set the event again.
            _SyncEvent = new AutoResetEvent(true);
        }

        #region IDisposable Members

        /// <summary>
        /// Common interface function from IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs under lock(this). The table and event are released only once, and only when
        /// disposing; _Disposed is set in every case, so later Enter and Exit calls log a warning
        /// and return.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            lock (this)
            {
                if (disposing)
                {
                    if (!_Disposed)
                    {
                        ExecutionEngineLog.Trace(Logger, this, "Destroying of execution engine synchronization helper.");
                        _ActiveCallsThatDisableClose = null;
                        _SyncEvent.Close();
                        _SyncEvent = null;
                    }
                }
                _Disposed = true;
            }
        }

        #endregion

        #region Public API

        /// <summary>
        /// Startup function to indicate that we have entered an asynchronous startup.
        /// </summary>
        internal void EnterStartup()
        {
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: -> Enter for startup function.");
            // With a null call, Enter only waits on the event and changes no counters.
            Enter(0, null);
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: <- Enter for startup function.");
        }

        /// <summary>
        /// Startup function to indicate that the task finished.
        /// </summary>
        internal void ExitStartup()
        {
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: -> Exit for startup function.");
            Exit(0, null);
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: <- Exit for startup function.");
        }

        /// <summary>
        /// Startup function to indicate that we want to close and the context is suspended.
        /// </summary>
        internal void EnterShutdown(ICallContainer shutdownCall)
        {
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: -> Enter for shutdown function.");
            // Runs the close loop with a null call, so no counter is lowered after the wait;
            // shutdownCall is only used to leave that call out of the blocking check.
            Enter(0, null, shutdownCall, true);
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: <- Enter for shutdown function.");
        }

        /// <summary>
        /// Startup function to indicate that close was finished.
        /// </summary>
        internal void ExitShutdown()
        {
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: -> Exit for shutdown function.");
            // Sets the event, letting one caller waiting in Enter continue.
            Exit(0, null);
            ExecutionEngineLog.Trace(Logger, this, "0: Sync region: <- Exit for shutdown function.");
        }


        /// <summary>
        /// The first code in the host that is executed due to a notification or request of the DTM.
        /// Synchronization function to indicate that we have entered a call.
        /// </summary>
        /// <param name="call">Currently active call.</param>
        internal void Enter(int sourceCodePosition, ICallContainer call)
        {
            // Normal path: waits on the event without the shutdown check.
            Enter(sourceCodePosition, call, null, false);
        }

        /// <summary>
        /// The last code in the host that was executed due to a notification or request of the DTM.
        /// Synchronization function to indicate that we have exit a call.
        /// </summary>
        /// <param name="call">Currently active call.</param>
        internal void Exit(int sourceCodePosition, ICallContainer call)
        {
            Exit(sourceCodePosition, call, false);
        }

        /// <summary>
        /// Synchronization function to indicate that we have exit a call.
        /// </summary>
        /// <param name="call">Currently active call.</param>
        /// <param name="disableClose">True to disable the close of the execution engine during the remaining live time of the call.</param>
        internal void Exit(int sourceCodePosition, ICallContainer call, bool disableClose)
        {
            // Exit sets the event even without a preceding Enter; an AutoResetEvent holds at most
            // one signal, so several Exits in a row still let only one later Enter through.
            if (!_Disposed)
            {
                int callIdentifier = 0;
                string callInformation = "<null>";
                if (call != null)
                {
                    callIdentifier = call.CallIdentifier;
                    callInformation = call.FormattedCallInformation;
                }
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: -> Exit for call: " + callInformation
                    + ", Pos: " + sourceCodePosition);

                if (call != null)
                {
                    if (disableClose)
                    {
                        // Example: two Exit(pos, X, true) calls leave X at 2; the next Enter with
                        // X lowers it to 1 and the one after removes X, after which X no longer
                        // holds up shutdown.
                        lock (_ActiveCallsThatDisableClose.SyncRoot)
                        {
                            object OCPCounter = _ActiveCallsThatDisableClose[call];
                            int ReferenceCounter = 0;

                            if (OCPCounter != null)
                                ReferenceCounter = (int)OCPCounter;

                            ReferenceCounter++;
                            ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: Disable system shutdown until next " + ReferenceCounter + " Enter(s) for call: " + callInformation
                                + ", Pos: " + sourceCodePosition);
                            _ActiveCallsThatDisableClose[call] = ReferenceCounter;
                        }
                    }
                }
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: <- Exit for call: " + callInformation
                    + ", Pos: " + sourceCodePosition);

                // Set comes after the table update, so a shutdown loop woken by it sees the new
                // count.
                _SyncEvent.Set();
            }
            else
            {
                ExecutionEngineLog.Warn(Logger, this, "Already Disposed!  Sync region: <- Exit for call Pos: " + sourceCodePosition);
            }
        }

        /// <summary>
        /// Waits for the event, then, if call is in the disable-close table, removes one count for
        /// it. In close mode the plain wait is replaced by a loop that only goes on once
        /// getActiveCalls reports no blocking calls.
        /// </summary>
        private void Enter(int sourceCodePosition, ICallContainer call, ICallContainer shutdownCall, bool closeExecutionEngine)
        {
            if (!_Disposed)
            {
                int callIdentifier = 0;
                string callInformation = "<null>";
                if (call != null)
                {
                    callIdentifier = call.CallIdentifier;
                    callInformation = call.FormattedCallInformation;
                }
                // trace: working code, entered synchronized code ...
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: -> Enter for call: " + callInformation
                    + ", Pos: " + sourceCodePosition);
                for (; ; )
                {
                    // Close mode: when no blocking call is listed the loop ends without waiting on
                    // the event, leaving the signal as it was.
                    if (closeExecutionEngine)
                    {
                        string activeCalls;
                        bool activeCallsWhileShutdown = getActiveCalls(shutdownCall, out activeCalls);

                        ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: Active calls: " + activeCalls 
                           + ", Pos: " + sourceCodePosition);

                        if (!activeCallsWhileShutdown)
                            break;

                        ExecutionEngineLog.Warn(Logger, this, callIdentifier + ": Sync region: Wait for active calls during the shutdown: " 
                            + activeCalls + ", Pos: " + sourceCodePosition);
                        // A successful wait consumes the signal and the table is checked again;
                        // after a 10-second timeout the event is set, so the next pass's wait
                        // returns at once and the check is repeated.
                        if (!_SyncEvent.WaitOne(10000))
                            _SyncEvent.Set();
                    }
                    else
                    {
                        // Blocks until an Exit, or the initial signalled state, lets this caller
                        // through.
                        _SyncEvent.WaitOne();
                        break;
                    }
                }
                if (closeExecutionEngine)
                {
                    ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: No active calls to wait, continue shutdown, Pos: " 
                        + sourceCodePosition);
                }

                // The count is lowered only after the wait, so a call that is still listed keeps
                // blocking shutdown until it re-enters.
                lock (_ActiveCallsThatDisableClose.SyncRoot)
                {
                    if (call != null)
                    {
                        if (_ActiveCallsThatDisableClose.Contains(call))
                        {
                            int ReferenceCounter = (int)_ActiveCallsThatDisableClose[call];

                            if (ReferenceCounter > 1)
                            {
                                _ActiveCallsThatDisableClose[call] = ReferenceCounter - 1;
                            }
                            else
                            {
                                // A stored count below 1 fails this assertion; the entry is
                                // removed either way.
                                DbC.Assert(this, ReferenceCounter == 1, "Error in counter of active calls");
                                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: Remove blocking of shutdown call during the call: " + callInformation
                                    + ", Pos: " + sourceCodePosition);
                                _ActiveCallsThatDisableClose.Remove(call);
                            }
                        }
                    }
                }
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Sync region: <- Enter for call: " + callInformation
                    + ", Pos: " + sourceCodePosition);
            }
            else
            {
                ExecutionEngineLog.Warn(Logger, this, "Already Disposed!  Sync region: -> Enter for call Pos: " + sourceCodePosition);
            }
        }

        /// <summary>
        /// Returns true if any entry is neither the shutdown call nor a ThreadPool asynchronous
        /// notification, and builds a "name(tag); " list of all entries for logging. With
        /// shutdownCall null every entry is tagged as ignored, so the result is false. Example:
        /// entries A and B, shutdownCall A, B a ThreadPool async notification: activeIgnoredCalls
        /// stays 0, the error is logged and false is returned.
        /// </summary>
        private bool getActiveCalls(ICallContainer shutdownCall, out string activeCalls)
        {
            bool activeCallsWhileShutdown = false;
            activeCalls = string.Empty;
            lock (_ActiveCallsThatDisableClose.SyncRoot)
            {
                int activeIgnoredCalls = 0;
                bool ignoredAsyncNotification = false;
                foreach (DictionaryEntry item in _ActiveCallsThatDisableClose)
                {
                    ICallContainer call = (ICallContainer)item.Key;
                    CallRuntimeInformation activeCall = (call as CallRuntimeInformation);
                    activeCalls += ((ICallContainer)item.Key).FormattedCallInformation;

                    if (shutdownCall == null 
                     || shutdownCall != null && (object)call == shutdownCall)
                    {
                        activeCalls += "(Ignored-Shutdown)";
                    }
                    else if(   activeCall != null
                               && activeCall.IsAsynchronous()
                               && activeCall.GetAsynchronousExecutionMode() == ThreadModes.ThreadPool
                               && activeCall.GetAsynchronousCallType() == AsynchronousCallType.AsynchronousNotification
                             )
                    {
                        activeCalls += "(Ignored-AsyncNotification)";
                        ignoredAsyncNotification = true;
                    }
                    else
                    {
                        // Counts the entries that must be entered again before shutdown proceeds.
                        activeIgnoredCalls++;
                    }
                    activeCalls += "; ";
                }
                if (activeIgnoredCalls > 0)
                    activeCallsWhileShutdown = true;
                // Logged when the only remaining entries are ignored async notifications, since
                // shutdown then continues without waiting for them.
                if(activeIgnoredCalls == 0 && ignoredAsyncNotification)
                    ExecutionEngineLog.Error(Logger, this, "ignore (do not wait for) an active ThreadPool-AsyncNotification before calling OnPreparedToRelease: " + activeCalls);
            }
            return activeCallsWhileShutdown;
        }

        #endregion

        #region Private API

        /// <summary>
        /// Auto-reset: each Set releases one waiter, and the event resets itself once a wait
        /// succeeds.
        /// </summary>
        AutoResetEvent _SyncEvent;

        /// <summary>
        /// Keys are ICallContainer objects, values boxed reference counts; guarded by its SyncRoot.
        /// </summary>
        Hashtable _ActiveCallsThatDisableClose;

        /// <summary>
        /// Flag to indicate disposed state.
        /// </summary>
        Boolean _Disposed;

        #endregion
    }
}
