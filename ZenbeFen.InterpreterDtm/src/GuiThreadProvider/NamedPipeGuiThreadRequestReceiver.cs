using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    /// <summary>
    /// This class implemets GUI threat receiver via named pipe
    /// </summary>
    internal class NamedPipeGuiThreadRequestReceiver : IGuiThreadRequestReceiver, IDisposable
    {
        #region Public Events

        /// <summary>
        /// Occurs when send data form GUI thread
        /// </summary>
        public event EventHandler<GuiThreadRequestReceivedEventArgs> GuiThreadRequestReceived;

        /// <summary>
        /// Occurs when client from DTM container was stopped
        /// </summary>
        public event EventHandler ClientStopped;

        #endregion

        #region Private Fields

        /// <summary>
        /// Named pipe server stream which receive the function call string from
        /// another process  which execute the "Interpreter DTM object".
        /// </summary>
        private NamedPipeServerStream _NamedPipeServerStream;

        #endregion

        #region Public Methods

        /// <summary>
        /// Strat to receive function calls from container
        /// </summary>
        /// <param name="clientIdentifier">Container identifier for connection</param>
        public void StartReceiver(string clientIdentifier)
        { 
            // The pipe gets a security descriptor whose only entry allows read/write to the
            // account running this process, so processes under other accounts are denied access to
            // the pipe.
            PipeSecurity pipeSecurity = new PipeSecurity();
            PipeAccessRule pipeAccessRule = new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.ReadWrite, AccessControlType.Allow);
            pipeSecurity.AddAccessRule(pipeAccessRule);

            // The client must build the same name from the same identifier. Because only one
            // server instance is allowed, a second StartReceiver with the same identifier, while
            // this pipe is still open, fails with an IOException.
            string pipeName = string.Format("iDTM-FDI.GuiThreadRequestPipe.{0}", clientIdentifier);
            int bufferSize = 100;

            // Asynchronous is required for the Begin/End calls below to run on thread-pool
            // callbacks instead of blocking.
            _NamedPipeServerStream = new NamedPipeServerStream(
                pipeName: pipeName,
                direction: PipeDirection.InOut,
                maxNumberOfServerInstances: 1,
                transmissionMode: PipeTransmissionMode.Message,
                options: PipeOptions.Asynchronous,
                inBufferSize: bufferSize,
                outBufferSize: bufferSize,
                pipeSecurity: pipeSecurity
            );

            // Only one client connection is ever accepted. The read loop starts only after that
            // client has connected, and it ends when the client disconnects.
            NamedPipeServerStream thisPipe = _NamedPipeServerStream;
            thisPipe.BeginWaitForConnection
            (
                callback: (handle) =>
                {
                    try { thisPipe.EndWaitForConnection(handle); }
                    catch (Exception) when (_NamedPipeServerStream != thisPipe) { return; }
                    ReadFromPipeAsync();
                },
                state: null
            );
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Only the disposing path does work. Clearing both events means a read callback still in
        /// flight raises nothing to former subscribers. The finalizer path touches no managed
        /// objects.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _NamedPipeServerStream?.Dispose();
                _NamedPipeServerStream = null;
                GuiThreadRequestReceived = null;
                ClientStopped = null;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~NamedPipeGuiThreadRequestReceiver() {
            Dispose(false);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Read call information form pipe asynchronously
        /// </summary>
        private void ReadFromPipeAsync()
        {
            /* Accessing the pipe from a local variable to not create racing condition
             * between owner `NamedPipeServerStream` and the method `NamedPipeGuiThreadRequestReceiver::ReadFromPipeAsync`.
             * When the callback of `NamedPipeServerStream::BeginRead` is executed but the
             * owner already put the `_NamedPipeServerStream` to `null`, then we
             * will not make attempts to use `NamedPipeServerStream::EndRead`.
             */
            NamedPipeServerStream thisPipe = _NamedPipeServerStream;

            // The field is null once Dispose has run. A read that has not started yet then stops
            // the loop instead of touching a released pipe.
            if (thisPipe == null) { return; }

            // In message mode a message longer than 100 bytes comes back in several reads. Each
            // part raises its own GuiThreadRequestReceived. For example, a 250-byte message gives
            // events of 100, 100 and 50 bytes.
            int bufferSize = 100;
            byte[] buffer = new byte[bufferSize];

            thisPipe.BeginRead
            (
                buffer: buffer,
                offset: 0,
                count: bufferSize,
                callback: (handle) =>
                {
                    if (thisPipe == null) { return; }

                    int readBytesCount;
                    try { readBytesCount = thisPipe.EndRead(handle); }
                    catch (Exception) when (_NamedPipeServerStream != thisPipe) { return; }

                    // A zero-byte read while the client is still connected, such as an empty
                    // message, raises nothing and simply reads again.
                    if (readBytesCount > 0)
                    {
                        // Encoding.Default is the system ANSI code page, so the client must write
                        // its strings in that same encoding.
                        string readString = Encoding.Default.GetString(buffer, 0, readBytesCount);
                        GuiThreadRequestReceived?.Invoke(this, new GuiThreadRequestReceivedEventArgs(readString));
                    }
                    else if (!thisPipe.IsConnected)
                    {
                        // The pipe is closed before ClientStopped is raised, so a handler may
                        // dispose this receiver straight away.
                        thisPipe.Close();
                        ClientStopped?.Invoke(this, EventArgs.Empty);

                        /* When we raise `ClientStopped`, the receiver can be completely
                         * stopped/disposed. Thus, we need to avoid to call ReadFromPipeAsync
                         * again when pipe was disconnected (which always occurs when `UnlockDataSet` ends).
                         * Otherwise, we can have this invalid operation because the pipe was already disposed:
                         *
                         * TargetInvocationException was unhandled: Exception has been thrown by the target of an invocation.
                         * System.IO.IOException: Pipe is broken.
                         * 
                         * Basically, it is just a "clean up" before disposing.
                         */
                        return;
                    }

                    // The next read is queued only after this one has completed, so at most one
                    // read is outstanding and requests arrive in order.
                    ReadFromPipeAsync();
                },
                state: null
            );
        }

        #endregion
    }
}
