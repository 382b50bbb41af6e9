/*
 * Serves file import and export requests for one device instance on a background thread that runs
 * its own WPF dispatcher loop. The constructor starts that thread, which publishes its Dispatcher
 * and then signals _initializedEvent. Each public method first waits on that event, queues its
 * work with BeginInvoke and returns, and the caller's continuation later receives the outcome.
 * Open streams are kept in two dictionaries keyed by handles from one shared counter, and only
 * queued work on the file thread touches them, so no locking is used. Uninitialize closes every
 * stream and ends the dispatcher loop, which lets the thread exit.
 */
using Fdi.Frame;
using Fdi.Ui.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// Handles File IO in scope of one device instance.
    /// Manages a thread for File handling for operations response that can can take time
    /// without blocking the caller's thread.
    /// </summary>
    internal class FileImportExportHandler : IAsyncUninitialization
    {
        private readonly ITrace _trace;
        /// <summary>
        /// Stays unsignalled until RunFileHandlingThread has assigned _dispatcher and
        /// _dispatcherFrame, so waiting on it keeps callers from using those fields while they are
        /// still null.
        /// </summary>
        private readonly ManualResetEvent _initializedEvent;

        private Dispatcher _dispatcher;
        /// <summary>
        /// The file thread pumps this frame, and clearing its Continue flag in Uninitialize makes
        /// PushFrame return.
        /// </summary>
        private DispatcherFrame _dispatcherFrame;

        /// <summary>
        /// Imports and exports take their handles from the same counter, so a given handle value is
        /// in at most one of the two dictionaries.
        /// </summary>
        private readonly Dictionary<uint, FileStream> _pendingImports = new Dictionary<uint, FileStream>();
        private readonly Dictionary<uint, FileStream> _pendingExports = new Dictionary<uint, FileStream>();
        /// <summary>
        /// Starts at 1 so the first handles issued are nonzero; continuations receive 0 when an
        /// open fails.
        /// </summary>
        private uint _nextFileHandle = 1;

        /// <summary>
        /// Creates a new instance of the <see cref="FileImportExportHandler"/>
        /// </summary>
        /// <param name="trace"></param>
        public FileImportExportHandler(ITrace trace)
        {
            _trace = trace; // could be null.
            _initializedEvent = new ManualResetEvent(false);

            // Runs as a background thread, so it does not keep the process alive if Uninitialize
            // is never called.
            var thread = new Thread(RunFileHandlingThread) { IsBackground = true };
            thread.Start();
        }

        /// <see cref="IUipServiceCallbackContract.BeginOpenImportFile(string, AsyncCallback, object)"/>
        public void OpenFileToImport(string path, Action<uint, FdiException> continuation)
        {
            // Blocks the caller only until the file thread has started; the file itself is opened
            // later, on that thread.
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // The handle number is taken before File.Open runs, so an open that fails
                    // still uses up a number, and the caller receives 0 with the error.
                    var fileHandle = _nextFileHandle++;
                    // FileShare.Read lets other readers open the same file while the import is
                    // pending.
                    var fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    _pendingImports.Add(fileHandle, fileStream);

                    continuation(fileHandle, null);
                }
                catch (Exception ex)
                {
                    TraceError("Failed to create or open file. FileName ': " + path + "'" + ". Exception: " + ex.Message);
                    FdiIOException exception = new FdiIOException(ex.Message, ex);
                    continuation(0, exception);
                }
            }), new object[0]);
        }

        /// <see cref="IUipServiceCallbackContract.BeginCreateOrOpenExportFile(string, AsyncCallback, object)" />
        public void CreateOrOpenFileToExport(string path, Action<uint, FdiException> continuation)
        {
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // Any existing file is deleted first so the export starts empty; without this,
                    // OpenOrCreate would keep old bytes past the end of the new data.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception ex)
                {
                    TraceError("Error while overwriting the existing file. FileName ': " + path + "'" + ". Exception: " + ex.Message);
                    FdiIOException exception = new FdiIOException(ex.Message, ex);
                    continuation(0, exception);
                    // Returning here skips the open below, so the continuation is called only
                    // once.
                    return;
                }

                try
                {
                    var fileHandle = _nextFileHandle++;
                    // FileShare.None keeps every other opener out until CloseExportFile or
                    // Uninitialize closes the stream.
                    var fileStream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    _pendingExports.Add(fileHandle, fileStream);

                    continuation(fileHandle, null);
                }
                catch (Exception ex)
                {
                    TraceError("Failed to create or open file. FileName ': " + path + "'" + ". Exception: " + ex.Message);
                    FdiIOException exception = new FdiIOException(ex.Message, ex);
                    continuation(0, exception);
                }
            }), new object[0]);
        }

        /// <see cref="IUipServiceCallbackContract.BeginRead(uint, int, AsyncCallback, object)"/>
        public void ReadImport(uint fileHandle, int maxLength, Action<byte[], FdiException> continuation)
        {
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                // These checks run on the file thread, so an invalid argument is reported through
                // the continuation, not as an exception from this call.
                if (maxLength <= 0)
                {
                    continuation(null, new FdiInvalidNodeException("'maxLength' must be greater than 0"));
                    return;
                }

                if (!_pendingImports.ContainsKey(fileHandle))
                {
                    continuation(null, new FdiInvalidNodeException("invalid File handle supplied"));
                    return;
                }

                var fileStream = _pendingImports[fileHandle];
                try
                {
                    // Calculate how much data is available to read based on the position in the stream.
                    var currentPosition = fileStream.Position;
                    // Example: for a 1000-byte file at position 900 with maxLength 256,
                    // availableData is 100 and 100 bytes are returned; at end of file it is 0 and
                    // an empty array is returned.
                    var availableData = fileStream.Length - currentPosition;

                    // Limit the number of bytes to be read based on the available data in the stream
                    var lengthToRead = availableData > maxLength ? maxLength : availableData;
                    var data = new byte[lengthToRead];
                    // The cast to int fits because lengthToRead never exceeds maxLength, which is
                    // an int.
                    fileStream.Read(data, 0, (int)lengthToRead);

                    continuation(data, null);
                }
                catch (Exception e)
                {
                    TraceError("Error occured while reading data from file. FileName ': " + fileStream.Name + "'" + ". Exception: " + e.Message);
                    continuation(null, new FdiIOException(e.Message, e));
                }
            }), new object[0]);
        }

        /// <see cref="IUipServiceCallbackContract.BeginWrite(uint, byte[], AsyncCallback, object)"/>
        public void WriteExport(uint fileHandle, byte[] data, Action<FdiException> continuation)
        {
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                // Null or empty data is rejected before the handle is looked up.
                if (data == null || data.Length == 0)
                {
                    continuation(new FdiInvalidNodeException("'data' to export can not be null or empty"));
                    return;
                }

                if (!_pendingExports.ContainsKey(fileHandle))
                {
                    continuation(new FdiInvalidNodeException("invalid File handle supplied"));
                    return;
                }

                var fileStream = _pendingExports[fileHandle];
                try
                {
                    var currentPosition = fileStream.Position;
                    fileStream.Write(data, 0, data.Length);

                    continuation(null);
                }
                catch (Exception e)
                {
                    TraceError("Error occured while writing data to file. FileName ': " + fileStream.Name + "'" + ". Exception: " + e.Message);
                    continuation(new FdiIOException(e.Message, e));
                }
            }), new object[0]);
        }

        /// <see cref="IUipServiceCallbackContract.BeginCloseImportFile(uint, AsyncCallback, object)"/>
        public void CloseImportFile(uint fileHandle, Action<FdiException> continuation)
        {
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                if (!_pendingImports.ContainsKey(fileHandle))
                {
                    continuation(new FdiInvalidNodeException("invalid File handle supplied"));
                    return;
                }

                var fileStream = _pendingImports[fileHandle];
                // The handle is removed before the stream is closed, so it is invalid afterwards
                // even if Close throws.
                _pendingImports.Remove(fileHandle);

                string _fileName = string.Empty;
                try
                {
                    // The name is captured first so the trace message can name the file if closing
                    // fails.
                    _fileName = fileStream.Name;

                    fileStream.Close();
                    fileStream.Dispose();

                    continuation(null);
                }
                catch (Exception e)
                {
                    TraceError("Failed to close file ': " + _fileName + "'" + ". Exception: " + e.Message);
                    continuation(new FdiIOException(e.Message, e));
                }
            }), new object[0]);
        }

        /// <see cref="IUipServiceCallbackContract.BeginCloseExportFile(uint, bool, AsyncCallback, object)"/>
        public void CloseExportFile(uint fileHandle, bool doSave, Action<FdiException> continuation)
        {
            _initializedEvent.WaitOne();
            _dispatcher.BeginInvoke((Action)(() =>
            {
                if (!_pendingExports.ContainsKey(fileHandle))
                {
                    continuation(new FdiInvalidNodeException("invalid File handle supplied"));
                    return;
                }

                var fileStream = _pendingExports[fileHandle];
                // As with imports, the handle is dropped before the close is attempted.
                _pendingExports.Remove(fileHandle);

                string fileName = string.Empty;

                try
                {
                    // The name is read before closing because the delete below needs it once the
                    // stream is gone.
                    fileName = fileStream.Name;
                    fileStream.Close();
                    fileStream.Dispose();

                    // Without doSave, the written file is removed from disk after its stream has
                    // been closed.
                    if (!doSave)
                    {
                        File.Delete(fileName);
                    }

                    continuation(null);
                }
                catch (Exception e)
                {
                    TraceError("Failed to close file ': " + fileName + "'" + ". Exception: " + e.Message);
                    continuation(new FdiIOException(e.Message, e));
                }
            }), new object[0]);
        }

        public void Uninitialize(Action<Exception> continuation)
        {
            // Waits for startup like the other methods, then does all cleanup on the file thread
            // so it runs after any work already queued there.
            _initializedEvent.WaitOne();

            // switch to file handling thread, do all the work there.
            _dispatcher.BeginInvoke((Action)(() =>
            {
                // Import streams are only closed here; their files stay on disk.
                foreach (var fileStream in _pendingImports.Values)
                {
                    TryClosingFileStreamAndDeleteFile(fileStream);
                }

                foreach (var fileStream in _pendingExports.Values)
                {
                    // The name is read before closing because each export file still open at this
                    // point is deleted after its stream closes.
                    var fileName = fileStream.Name;
                    TryClosingFileStreamAndDeleteFile(fileStream);
                    TryDeletingFile(fileName);
                }

                _pendingImports.Clear();
                _pendingExports.Clear();

                // The continuation runs before the event is disposed and before the loop is told
                // to stop.
                continuation(null);

                _initializedEvent.Dispose();
                // Lets Dispatcher.PushFrame in RunFileHandlingThread return once this queued item
                // finishes, which ends the thread.
                _dispatcherFrame.Continue = false;
            }), new object[0]);
        }

        /// <summary>
        /// Closes and disposes one stream, tracing any error instead of throwing, so the remaining
        /// streams in Uninitialize are still cleaned up.
        /// </summary>
        private void TryClosingFileStreamAndDeleteFile(FileStream fileStream)
        {
            try
            {
                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception e)
            {
                TraceError(e.Message);
            }
        }

        /// <summary>
        /// Deletes one file and traces any error, so the loop in Uninitialize keeps going.
        /// </summary>
        private void TryDeletingFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                TraceError(e.Message);
            }
        }

        private void RunFileHandlingThread()
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher bound to this new thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _dispatcherFrame = new DispatcherFrame();

            _dispatcher.UnhandledException += (o, ea) => OnUnhandledException(ea.Exception);
            // Set only after both fields are assigned, which releases callers blocked in WaitOne.
            // Items they queue run once PushFrame starts pumping.
            _initializedEvent.Set();

            Dispatcher.PushFrame(_dispatcherFrame);
        }

        private void OnUnhandledException(Exception exception)
        {
        }

        private void TraceError(string message)
        {
            // The trace is optional, so messages are dropped when none was supplied; every error
            // uses the UipHosting category.
            _trace?.TraceEvent(TraceEventTypes.Error, @"UipHosting", message);
        }
    }
}
