/*
 * The window thread runs CreateAndShowMainWindow, which captures that thread's dispatcher, builds
 * a root panel with the status line docked at the bottom and a content panel filling the rest,
 * reports the outcome to the caller, and then runs the message loop. All later work from other
 * threads goes through InvokeAction or PostAction on that dispatcher. ShowUip fills the content
 * panel, and CloseUipWindow posts a close. The Closed handler stops the loop and tells UipHost,
 * which cancels the web server and leaves the service. The window, panel, status UI, dispatcher
 * and handle stay null or zero until CreateAndShowMainWindow has run.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.DefaultDeviceWindowFactory;
using Fdi.Ui.DefaultUipManager.UipHost;
using Fdi.Ui.DefaultUipManager.Web;

namespace Fdi.Ui.UipHost
{
    /// <summary>
    /// The window of one UIP, on a thread of its own (the base starts it): the UIP (a WPF user
    /// control, or a Windows Forms control in a WindowsFormsHost) above its action area and a status
    /// line with a progress bar. Closing the window asks the UIP first; once it is closed the host
    /// is told, so the host process ends.
    /// </summary>
    internal sealed class UipHostWindow : UipHostWindowBase, IUipHostWindow
    {
        /// <summary>
        /// Win32 index that makes SetWindowLongPtr set a window's owner, not its child-window
        /// parent.
        /// </summary>
        private const int GWLP_HWNDPARENT = -8;

        /// <summary>
        /// Kept with its concrete type so the Closed handler can call the internal
        /// OnHostWindowClosed.
        /// </summary>
        private readonly UipHost _uipHost;
        private Window _window;
        private DockPanel _content;
        private WindowStatusUi _statusUi;
        private Dispatcher _dispatcher;
        private IntPtr _handle;
        /// <summary>
        /// Null for WPF and Windows Forms UIPs, because CreateAndShowWpfWindow passes null.
        /// </summary>
        private readonly Html5UipInitializer _html5UipInitializer;

        public UipHostWindow(UipHost uipHost, ITrace trace, Html5UipInitializer uipInitializer)
            : base(uipHost, trace, null, uipInitializer)
        {
            _uipHost = uipHost;
            _html5UipInitializer = uipInitializer;
        }

        /// <summary>An HTML UIP is told the context the UIP is shown in before it is initialized.</summary>
        void IUipHostWindow.CreateAndShowUip(string systemLabel, Context context, TraceEventTypes initialTraceLevel, Action<Exception> continuation)
        {
            // For .NET UIPs the initializer is null, so the call goes straight on.
            if (_html5UipInitializer != null)
            {
                _html5UipInitializer._contextInfo = context;
            }

            // An explicit interface implementation cannot be called by its simple name, so this
            // binds to the inherited CreateAndShowUip and does not recurse.
            CreateAndShowUip(systemLabel, context, initialTraceLevel, continuation);
        }

        public override bool IsUipEnabled
        {
            // Reports enabled before the window exists. The status line sits outside _content, so
            // disabling the UIP and its action area leaves the cancel button usable.
            get => _content == null || _content.IsEnabled;
            set
            {
                // A value set before the window is built is dropped.
                if (_content != null)
                {
                    _content.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Zero until CreateAndShowMainWindow has created the window handle.
        /// </summary>
        public override nint UipWindowHandle => _handle;

        protected override IStatusUi StatusUi => _statusUi;

        public override bool CheckAccess()
        {
            // False until the window thread has captured its dispatcher.
            return _dispatcher != null && _dispatcher.CheckAccess();
        }

        public override void InvokeAction(Action action)
        {
            // Blocks until the action has run on the window thread. It needs the dispatcher, so it
            // works only after CreateAndShowMainWindow has started.
            _dispatcher.Invoke(action);
        }

        public override void PostAction(Action action)
        {
            // Queues the action and returns at once.
            _dispatcher.BeginInvoke(action);
        }

        public override void Activate()
        {
            PostAction(() => _window.Activate());
        }

        public override IMessageBox CreateMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // MessageBoxView takes the caption before the text. Its result callback is empty.
            return MessageBoxView.CreateMessageBox(caption, messageBoxText, icon, button, defaultResult, CurrentCulture, messageBox => { });
        }

        public override void SetWindowOwner(nint childWindowHandle, nint ownerWindowHandle)
        {
            SetWindowLongPtr(childWindowHandle, GWLP_HWNDPARENT, ownerWindowHandle);
        }

        /// <summary>Runs on the window's thread: creates and shows the window, then runs its message loop until it closes.</summary>
        protected override void CreateAndShowMainWindow(Action<Exception> initializeCompleted)
        {
            try
            {
                // On first access this creates the dispatcher for the current thread. Every later
                // Invoke and BeginInvoke is sent here.
                _dispatcher = Dispatcher.CurrentDispatcher;
                _content = new DockPanel();
                _statusUi = new WindowStatusUi();
                // The status view is added before _content, so it takes the bottom edge and
                // _content, as the last child, fills the rest.
                DockPanel.SetDock(_statusUi.View, Dock.Bottom);

                var root = new DockPanel();
                root.Children.Add(_statusUi.View);
                root.Children.Add(_content);

                // A modal UIP window gets no taskbar button.
                _window = new Window
                {
                    Title = Title,
                    Content = root,
                    Width = 800,
                    Height = 600,
                    ShowInTaskbar = !IsModal
                };
                // Closing passes CancelEventArgs, so the base handler can keep the window open.
                _window.Closing += (sender, args) => HandleUipHostWindowClosing(args);
                _window.Closed += (sender, args) =>
                {
                    // Background priority lets pending work of higher priority run first. After
                    // that Dispatcher.Run returns and the thread ends.
                    _dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    _uipHost.OnHostWindowClosed();
                };
                // The HWND is created before Show, so UipWindowHandle and SetWindowOwner have a
                // handle to work with.
                _handle = new WindowInteropHelper(_window).EnsureHandle();
                _window.Show();
            }
            catch (Exception ex)
            {
                // On failure the exception goes back to the caller and no message loop runs, so
                // the thread ends.
                initializeCompleted(ex);
                return;
            }

            // Success is reported before Dispatcher.Run, because Run blocks until the window has
            // closed.
            initializeCompleted(null);
            Dispatcher.Run();
        }

        protected override void ShowUip(IDtmUiFunction uip, FrameworkElement uipActionArea)
        {
            // The action area is docked at the bottom and added before the UIP, so the UIP, as the
            // last child, fills the remaining space.
            if (uipActionArea != null)
            {
                DockPanel.SetDock(uipActionArea, Dock.Bottom);
                _content.Children.Add(uipActionArea);
            }

            // A UIP that is not a Windows Forms control must be a UIElement, or the cast throws.
            _content.Children.Add(uip is System.Windows.Forms.Control control
                ? new WindowsFormsHost { Child = control }
                : (UIElement)uip);
        }

        protected override void CloseUipWindow()
        {
            // Posted so that Close runs on the window thread. The Closing handler still runs and
            // can refuse.
            PostAction(() => _window.Close());
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>The status line: a text, a progress bar and a cancel button shown while progress is reported.</summary>
        private sealed class WindowStatusUi : IStatusUi
        {
            private readonly TextBlock _text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            private readonly ProgressBar _progress = new ProgressBar { Width = 120, Height = 14, Visibility = Visibility.Collapsed };
            /// <summary>
            /// The progress bar and the cancel button stay collapsed until UpdateProgress reports
            /// progress.
            /// </summary>
            private readonly Button _cancel = new Button { Content = "Cancel", Visibility = Visibility.Collapsed, Margin = new Thickness(4, 0, 0, 0) };

            public WindowStatusUi()
            {
                var panel = new DockPanel { Margin = new Thickness(2) };
                // Both are docked right and added before the text, so the text fills what is left.
                DockPanel.SetDock(_cancel, Dock.Right);
                DockPanel.SetDock(_progress, Dock.Right);
                panel.Children.Add(_cancel);
                panel.Children.Add(_progress);
                panel.Children.Add(_text);
                _cancel.Click += (sender, args) => ProgressCancelRequested?.Invoke(this, EventArgs.Empty);
                View = panel;
            }

            public FrameworkElement View { get; }

            public event EventHandler ProgressCancelRequested;

            public void ShowStatus(StatusCode statusCode, params string[] arguments)
            {
                // Uses the status code's ToString. For example, a code shown as "Busy" with
                // arguments "1" and "2" gives "Busy: 1, 2", and with no arguments just "Busy".
                var text = statusCode.ToString();
                ShowStatus(arguments == null || arguments.Length == 0 ? text : text + ": " + string.Join(", ", arguments));
            }

            public void ShowStatus(string statusText)
            {
                _text.Text = statusText;
            }

            public void UpdateProgress(bool isIndeteminante, int percentage)
            {
                // The bar shows while the progress is indeterminate or above zero. For example,
                // (false, 0) hides it, (false, 40) shows 40, and (true, 0) shows an indeterminate
                // bar.
                var active = isIndeteminante || percentage > 0;
                _progress.IsIndeterminate = isIndeteminante;
                _progress.Value = percentage;
                _progress.Visibility = active ? Visibility.Visible : Visibility.Collapsed;
                // Cancel appears only while some handler is subscribed to ProgressCancelRequested.
                _cancel.Visibility = active && ProgressCancelRequested != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
