/*
 * Runs queued outgoing calls on the thread behind an ISynchronizeInvoke provider. Execute appends
 * a call to a synchronized queue and asks the nested ExecutionSignal to post a signal. The signal
 * reaches the provider's thread through BeginInvoke, either directly or after a hop through a
 * ThreadPool thread when the caller is already on that thread. The handler checks that the signal
 * carries this instance's identifier and then drains the queue, running each call's
 * AsynchronousCallback in turn. ProcessPendingCalls drains the same queue on demand, and a flag
 * stops nested drains from starting a second loop.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;

using ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Tags;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DtmSemantic;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.GUIThreadProvider.Interfaces;

using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// Implements GUI thread execution support.
    /// </summary>
    internal sealed class GUIThreadExecution : DtmAdapterServiceComponent
    { 
        #region Nested types

        /// <summary>
        /// Carries the identifier of the instance that posted the signal, so the handler can ignore
        /// signals meant for another instance.
        /// </summary>
        private class ExecutionSignalEventArgs : EventArgs
        {
            public readonly int InstanceIdentifier;
            public ExecutionSignalEventArgs(Int32 instanceIdentifier)
            {
                InstanceIdentifier = instanceIdentifier;
            }
        }

        /// <summary>
        /// Passes the instance identifier and the call's formatted information to the ThreadPool
        /// work item, which posts the signal again from that thread.
        /// </summary>
        private sealed class AsynchronousExecutionParameter
        {
            public Int32 InstanceIdentifier;
            public String CallIdentifier;

            public AsynchronousExecutionParameter()
            {
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructs the GUI thread execution class.
        /// </summary>
        public GUIThreadExecution(IDtmAdapterEnvironment env, ISynchronizeInvoke guiThreadExecutionProvider) : base(env)
        {
            // Takes the next value of the shared static counter as this instance's identifier.
            createInstanceIdentifier();
            _IsProcessNextCallActive = false;
            _SyncRoot = new Object();
            // Queue.Synchronized locks each single operation; sequences of several steps here
            // still take _SyncRoot.
            _Calls = Queue.Synchronized(new Queue());
            initializeExecutionSignal(guiThreadExecutionProvider);
        }

        #endregion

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
        /// Unhooks and disposes the signal before clearing the queue; the assertion reports calls
        /// that were enqueued but never run. _Disposed is set in every case, so later Execute and
        /// ProcessPendingCalls throw ObjectDisposedException and a running drain stops at its next
        /// pass.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (!_Disposed)
                {
                    lock (_SyncRoot)
                    {
                        uninitializeExecutionSignal();
                        DbC.Assert(this, _Calls.Count == 0, "Some calls are pending in the GUI queue");
                        _Calls.Clear();
                        _Calls = null;
                    }
                }
            }
            _Disposed = true;
        }

        private void CheckDisposedState()
        {
            if (_Disposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }
        }
        #endregion

        #region Public API

        /// <summary>
        /// Executes or enqueues a call.
        /// </summary>
        public void Execute(OutgoingCall call)
        {
            if (call == null)
            {
                ExecutionEngineLog.Error(Logger, this, "Execute: about to enqueue: <null>");
            }
            CheckDisposedState();
            // Enqueue and signal happen under _SyncRoot, which processNextCall also takes to check
            // or dequeue. The call is never run on this stack; it waits in the queue until the
            // posted signal or ProcessPendingCalls drains it.
            lock (_SyncRoot)
            {
                _Calls.Enqueue(call);
                _ExecutionSignal.SendExecutionSignal(_InstanceIdentifier, call.CallContainer.FormattedCallInformation);
            }
        }

        /// <summary>
        /// Process pending calls in this queue. Execute the function handlers.
        /// </summary>
        public void ProcessPendingCalls()
        {
            CheckDisposedState();
            ExecutionEngineLog.Verbose(Logger, this, "->ProcessPendingCalls");
            // Drains the queue on the calling thread; if a drain is already running it returns
            // without doing anything.
            processNextCall();
            ExecutionEngineLog.Verbose(Logger, this, "<-ProcessPendingCalls");
        }

        #endregion

        #region Private details

        /// <summary>
        /// Example: with the counter at Int32.MaxValue this instance gets Int32.MaxValue and the
        /// counter wraps to 0 with an error logged; otherwise it gets the counter's value and the
        /// counter goes up by one.
        /// </summary>
        private void createInstanceIdentifier()
        {
            lock (this)
            {
                _InstanceIdentifier = _InstancesCounter;
                if (_InstancesCounter == Int32.MaxValue)
                {
                    _InstancesCounter = 0;
                    ExecutionEngineLog.Error(Logger, this, "Instance identifier overflow!");
                }
                else
                    _InstancesCounter++;
            }
        }

        /// <summary>
        /// Runs calls in FIFO order until the queue is empty or the object is disposed. The flag
        /// makes a nested entry return at once, for example one caused by a handler that lets
        /// another signal run; the running loop still picks up anything queued meanwhile, because
        /// it only stops when it finds the queue empty.
        /// </summary>
        private void processNextCall()
        {
            Int32 callExecutedCount = 0;

            if (_Disposed)
            {
                ExecutionEngineLog.Error(Logger, this, "processNextCall: _Disposed==true");
            }

            if (!_IsProcessNextCallActive)
            {
                _IsProcessNextCallActive = true;
                Boolean mustStop = false;

                while (!mustStop)
                {
                    if (_Disposed)
                    {
                        mustStop = true;
                        ExecutionEngineLog.Verbose(Logger, this, "processNextCall: terminate! Disposed!");
                    }

                    if (!mustStop)
                    {
                        lock (_SyncRoot)
                        {
                            // The empty check and the dequeue take the lock separately, and the
                            // dequeue step checks _Disposed again before touching the queue.
                            if (_Calls.Count == 0)
                            {
                                mustStop = true;
                                ExecutionEngineLog.Verbose(Logger, this, "processNextCall: terminate! callCount = 0: ");
                            }
                        }
                    }

                    if (!mustStop)
                    {
                        // Exceptions from a callback are logged here, so the loop goes on with the
                        // next call and the active flag is still cleared afterwards.
                        try
                        {
                            OutgoingCall call = null;
                            lock (_SyncRoot)
                            {
                                if (!_Disposed)
                                {
                                    call = (OutgoingCall)_Calls.Dequeue();
                                    if (call == null)
                                    {
                                        ExecutionEngineLog.Error(Logger, this, "processNextCall: dequeued <null>");
                                    }
                                }
                                else
                                {
                                    ExecutionEngineLog.Error(Logger, this, "processNextCall: can not dequeue: already disposed. Queue: " + (_Calls == null ? "<null>" : _Calls.Count.ToString()));
                                }
                            }
                            if (call != null)
                            {
                                ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execution of asynchronous handler function. CallMode: " + call.CallContainer.CallMode);
                                call.AsynchronousCallback(call);
                                callExecutedCount++;
                                ExecutionEngineLog.Trace(Logger, this, call.CallContainer.CallIdentifier + ": Execution of asynchronous handler function finished");
                            }
                            else
                            {
                                ExecutionEngineLog.Error(Logger, this, "processNextCall: can not execute: call container is null.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exception that should never occur should be handled at least here so the .NET exception handler may 
                            // not complain.
                            ExecutionEngineLog.Error(Logger, this, "Unhandled exception during GUI thread call", ex);
                        }
                    }
                }

                ExecutionEngineLog.Debug(Logger, this, "processNextCall: terminate: executed: " + callExecutedCount);

                // Cleared only after the loop, so entries during the drain are turned away.
                _IsProcessNextCallActive = false;
            }
            else
            {
                ExecutionEngineLog.Debug(Logger, this, "processNextCall: nothing executed -- already active");
            }
        }

        private void initializeExecutionSignal(ISynchronizeInvoke guiThreadExecutionProvider)
        {
            _ExecutionSignal = new ExecutionSignal(Env, guiThreadExecutionProvider);
            _ExecutionSignal.OnExecutionSignal += new ExecutionSignal.ExecutionSignalEvent(_ExecutionSignal_OnExecutionSignal);
        }

        private void uninitializeExecutionSignal()
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // one added in initializeExecutionSignal; signals already posted then find no
            // subscriber and do nothing.
            _ExecutionSignal.OnExecutionSignal -= new ExecutionSignal.ExecutionSignalEvent(_ExecutionSignal_OnExecutionSignal);
            _ExecutionSignal.Dispose();
            _ExecutionSignal = null;
        }

        private void _ExecutionSignal_OnExecutionSignal(object sender, ExecutionSignalEventArgs e)
        {
            Int32 instanceIdentifier = e.InstanceIdentifier;

            ExecutionEngineLog.Trace(Logger, this, "Enter in GUI Thread: Instance identifier: " + instanceIdentifier);
            try
            {
                // Signals carrying another instance's identifier are ignored.
                if (instanceIdentifier == _InstanceIdentifier)
                {
                    ExecutionEngineLog.Trace(Logger, this, "Execute next call on GUI Thread ...");
                    processNextCall();
                }
            }
            catch (Exception ex)
            {
                ExecutionEngineLog.Error(Logger, typeof(GUIThreadExecution), "Error in execution signal handler. Unexpected exception catched.", ex);
            }
            ExecutionEngineLog.Trace(Logger, typeof(ExecutionSignal), "Leave GUI Thread ...");
        }
        #endregion

        #region ExecutionSignal

        /// <summary>
        /// Moves execution onto the provider's thread: it posts onExecutionSignal with BeginInvoke,
        /// which raises OnExecutionSignal there.
        /// </summary>
        private class ExecutionSignal : DtmAdapterServiceComponent, IDisposable
        {
            public delegate void ExecutionSignalEvent(object sender, ExecutionSignalEventArgs args);
            public event ExecutionSignalEvent OnExecutionSignal;

            public ExecutionSignal(IDtmAdapterEnvironment env, ISynchronizeInvoke guiThreadExecutionProvider) : base(env)
            {
                DbC.RequireParameterNotNull(this, guiThreadExecutionProvider);
                _GUIThreadExecutionProvider = guiThreadExecutionProvider;
            }

            /// <summary>
            /// Common interface function from IDisposable.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(Boolean disposing)
            {
                if (disposing)
                {
                    if (!_Disposed)
                    {
                        _GUIThreadExecutionProvider = null;
                    }
                }
                _Disposed = true;
            }

            /// <summary>
            /// When the caller is not on the provider's thread, BeginInvoke posts the signal and
            /// returns without waiting. Otherwise the signal is not raised inline: a ThreadPool
            /// work item calls this method again from a pool thread, where InvokeRequired is
            /// evaluated anew.
            /// </summary>
            public void SendExecutionSignal(Int32 instanceIdentifier, String callIdentifier)
            {
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Entering SendExecutionSignal");

                // Argument array for BeginInvoke, matching the (sender, args) signature of
                // ExecutionSignalEvent.
                Object[] parameter = new Object[] { this, new ExecutionSignalEventArgs(instanceIdentifier) };

                if (_GUIThreadExecutionProvider.InvokeRequired)
                {
                    ExecutionEngineLog.Debug(Logger, this, callIdentifier + ": Queue call for GUI Thread.");
                    _GUIThreadExecutionProvider.BeginInvoke(new ExecutionSignalEvent(onExecutionSignal), parameter);
                }
                else
                {
                    AsynchronousExecutionParameter callIdentifierParameter = new AsynchronousExecutionParameter();
                    callIdentifierParameter.InstanceIdentifier = instanceIdentifier;
                    callIdentifierParameter.CallIdentifier = callIdentifier;

                    ExecutionEngineLog.Debug(Logger, this, callIdentifier + ": Queue call for GUI Thread on ThreadPool thread.");
                    // use thread pool 
                    System.Threading.ThreadPool.QueueUserWorkItem(asyncCallHandler, callIdentifierParameter);
                }
                ExecutionEngineLog.Trace(Logger, this, callIdentifier + ": Leave SendExecutionSignal");
            }

            /// <summary>
            /// Runs on a ThreadPool thread; errors while posting the signal are only logged,
            /// because an exception leaving a ThreadPool work item would end the process.
            /// </summary>
            private void asyncCallHandler(Object parameter)
            {
                AsynchronousExecutionParameter asyncParams = parameter as AsynchronousExecutionParameter;
                ExecutionEngineLog.Trace(Logger, this, asyncParams.CallIdentifier + ": Entering ThreadPool thread...");
                try
                {
                    SendExecutionSignal(asyncParams.InstanceIdentifier, asyncParams.CallIdentifier);
                }
                catch (Exception ex)
                {
                    ExecutionEngineLog.Error(Logger, this, asyncParams.CallIdentifier + ": Error while queuing call for GUI Thread on ThreadPool thread.", ex);
                }
                ExecutionEngineLog.Trace(Logger, this, asyncParams.CallIdentifier + ": Leaving ThreadPool thread...");
            }

            /// <summary>
            /// Runs on the provider's thread; does nothing when no handler is attached, as after
            /// uninitializeExecutionSignal.
            /// </summary>
            private void onExecutionSignal(object sender, ExecutionSignalEventArgs e)
            {
                if (OnExecutionSignal != null)
                    OnExecutionSignal.Invoke(sender, e);
            }

            ISynchronizeInvoke _GUIThreadExecutionProvider;
            protected Boolean _Disposed;
        }
        #endregion
        #region Data members
        /// <summary>
        /// Pending OutgoingCall objects in FIFO order; set to null by Dispose.
        /// </summary>
        Queue _Calls;
        ExecutionSignal _ExecutionSignal;

        /// <summary>
        /// Shared by all instances; source of each _InstanceIdentifier.
        /// </summary>
        static Int32 _InstancesCounter;
        Int32 _InstanceIdentifier;

        /// <summary>
        /// Re-entry guard for processNextCall, held for the whole drain.
        /// </summary>
        Boolean _IsProcessNextCallActive;
        /// <summary>
        /// Guards the queue's check and dequeue steps, Execute's enqueue and Dispose.
        /// </summary>
        Object _SyncRoot;
        Boolean _Disposed;
        #endregion
    }
}
