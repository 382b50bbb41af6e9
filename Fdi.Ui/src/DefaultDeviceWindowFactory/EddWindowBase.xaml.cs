/*
 * A WPF window that edits through an IEditContext and carries a status bar. OK and Apply start an
 * asynchronous commit, and OK also closes the window once the commit succeeds. Cancel raises
 * Cancelled and closes the window, while Close only closes it. IStatusUi calls write to the
 * embedded status bar, and that bar's cancel button raises ProgressCancelRequested.
 * ShowOkApplyCancel chooses between the OK/Apply/Cancel group and a lone Close button. The shared
 * _okOrCancelOrCloseButtonClicked flag tells OnClosing whether a button started the close. If none
 * did and OK/Apply/Cancel is shown, the close counts as a cancel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Windows;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    /// <summary>
    /// Interaction logic for EddWindowBase.xaml
    /// </summary>
    internal partial class EddWindowBase : Window, INotifyPropertyChanged, IEddWindowBase
    {
        /// <summary>
        /// This manager is shared by every instance and reads strings under the
        /// "Fdi.Ui.Resources.Resources" base name from this assembly. GetLocalizedString uses it
        /// and returns null for a missing key.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("Fdi.Ui.Resources.Resources",
            typeof(EddWindowBase).Assembly);

        private readonly DeviceWindowFactory _windowFactory;

        private readonly IEditContext _editContext;
        /// <summary>
        /// These button captions are looked up once in the constructor and never change afterwards.
        /// </summary>
        private readonly string _okText;
        private readonly string _applyText;
        private readonly string _cancelText;
        private readonly string _closeText;

        private bool _showOkApplyCancel;
        /// <summary>
        /// The OK, Cancel and Close handlers set this before the window closes, so OnClosing does
        /// not raise Cancelled a second time. A failed commit resets it, so a later close from the
        /// title bar counts as a cancel again.
        /// </summary>
        private bool _okOrCancelOrCloseButtonClicked;
        /// <summary>
        /// Backing delegate for the explicit IStatusUi.ProgressCancelRequested event.
        /// RaiseProgressCancelRequested invokes it.
        /// </summary>
        private EventHandler _progressCancelRequested;

        public EddWindowBase(DeviceWindowFactory windowFactory, IEditContext editContext)
        {
            _windowFactory = windowFactory;
            _editContext = editContext;
            _okText = GetLocalizedString("RES_OK");
            _applyText = GetLocalizedString("RES_APPLY");
            _cancelText = GetLocalizedString("RES_CANCEL");
            _closeText = GetLocalizedString("RES_CLOSE");

            DataContext = this;

            InitializeComponent();

            // The status bar's cancel button forwards to subscribers of
            // IStatusUi.ProgressCancelRequested. With no subscriber, a click does nothing.
            StatusBar.ProgressCancelButton.Click += (s, e) =>
            {
                RaiseProgressCancelRequested();
            };
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (!object.ReferenceEquals(handler, null))
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from builds that lack
        /// the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;
            }
        }

        #endregion



        #region IEddWindowBase Implementation

        IEditContext IEddWindowBase.EditContext
        {
            get { return _editContext; }
        }
        void IStatusUi.ShowStatus(StatusCode statusCode, params string[] arguments)
        {
            // None clears the text; any other code is shown by its enum name, and the arguments
            // are ignored.
            StatusBar.StatusText.Text = statusCode == StatusCode.None ? string.Empty : statusCode.ToString();
        }
        void IStatusUi.ShowStatus(string statusText)
        {
            StatusBar.StatusText.Text = statusText;
        }
        void IStatusUi.UpdateProgress(bool isIndeteminante, int percentage)
        {
            StatusBar.ProgressBar.IsIndeterminate = isIndeteminante;
            StatusBar.ProgressBar.Value = percentage;
            // Visibility is set directly from the arguments. For example, (false, 0) hides the
            // bar, (false, 40) shows it at value 40, and (true, 0) shows it as indeterminate.
            StatusBar.ProgressBar.Visibility = (isIndeteminante || percentage != 0) ? Visibility.Visible : Visibility.Hidden;
        }

        event EventHandler IStatusUi.ProgressCancelRequested
        {
            add
            {
                _progressCancelRequested += value;
            }
            remove
            {
                _progressCancelRequested -= value;
            }
        }
        public bool ShowOkApplyCancel
        {
            get
            {
                return _showOkApplyCancel;
            }
            set
            {
                // Re-assigning the same value raises nothing. A real change notifies the two
                // derived visibility properties, not ShowOkApplyCancel itself.
                if (_showOkApplyCancel == value)
                    return;

                _showOkApplyCancel = value;
                OnPropertyChanged("OkApplyCancelButtonVisibility");
                OnPropertyChanged("CloseButtonVisibility");
            }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the buttons not shown take no layout space. Exactly one
        /// of this and CloseButtonVisibility is Visible.
        /// </summary>
        public Visibility OkApplyCancelButtonVisibility
        {
            get
            {
                if (ShowOkApplyCancel)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public Visibility CloseButtonVisibility
        {
            get
            {
                if (ShowOkApplyCancel)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public string OkText
        {
            get { return _okText; }
        }
        public string ApplyText
        {
            get { return _applyText; }
        }
        public string CancelText
        {
            get { return _cancelText; }
        }
        public string CloseText
        {
            get { return _closeText; }
        }

        /// <summary>
        /// This may be called from any thread, because the close is queued on the window's
        /// dispatcher. The result completes with true, or it fails with the exception thrown by
        /// Close.
        /// </summary>
        public IAsyncResult BeginClose(AsyncCallback callback, object asyncState)
        {
            var asyncResult = new ManualAsyncResult<bool>(callback, asyncState);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Close();
                    asyncResult.ReportCompletion(true);
                }
                catch (Exception e)
                {
                    asyncResult.ReportFailure(e);
                }
            }));

            return asyncResult;
        }
        public void EndClose(IAsyncResult asyncResult)
        {
            var result = (ManualAsyncResult<bool>)asyncResult;
            // Waiting on the UI thread for a close that is queued on this same dispatcher would
            // block the thread that must run it, so the call is rejected. Any IAsyncResult not
            // created by BeginClose fails the cast with InvalidCastException.
            if (!result.IsCompleted && Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the " +
                    "completion of asynchronous window closing on UI thread.");
            }
            bool retVal = result.Result;
        }

        public event EventHandler<EventArgs> Cancelled;

        protected DeviceWindowFactory WindwoFactory
        {
            get { return _windowFactory; }
        }


        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // A close from the title bar or BeginClose raises Cancelled only while OK/Apply/Cancel
            // is shown. The close itself is never cancelled here.
            if (!_okOrCancelOrCloseButtonClicked)
            {
                if (_showOkApplyCancel)
                {
                    RaiseCancelledEvent();
                }
            }
            base.OnClosing(e);
        }

        private void RaiseCancelledEvent()
        {
            if (null != Cancelled)
            {
                Cancelled(this, EventArgs.Empty);
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The flag is set before the commit starts, so the Close that follows a successful
            // commit does not raise Cancelled. The window stays open until the commit completes.
            _okOrCancelOrCloseButtonClicked = true;

            _editContext.BeginCommit(ar => CommitCompleted(ar, true), null);
        }
        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            // Apply leaves the flag untouched and asks CommitCompleted to keep the window open.
            _editContext.BeginCommit(ar => CommitCompleted(ar, false), null);
        }
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close, so OnClosing will not raise Cancelled again after this
            // handler has raised it.
            _okOrCancelOrCloseButtonClicked = true;
            RaiseCancelledEvent();
            Close();
        }
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            _okOrCancelOrCloseButtonClicked = true;
            Close();
        }

        private void CommitCompleted(IAsyncResult ar, bool closeWindowWhenDone)
        {
            // The commit callback may arrive on any thread. It is marshalled to the dispatcher
            // before the status bar is touched or the window is closed.
            Dispatcher.BeginInvoke(new Action(() => CommitCompletedOnUiThread(ar, closeWindowWhenDone)));
        }

        private void CommitCompletedOnUiThread(IAsyncResult ar, bool closeWindowWhenDone)
        {
            try
            {
                _editContext.EndCommit(ar);
            }
            catch (Exception e)
            {
                // A failed commit is traced and shown in the status bar, and the window stays open.
                _windowFactory.Trace(TraceEventTypes.Error, "Failed to commit edit context.\n" + e);
                StatusBar.StatusText.Text = e.Message;
                _okOrCancelOrCloseButtonClicked = false;
                return;
            }

            // OK passes true and Apply passes false, so only a successful OK closes the window.
            if (closeWindowWhenDone)
            {
                Close();
            }
        }




        string GetLocalizedString(string resourceKey)
        {
            return ResourceManager.GetString(resourceKey);
        }

        private void RaiseProgressCancelRequested()
        {
            if (_progressCancelRequested != null)
                _progressCancelRequested(this, EventArgs.Empty);
        }


        /// <summary>
        /// The explicit IDeviceWindowBase members forward to Window's own ToolTip, Activate and
        /// Closed.
        /// </summary>
        object IDeviceWindowBase.ToolTip
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }

        bool IDeviceWindowBase.Activate()
        {
            return Activate();
        }

        event EventHandler IDeviceWindowBase.Closed
        {
            add
            {
                Closed += value;
            }
            remove
            {
                Closed -= value;
            }
        }
    }

}
