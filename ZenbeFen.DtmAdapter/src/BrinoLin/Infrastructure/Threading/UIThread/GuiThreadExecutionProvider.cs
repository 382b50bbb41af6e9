using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Pipes;
using System.Text;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread
{
    /// <summary>
    /// Provider for the GUI thread asynchronous invoking via the <see cref="ISynchronizeInvoke"/> interface. 
    /// </summary>
    /// <remarks>InterpreterDtm.UserInterface calls the class via IFdiDtmGuiThreadCallback.
    /// When sessionSystem has been created the instance of manager class has been registered and it's <see cref="ISynchronizeInvoke"/> method can be used.</remarks>
    internal sealed class GuiThreadExecutionProvider : ISynchronizeInvoke, IFdiDtmGuiThreadCallback
    {
        /// <summary>
        /// GUI thread identifier.
        /// </summary>
        private readonly int _GuiThreadId;

        /// <summary>
        /// DTM adapter instance Id
        /// </summary>
        private readonly string _ClientIdentifier;

        /// <summary>
        /// Client identifier bytes coded with the default encoding
        /// </summary>
        private readonly byte[] _ClientIdentifierBytes;

        /// <summary>
        /// GUI thread named pipe client
        /// </summary>
        private NamedPipeClientStream _NamedPipeClientStream;

        /// <summary>
        /// Queue for asynchronous invocations.
        /// </summary>
        private readonly Queue<AsyncDelegateContainer> _DelegateQueue;

        /// <summary>
        /// Flag for connection state of the Named pipes client
        /// </summary>
        private volatile bool _Conntected;
        
        /// <summary>
        /// Constructor of the <see cref="GuiThreadExecutionProvider"/> class.
        /// </summary>
        /// <param name="guiThreadId">GUI thread identifier.</param>
        /// <param name="clientIdentifier">Identifier for DTM adapter instance.</param>
        /// <remarks>Used by the <see cref="GuiThreadExecutionManager"/> class.</remarks>
        internal GuiThreadExecutionProvider(int guiThreadId, string clientIdentifier)
        {
            // Zero (no thread) is rejected, since InvokeRequired compares against this value. A
            // valid id may be negative: Mono gives the native thread identifier cut to an int.
            DbC.Require(this, guiThreadId != 0, "Invalid GUI thread identifier.");
            _GuiThreadId = guiThreadId;
            _ClientIdentifier = clientIdentifier;
            // These bytes are written to the pipe on every BeginInvoke, so the receiver gets the
            // identifier in the system default encoding.
            _ClientIdentifierBytes = Encoding.Default.GetBytes(clientIdentifier);
            _DelegateQueue = new Queue<AsyncDelegateContainer>();
            _Conntected = false;
            _NamedPipeClientStream = null;
        }

        /// <summary>
        /// Executes the specified delegate asynchronously with the specified arguments, on the thread that host computing code assign to, and returns the result immediately.
        /// </summary>
        /// <param name="method">A <see cref="Delegate"/> to a method that takes parameters of the same number and type that are contained in args.</param>
        /// <param name="args">An array of objects to pass as arguments to the given method.</param>
        /// <returns>Asynchronous result which allows waiting for the execution.</returns>
        /// <remarks>This method is implementation of the <see cref="ISynchronizeInvoke"/> interface.</remarks>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            DbC.RequireParameterNotNull(this, method); // methdo must be not null
            DbC.RequireParameterNotNull(this, args);   // arguments can not be null
            
            // create asynchronous container
            AsyncDelegateContainer asyncDelegateContainer = new AsyncDelegateContainer(method, args);
            // The queue is shared between caller threads and the UI-thread callback, so every
            // enqueue and dequeue holds the queue lock.
            lock (_DelegateQueue)
            {
                // and enqueue the asynchronous delegate container for the execution
                _DelegateQueue.Enqueue(asyncDelegateContainer);
            }

            // check if we have established pipe connection
            NamedPipeClientStream pipeClientStream = EnsureConnected() ? _NamedPipeClientStream : null;
            if (pipeClientStream != null)
            {
                // and if so send identifier for UI thread to called next iteration of message pump
                pipeClientStream.WriteAsync(_ClientIdentifierBytes, 0, _ClientIdentifierBytes.Length);
                // Each enqueued container gets one signal; the UI side answers each signal with
                // one GuiThreadCallback, which dequeues exactly one container. If the pipe cannot
                // connect, the container stays queued and no signal is sent.
                pipeClientStream.Flush();
            }

            // return inteface for accessing asynchronous container
            return asyncDelegateContainer;
        }

        /// <summary>
        /// Waits until the <paramref name="result"/> has been executed.
        /// </summary>
        /// <param name="result">Asynchronous result returned by <see cref="BeginInvoke"/>.</param>
        /// <returns>Result of the delegate execution.</returns>
        /// <remarks>This method is implementation of the <see cref="ISynchronizeInvoke"/> interface.</remarks>
        public object EndInvoke(IAsyncResult result)
        {
            // Only containers created by this provider can be ended; any other IAsyncResult fails
            // the check.
            DbC.Require(this, result is AsyncDelegateContainer, "Wrong parameter type.");
            // Without a pipe connection the UI thread was never signalled, so waiting would block
            // forever; the check fails first instead.
            DbC.Require(this, _Conntected, "It was not possible to invoke the main thread.");

            AsyncDelegateContainer ac = (AsyncDelegateContainer)result;
            // The wait blocks until the UI thread has run the delegate. ExecutionResult is read
            // after Dispose, which is allowed because that getter only checks completion.
            ac.AsyncWaitHandle.WaitOne();
            ac.Dispose();
            // return result
            return ac.ExecutionResult;
        }

        /// <summary>
        /// Executes the specified delegate with the specified arguments, on the thread that host computing code assign to.
        /// </summary>
        /// <param name="method">A <see cref="Delegate"/> to a method that takes parameters of the same number and type that are contained in args.</param>
        /// <param name="args">An array of objects to pass as arguments to the given method.</param>
        /// <returns>An object that contains the return value from the delegate being invoked, or null if the method being invoked has no return value.</returns>
        /// <remarks>This method is implementation of the <see cref="ISynchronizeInvoke"/> interface.</remarks>
        public object Invoke(Delegate method, object[] args)
        {
            // Calling this on the UI thread itself blocks that thread while it waits for its own
            // callback, so callers check InvokeRequired first.
            return EndInvoke(BeginInvoke(method, args));
        }

        /// <summary>
        /// Gets a value indicating whether the caller must call <see cref="Invoke"/> when calling an object that implements this interface.
        /// </summary>
        public bool InvokeRequired
        {
            // Checks if the code is being executed in the UI thread where this invoker was
            // created.
            get { return _GuiThreadId != AppDomain.GetCurrentThreadId(); }
        }

        /// <summary>
        /// Provides access to the client identifier allowing the callback receiver to identify the caller.
        /// </summary>
        /// <returns>Unique identifier about the caller.</returns>
        public string GetClientIdentifier()
        {
            return _ClientIdentifier;
        }

        /// <summary>
        /// Callback event method to called by an external system to invoke a function in GUI thread.
        /// </summary>
        public void GuiThreadCallback()
        {
            AsyncDelegateContainer ac = null;
            lock (_DelegateQueue)
            {
                // An empty queue is a harmless no-op, which covers signals that arrive with no
                // work queued.
                if (_DelegateQueue.Count > 0)
                {
                    ac = _DelegateQueue.Dequeue();
                }
            }

            if (ac != null)
            {
                // The delegate runs outside the queue lock, so other threads can enqueue new work
                // while it executes.
                ac.Invoke();
            }
        }

        /// <summary>
        /// Releases resources used by the current instance.
        /// </summary>
        public void Close()
        {
            // we been closed by peer do not reopen
            _Conntected = true;
            // Close can be called more than once; the null check and reset make later calls skip
            // the pipe.
            if (_NamedPipeClientStream != null)
            {
                _NamedPipeClientStream.Close();
                _NamedPipeClientStream.Dispose();
                _NamedPipeClientStream = null;
            }
        }

        /// <summary>
        /// Ensures that the connection to the GUI thread request pipe is established.
        /// </summary>
        /// <returns>True: the pipe is connected. False: in other case.</returns>
        private bool EnsureConnected()
        {
            // Once the flag is set, by a successful connect or by Close, no further connect
            // attempt is made.
            if (_Conntected == true)
            {
                // connection has been established
                return true;
            }

            // A pipe object is created only once. If that first connect fails, the object stays
            // non-null and every later call returns false without trying again.
            if (_NamedPipeClientStream == null)
            {
                // The pipe name includes the adapter instance id, so each adapter instance signals
                // its own UI-side listener.
                string pipeName = string.Format("iDTM-FDI.GuiThreadRequestPipe.{0}", _ClientIdentifier);
                _NamedPipeClientStream = new NamedPipeClientStream(pipeName);
                try
                {
                    // The connect waits up to 1000 ms; a timeout or any other failure leaves the
                    // provider unconnected and is not rethrown.
                    _NamedPipeClientStream.Connect(1000);
                    _Conntected = true;
                }
                catch (Exception)
                {
                    _Conntected = false;
                }
            }

            return _Conntected;
        }
    }
}
