/*
 * Shows a pending-action control's content in a modal, fixed-size dialog that cannot close until
 * the control agrees. Any close request, including the user's, is cancelled and turned into an
 * asynchronous BeginClose on the control. When that finishes, the outcome is handled on the
 * dialog's dispatcher: _readyToClose is set and Close is called again, which now goes through. If
 * the control reports an abort in progress, or a refusal to abort, the close request still
 * completes successfully but the window stays open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using System.Diagnostics;
using System.Windows.Interop;
using Fdi.Frame;
using System.Windows.Threading;
using Fdi.Ui.DefaultDeviceWindowFactory;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class PendingActionDialog : Window, IPendingActionDialog2, IPendingActionDialog
    {
        private readonly IPendingActionControl _pendingActionControl;

        private readonly DeviceWindowFactory _deviceWindowFactory;

        /// <summary>
        /// Set only after the control has closed. While it is false, OnClosing cancels every close
        /// and starts the asynchronous close instead.
        /// </summary>
        private bool _readyToClose;
        readonly IntPtr _windowHandle = IntPtr.Zero;

        public PendingActionDialog(
            IPendingActionControl pendingActionControl,
            DeviceWindowFactory deviceWindowFactory)
        {
            this._pendingActionControl = pendingActionControl;
            this._deviceWindowFactory = deviceWindowFactory;
            // Created early so the factory adjustment before ShowDialog gets a valid handle.
            WindowInteropHelper intptr = new WindowInteropHelper(this);
            this._windowHandle = intptr.EnsureHandle();
        }

        void IPendingActionDialog.ShowDialog(System.Windows.FrameworkElement content, Action continuation)
        {
            if (continuation == null)
            {
                continuation = () => { };
            }

            this.Content = content;
            this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            _deviceWindowFactory.AdjustWindowsBeforeDialogIsOpened(_windowHandle);
            this.ShowDialog();
            _deviceWindowFactory.AdjustWindowsAfterDialogWasClosed(_windowHandle);
            continuation();
        }
        public void SetWindowStyleForPutMessage()
        {
            this.WindowStyle = WindowStyle.None;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public IAsyncResult BeginClose(AsyncCallback callback, object asyncState)
        {
            var ar = new ManualAsyncResult<bool>(callback, asyncState);
            _pendingActionControl.BeginClose(
                asyncResult => this.OnPendingActionControlClose(asyncResult, ar),
                null);
            return ar;
        }

        private void OnPendingActionControlClose(IAsyncResult asyncResult, ManualAsyncResult<bool> manualAsyncResult)
        {
            // Handling runs on the dialog's dispatcher, the thread that owns this window and may
            // call Close.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Exception exception = null;
                    try
                    {
                        this._pendingActionControl.EndClose(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        UiEngineException ue = ex as UiEngineException;
                        if (ue != null)
                        {
                            // These two codes report the request as completed without setting
                            // _readyToClose or closing, so a later close request starts the whole
                            // sequence over.
                            if (ue.ErrorCode == UiEngineErrorCode.AbortingPendingAction || ue.ErrorCode == UiEngineErrorCode.RefuseToAbortActionExecution)
                            {
                                manualAsyncResult.ReportCompletion(true);
                                return;
                            }
                        }

                        exception = ex;
                    }

                    // Any other failure still closes the window and is then passed to the caller
                    // through ReportFailure.
                    this._readyToClose = true;
                    this.Close();
                    if (exception == null)
                    {
                        manualAsyncResult.ReportCompletion(true);
                    }
                    else
                    {
                        manualAsyncResult.ReportFailure(exception);
                    }
                }));
        }

        public void EndClose(IAsyncResult asyncResult)
        {
            var ar = ((ManualAsyncResult<bool>)asyncResult);
            // Completion is posted through Dispatcher.BeginInvoke. If reading Result waits for it,
            // a wait on the UI thread would block that posted work from ever running. An already
            // completed result is fine to read there.
            if (!ar.IsCompleted && this.Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of pending action dialog closing on UI thread.");
            }

            var result = ar.Result;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_readyToClose)
            {
                // The close is always cancelled first. When the control finishes,
                // OnPendingActionControlClose calls Close again with _readyToClose set, and this
                // branch is skipped.
                e.Cancel = true;
                this.BeginClose(
                    result =>
                    {
                        Debug.Assert(this.Dispatcher.CheckAccess());
                        try
                        {
                            this.EndClose(result);
                        }
                        catch (Exception)
                        { /* Cannot abort */ }
                    },
                    null);
            }
            else
            {
                base.OnClosing(e);
            }
        }

        #region IDeviceWindowBase Members

        object IDeviceWindowBase.ToolTip
        {
            get
            {
                return this.ToolTip;
            }
            set
            {
                this.ToolTip = value;
            }
        }

        bool IDeviceWindowBase.Activate()
        {
            return this.Activate();
        }

        event EventHandler IDeviceWindowBase.Closed
        {
            add
            {
                this.Closed += value;
            }
            remove
            {
                this.Closed -= value;
            }
        }

        #endregion
    }
}
