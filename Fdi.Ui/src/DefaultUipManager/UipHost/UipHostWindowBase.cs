/*
 * Abstract host that runs a UIP type on its own STA thread. InitializeAndShow starts that thread,
 * and the subclass creates the host window there. CreateAndShowUip then creates the UIP,
 * initializes it, builds its action area view and shows it. Close requests, window-closing events
 * and failures all branch on a shared state field. Outcomes are passed to continuation callbacks
 * as null or an exception instead of being thrown. Subclasses supply the window, the thread-access
 * checks, PostAction and the status UI.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Frame.Ui;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;
using Fdi.DeviceAccess;
using System.Windows;
using CancelEventHandler = Fdi.Frame.Ui.CancelEventHandler;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// 提供基于多线程的Uip宿主实现。
    /// </summary>
    /// <threadsafety instance="true"/>
    public abstract class UipHostWindowBase : IUipHostWindow
    {
        private readonly IUipHost _uipHost;
        private readonly ITrace _trace;
        private readonly IInitializableUip _uipInitializer;
        private readonly ExceptionSafeViewsFactory _viewsFactory;

        /// <summary>
        /// Moves from None to UipHostWindowCreated to UipInitialized to UipClosing to UipClosed. A
        /// refused close returns UipClosing to UipInitialized.
        /// </summary>
        private UipHostWindowState _state;

        protected Type _uipType;
        private string _title;
        private bool _isModal;
        private CultureInfo _currentCulture;
        private RegionInfo _currentCountry;
        private string _systemLabel;
        private Context _context;
        private TraceEventTypes _initialTraceLevel;
        private Thread _thread;
        private IDtmUiFunction _uip;
        private IFrame _frame;
        private IDeviceAccess _deviceAccess;
        private FrameworkElement _uipActionArea;

        protected UipHostWindowBase(IUipHost uipHost, ITrace trace, ViewsFactory customViewsFactory, IInitializableUip uipInitializer = null)
        {
            _uipHost = uipHost;
            _trace = trace;
            _uipInitializer = uipInitializer;
            // A null custom factory falls back to ViewsFactory.Default. Either one is wrapped so
            // that view creation failures are traced.
            _viewsFactory = new ExceptionSafeViewsFactory(customViewsFactory ?? ViewsFactory.Default, trace);
            _state = UipHostWindowState.None;
        }

        public void InitializeAndShow(Type uipType, string title, bool isModal, CultureInfo currentCulture, RegionInfo currentCountry, Action<Exception> continuation)
        {
            // Requires state None. Once the window has been created, the state has moved on and a
            // repeated call throws InvalidOperationException.
            EnsureExpectedState(UipHostWindowState.None);
            _uipType = uipType;
            _title = title;
            _isModal = isModal;
            _currentCulture = currentCulture;
            _currentCountry = currentCountry;
            _thread = new Thread(() => { ThreadMain(continuation); });
            // WPF windows need a single-threaded apartment, so the apartment is set before Start.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();

        }

        private void ThreadMain(Action<Exception> initializeCompleted)
        {
            CreateAndShowMainWindow(ex =>
            {
                // Only a successful window creation advances the state, and it does so before the
                // continuation runs. On failure the state stays None.
                if (ex is null)
                {
                    _state = UipHostWindowState.UipHostWindowCreated;
                }

                initializeCompleted(ex);
            });

        }

        /// <summary>
        /// 在特定子线程中加载Uip并对其初始化。
        /// </summary>
        /// <param name="systemLabel"></param>
        /// <param name="context"></param>
        /// <param name="initialTraceLevel"></param>
        /// <param name="continuation">续体函数</param>
        public void CreateAndShowUip(string systemLabel, Context context, TraceEventTypes initialTraceLevel, Action<Exception> continuation)
        {
            // The async lambda is posted as a plain Action, so PostAction does not wait for
            // InitializeUip. The continuation alone reports the outcome.
            PostAction(async () =>
            {
                _systemLabel = systemLabel;
                _context = context;
                _initialTraceLevel = initialTraceLevel;
                try
                {
                    // The UIP type needs a public parameterless constructor. A constructor failure
                    // or a failed cast is reported as CannotCreateProtocolInstance, and the host
                    // window is closed after the continuation has run.
                    _uip = (IDtmUiFunction)Activator.CreateInstance(_uipType);
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                    continuation(new FaultException<UiEngineErrorCode>(UiEngineErrorCode.CannotCreateProtocolInstance));
                    CloseUipWindow();

                    return;
                }

                try
                {
                    await InitializeUip(_uip);

                    var localizedResources = LocalizedResourcesRespository.GetLocalizedResources(_viewsFactory, CurrentCulture);
                    var uipActionAreaViewModel = new UipActionAreaViewModel(_uip.StandardActions, _uip.CustomActions,
                        localizedResources, _currentCulture, _trace);
                    _uipActionArea = _viewsFactory.CreateUidActionAreaView(uipActionAreaViewModel);

                    ShowUip(_uip, _uipActionArea);

                    // The state becomes UipInitialized before continuation(null), so close
                    // requests made from the continuation take the UIP close path.
                    _state = UipHostWindowState.UipInitialized;
                    continuation(null);
                }
                catch (Exception ex)
                {
                    // A failure in initialization, view creation or ShowUip disposes the UIP if it
                    // is IDisposable and reports ApplicationFatal. The state is left at
                    // UipHostWindowCreated.
                    TraceException(ex);
                    TryToCleaupObject(_uip);
                    continuation(new FaultException<UiEngineErrorCode>(UiEngineErrorCode.ApplicationFatal));
                    CloseUipWindow();
                }
            });
        }

        private async Task InitializeUip(IDtmUiFunction uip)
        {
            // An initializer receives culture, country, trace level, label and a close callback,
            // and no device access or frame is created. Without one, the host creates both, and
            // trace level and label are set after Init. In both paths the UIP's close callback
            // starts RequestClose and ignores its result.
            if (_uipInitializer != null)
            {
                await _uipInitializer.Init(uip, _currentCountry, _currentCulture, _initialTraceLevel, _systemLabel, () =>
                {
                    RequestClose(ex => { });
                });
            }
            else
            {
                _deviceAccess = _uipHost.CreateDeviceAccess();
                _frame = _uipHost.CreateFrame(this);

                uip.Init(_deviceAccess, _frame, () =>
                {
                    RequestClose(ex => { });
                }, _context, _currentCountry, _currentCulture);

                uip.TraceLevel = _initialTraceLevel;
                uip.SystemGuiLabel = _systemLabel;
            }
        }

        /// <summary>
        /// 关闭窗口并退出线程。被主线程调用，用于应用程序退出时立即关闭窗口。该操作不需要等待工作线程。
        /// </summary>
        /// <param name="continuation">续体函数</param>
        public void Shutdown(Action continuation)
        {
            // With shutdown true, the window closes even if the UIP refuses, because the state is
            // forced to UipClosed after the close attempt.
            CloseUipAndHostWindow(true, ex => continuation());
        }

        /// <summary>
        /// 从子线程发起对主线程中Uip窗口的关闭请求。请求不一定会成功。
        /// </summary>
        /// <param name="continuation">续体函数</param>
        public void RequestClose(Action<Exception> continuation)
        {
            // With shutdown false, a UIP that throws FdiCannotCloseUiException stays open, and the
            // exception reaches the continuation.
            CloseUipAndHostWindow(false, continuation);
        }

        private void CloseUipAndHostWindow(bool shutdown, Action<Exception> continuation)
        {
            PostAction(() =>
            {
                // With a window but no initialized UIP, only the window is closed. In None,
                // UipClosing or UipClosed the request succeeds without acting. In every branch the
                // continuation runs before the window closes.
                if (_state == UipHostWindowState.UipHostWindowCreated)
                {
                    continuation(null);
                    CloseUipWindow();
                    return;
                }

                if (_state != UipHostWindowState.UipInitialized)
                {
                    // The window has not yet been created.
                    // Either the uip or the window has been closed already
                    continuation(null);
                    return;
                }

                CloseUip(ex =>
                {
                    continuation(ex);
                    if (shutdown)
                        _state = UipHostWindowState.UipClosed;
                    if (_state == UipHostWindowState.UipClosed)
                        CloseUipWindow();
                });
            });
        }

        private void CloseUip(Action<FdiCannotCloseUiException> continuation)
        {
            // The UIP is disabled while it closes, and its earlier enabled state is restored
            // whatever the outcome.
            var wasUipEnabled = IsUipEnabled;
            IsUipEnabled = false;
            try
            {
                _state = UipHostWindowState.UipClosing;
                _uip.BeginClose(progressInfo => { }, ar => OnUipCloseCompleted(ar, continuation, wasUipEnabled), null);
            }
            catch (FdiCannotCloseUiException ex)
            {
                IsUipEnabled = wasUipEnabled;
                _state = UipHostWindowState.UipInitialized;
                continuation(ex);
            }
            catch (Exception ex)
            {
                // Any exception other than a refusal is handed to the host's unhandled-exception
                // handler, and the UIP is treated as closed.
                _uipHost.OnUnhandledException(ex);
                _state = UipHostWindowState.UipClosed;
                IsUipEnabled = wasUipEnabled;
                continuation(null);
            }
        }

        private void OnUipCloseCompleted(IAsyncResult asyncResult, Action<FdiCannotCloseUiException> continuation, bool wasUipEnabled)
        {
            // The close callback may arrive on another thread, so EndClose and the state change
            // are posted. A refusal restores UipInitialized, and any other outcome ends in
            // UipClosed.
            PostAction(() =>
            {
                try
                {
                    _uip.EndClose(asyncResult);
                }
                catch (FdiCannotCloseUiException ex)
                {
                    IsUipEnabled = wasUipEnabled;
                    _state = UipHostWindowState.UipInitialized;
                    continuation(ex);
                    return;
                }
                catch (Exception ex)
                {
                    _uipHost.OnUnhandledException(ex);
                }

                IsUipEnabled = wasUipEnabled;
                _state = UipHostWindowState.UipClosed;
                continuation(null);
            });
        }


        protected void HandleUipHostWindowClosing(CancelEventArgs eventArgs)
        {
            // Must run on the thread that owns the host window, and it throws in state None.
            if (!CheckAccess())
            {
                throw new InvalidOperationException("The calling thread cannot access this object because a different thread owns it");
            }

            EnsureAllowedState(UipHostWindowState.UipHostWindowCreated, UipHostWindowState.UipInitialized, UipHostWindowState.UipClosing, UipHostWindowState.UipClosed);

            switch (_state)
            {
                // While the UIP is running, the window close is cancelled and an orderly close
                // starts instead. That close shuts the window later, once the UIP agrees. In
                // created or closed states the close goes ahead.
                case UipHostWindowState.UipInitialized:
                    eventArgs.Cancel = true;
                    RequestClose(ex => { });
                    break;
                case UipHostWindowState.UipClosing:
                    eventArgs.Cancel = true;      // Ignore the close request, we are already closing
                    break;
            }
        }


        protected IDeviceAccess DeviceAccess
        {
            get
            {
                return _deviceAccess;
            }
        }

        protected IFrame Frame
        {
            get
            {
                return _frame;
            }
        }

        protected Context Context
        {
            get
            {
                return _context;
            }
        }

        protected CultureInfo CurrentCulture
        {
            get
            {
                return _currentCulture;
            }
        }

        protected RegionInfo CurrentCountry
        {
            get
            {
                return _currentCountry;
            }
        }

        protected TraceEventTypes InitialTraceLevel
        {
            get
            {
                return _initialTraceLevel;
            }
        }

        protected string SystemLabel
        {
            get
            {
                return _systemLabel;
            }
        }

        /// <summary>
        /// 获取UIP的Title。该属性在主线程和子线程中都可读取。
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
        }

        /// <summary>
        /// 获取UIP的IsModal状态，该属性在主线程和子线程中都可使用。
        /// </summary>
        public bool IsModal
        {
            get
            {
                return _isModal;
            }
        }
        /// <summary>
        /// 获取或设置UIP的TraceLevel，该属性只在子线程中可见。
        /// </summary>
        public TraceEventTypes TraceLevel
        {
            get
            {
                return _uip.TraceLevel;
            }
            set
            {
                // Before CreateAndShowUip has created the UIP, the setter does nothing.
                if (object.ReferenceEquals(_uip, null))
                    return;
                _uip.TraceLevel = value;
            }
        }

        /// <summary>
        /// 进度条接口的实现。
        /// </summary>
        public class ProgressUi : IProgressUi, IDisposable
        {
            /// <summary>
            /// UpdateProgress and EndProgress post their work through the host's PostAction, so
            /// they may be called from another thread. A host without StatusUi shows nothing.
            /// </summary>
            private readonly UipHostWindowBase _uipThread;
            private bool _disposed = false;

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="uipThread">UIP宿主类。</param>
            /// <param name="message">进度条文字。</param>
            /// <param name="cancelCallback">用户点击取消按钮后的回调函数。</param>
            public ProgressUi(UipHostWindowBase uipThread, string message, CancelEventHandler cancelCallback)
            {
                _uipThread = uipThread;

                if (_uipThread.StatusUi != null)
                {
                    _uipThread.StatusUi.ShowStatus(message);
                    _uipThread.StatusUi.ProgressCancelRequested += (s, e) =>
                    {
                        // A click on the status bar's cancel button calls the callback, and a null
                        // callback is skipped.
                        if (!object.ReferenceEquals(cancelCallback, null))
                            cancelCallback();
                    };
                }
            }

            /// <summary>
            /// 结束进度条。
            /// </summary>
            /// <param name="progressInfo"></param>
            public void EndProgress(ProgressInfo progressInfo)
            {
                // The argument is ignored, and ending simply disposes on the host thread.
                _uipThread.PostAction(() => this.Dispose());
            }

            /// <summary>
            /// 更新进度条。
            /// </summary>
            /// <param name="progressInfo"></param>
            public void UpdateProgress(ProgressInfo progressInfo)
            {
                _uipThread.PostAction(() =>
                {
                    // A null progressInfo is ignored, and updates are always shown as determinate.
                    if (!object.ReferenceEquals(progressInfo, null))
                    {
                        if (_uipThread.StatusUi != null)
                        {
                            _uipThread.StatusUi.ShowStatus(progressInfo.Message);
                            _uipThread.StatusUi.UpdateProgress(false, progressInfo.PercentComplete);
                        }
                    }
                });
            }

            /// <summary>
            /// 取消并销毁进度条。。
            /// </summary>
            public void Dispose()
            {
                // A second Dispose does nothing. On EddWindowBase, progress (false, 0) hides the
                // bar and the empty text clears the status.
                if (_disposed == true)
                    return;

                _disposed = true;
                if (_uipThread.StatusUi != null)
                {
                    _uipThread.StatusUi.ShowStatus(string.Empty);
                    _uipThread.StatusUi.UpdateProgress(
                        false,    // Not indeterminate
                        0);         // Progress bar value -> 0
                }
            }
        }

        /// <summary>
        /// 在UIP宿主窗口上显示进度。
        /// </summary>
        /// <param name="message">显示信息</param>
        /// <param name="cancelCallback">点击“Cancel”按钮后的回调函数。</param>
        /// <returns>进度条实例。</returns>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // Must be called on the owning thread, which the subclass's CheckAccess decides.
            if (!CheckAccess())
            {
                throw new InvalidOperationException("The calling thread cannot access this object because a different thread owns it");
            }

            return new ProgressUi(this, message, cancelCallback);
        }

        private void EnsureExpectedState(UipHostWindowState expectedState)
        {
            if (_state != expectedState)
            {
                throw new InvalidOperationException("Running Uip in unexpected state " + _state.ToString() + " expected state" + expectedState.ToString());
            }
        }

        private void EnsureAllowedState(params UipHostWindowState[] allowedStates)
        {
            if (!allowedStates.Contains(_state))
            {
                throw new InvalidOperationException("UipHostWindow in unexpected state " + _state.ToString() + " allowed states:" + string.Join(", ", allowedStates));
            }
        }

        private void TryToCleaupObject(object o)
        {
            // Objects that are not IDisposable are ignored. An exception from Dispose is traced
            // and swallowed.
            IDisposable disposible = o as IDisposable;
            if (!object.ReferenceEquals(disposible, null))
            {
                try
                {
                    disposible.Dispose();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
            }
        }

        protected void TraceError(string message)
        {
            // When no trace was supplied, nothing is recorded.
            _trace?.TraceEvent(TraceEventTypes.Error, "UipHosting", message);
        }

        protected void TraceException(Exception ex)
        {
            TraceError(ex.Message);
        }

        #region MainThread-Specific Members

        #region IUipHostWindow Impelementation

        public abstract bool IsUipEnabled { get; set; }
        public abstract bool CheckAccess();
        public abstract void InvokeAction(Action action);
        /// <summary>
        /// CreateAndShowUip, the close path and ProgressUi queue their work here, while
        /// HandleUipHostWindowClosing and ShowProgress require CheckAccess.
        /// </summary>
        public abstract void PostAction(Action action);
        public abstract nint UipWindowHandle { get; }
        public abstract void Activate();
        public abstract IMessageBox CreateMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult);
        public abstract void SetWindowOwner(nint childWindowHandle, nint ownerWindowHandle);

        #endregion

        /// <summary>
        /// Runs on the new STA thread. Passing null to initializeCompleted moves the state to
        /// UipHostWindowCreated, and passing an exception leaves it None.
        /// </summary>
        protected abstract void CreateAndShowMainWindow(Action<Exception> initializeCompleted);

        protected abstract void ShowUip(IDtmUiFunction uip, FrameworkElement uipActionArea);

        /// <summary>
        /// Called after UIP creation or initialization fails, and from the close path once the UIP
        /// is closed or was never initialized.
        /// </summary>
        protected abstract void CloseUipWindow();

        protected abstract IStatusUi StatusUi { get; }
        #endregion
    }
}
