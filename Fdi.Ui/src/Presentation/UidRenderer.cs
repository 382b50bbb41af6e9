/*
 * A WPF content control that renders the device menu layout for one node path and manages its
 * lifetime. The constructor starts creating a DeviceContext and gets it back through a callback.
 * It then subscribes to layout updates for the node. The first good update builds one of three
 * root views: a root menu, a table, or a general menu layout. Later good updates go to whichever
 * view model exists. The result of initialization is reported through
 * InitializationCompletedEvent. Closing runs through BeginClose/EndClose: it closes windows,
 * disposes views and view models, and releases the device context. The instance also serves as
 * IUidRendererState for the view models it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// The control plays three roles. It is the renderer the host drives, the state object passed
    /// as `this` to every view model it creates, and an IStatusUi that forwards calls to StatusUi
    /// when one is set. Fields are not locked; the code relies on running on the UI dispatcher
    /// thread.
    /// </summary>
    internal sealed class UidRenderer : ContentControl, IUidRenderer, IUidRendererState, IStatusUi, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UidRenderer"/> class.
        /// </summary>
        public UidRenderer(string nodePath, IEditContext editContext, DeviceInstanceUiManager deviceInstanceUiManager, ITrace trace,
            bool isMenuDisplay, TraceEventTypes traceLevel = TraceEventTypes.Warning,
            Dtm.Ui.Context context = 0, RegionInfo currentCountry = null, CultureInfo currentCulture = null,
            ViewsFactory customViewFactory = null, UidSettings uidSettings = null, bool skipInitialization = false)
        {
            _nodePath = nodePath;
            _deviceInstanceUiManager = deviceInstanceUiManager;
            Trace = trace;
            TraceLevel = traceLevel;
            Context = context;
            // With no country given, the region comes from the UI culture of the constructing
            // thread. That thread is not necessarily the dispatcher thread.
            CurrentCountry = currentCountry ?? new RegionInfo(Thread.CurrentThread.CurrentUICulture.LCID);
            CurrentCulture = currentCulture ?? Thread.CurrentThread.CurrentUICulture;

            // Two factories are kept. The unwrapped factory is used only to look up localized
            // resources; every view is created through the exception-safe wrapper, which also
            // receives the trace.
            ViewsFactory baseViewFactory = customViewFactory ?? ViewsFactory.Default;
            _viewFactory = new ExceptionSafeViewsFactory(baseViewFactory, Trace);

            LocalizedResources = LocalizedResourcesRespository.GetLocalizedResources(baseViewFactory, CurrentCulture);

            _uidSettings = uidSettings;
            // With settings present, their values are copied into fields once. Only Specialist is
            // refreshed later, through OnUidSettingPropertyChanged; the handler hooked up here is
            // removed again in CloseUidRenderer.
            if (_uidSettings != null)
            {
                // A settings object without layout settings still falls back to the HART defaults,
                // the same as having no settings at all.
                _layoutSettings = _uidSettings.LayoutSettings ?? UidLayoutSettings.HartLayoutSettings;
                _validateUidInput = _uidSettings.ValidateUidInput;
                _specialist = _uidSettings.Specialist;
                _uidSettings.PropertyChanged += OnUidSettingPropertyChanged;
            }
            else
            {
                // default value when uid setting is not set
                _layoutSettings = UidLayoutSettings.HartLayoutSettings;
                _specialist = true;
                _validateUidInput = true;
            }

            _isInitialized = false;
            _initializing = false;
            _menuLayoutViewModel = null;
            _layoutView = null;

            _isMenuDisplay = isMenuDisplay;

            // A menu display always starts modal. CreateRootLayoutViewModelAndView can switch
            // _isModal to true later, but no code sets it back to false.
            _isModal = isMenuDisplay;
            _windowManager = new WindowManager(this);

            // With skipInitialization no device context is requested, so no layout subscription is
            // made and InitializationCompletedEvent is never raised.
            if (!skipInitialization)
            {
                _deviceContext = null;
                // The new DeviceContext is not stored here; it reaches this instance only through
                // OnDeviceContextCreated.
                new DeviceContext(this, editContext, OnDeviceContextCreated);
            }
        }

        /// <summary>
        /// Called once the device context has been created, with a non-null ex when creation
        /// failed.
        /// </summary>
        private void OnDeviceContextCreated(DeviceContext deviceContext, Exception ex)
        {
            // Reached when the context is created, with or without an error, after the UI has
            // already closed. The context is still not kept, so this only pairs one AddReference
            // with one ReleaseReference and does nothing else with it.
            if (_uiClosed)
            {
                // deviceContext will not be used, it means we need to explicitly call
                // AddReference/ReleaseReference to guarantee that it will be disposed.
                deviceContext.AddReference();
                deviceContext.ReleaseReference();
                return;
            }

            // A creation error is only reported through the event. The renderer is not closed and
            // no subscription is made.
            if (ex != null)
            {
                RaiseInitializationCompletedEvent(this, new InitializationCompletedEventArgs(ex));
            }
            else
            {
                // The reference taken here is the one that CloseUidRenderer releases. The
                // subscription handle is kept because the root view models receive it at
                // construction.
                deviceContext.AddReference();
                _deviceContext = deviceContext;
                _rootLayoutSubscriptionHandle = _deviceContext.LayoutSubscriptionManager.Subscribe(_nodePath, OnRootLayoutUpdate);
            }
        }

        /// <summary>
        /// Must be called on UI thread - used as delegate on __layoutSubscriptionManager for root layout
        /// </summary>
        private void OnRootLayoutUpdate(Fdi.DeviceAccess.StatusCode statusCode, MenuT updatedLayout)
        {
            // the Good codes of a menu layout (so reload/update)
            if (statusCode == Fdi.DeviceAccess.StatusCode.Good || statusCode == Fdi.DeviceAccess.StatusCode.Good_LocalOverride ||
                statusCode == Fdi.DeviceAccess.StatusCode.Good_Edited ||
                statusCode == Fdi.DeviceAccess.StatusCode.Good_PostActionFailed ||
                statusCode == Fdi.DeviceAccess.StatusCode.Good_DependentValueChanged)
            {
                // While the first view is being built, each new good layout overwrites the
                // previous pending one, so only the latest is applied afterwards.
                if (_initializing)
                {
                    _pendingLayoutUpdate = updatedLayout;
                }
                else
                {
                    if (!_isInitialized)
                    {
                        // Setting the flag before the asynchronous build makes updates that arrive
                        // meanwhile go to _pendingLayoutUpdate instead of starting a second build.
                        _initializing = true;

                        CreateRootLayoutView(updatedLayout, succeded =>
                        {
                            if (succeded)
                            {
                                // A pending layout is applied only after a successful build. On
                                // failure it is dropped together with the renderer.
                                if (_pendingLayoutUpdate != null)
                                {
                                    UpdateRootMenuViewModel(_pendingLayoutUpdate);
                                }
                            }

                            // The flags are reset whatever the outcome, so a failed build does not
                            // leave updates queuing forever while the close runs.
                            _isInitialized = true;
                            _initializing = false;
                            _pendingLayoutUpdate = null;

                            if (succeded)
                            {
                                RaiseInitializationCompletedEvent(this, new InitializationCompletedEventArgs(null));
                            }
                            else
                            {
                                // The check runs after the creation path has cleaned up. A menu
                                // layout whose InitializeMenu failed has already been disposed by
                                // LayoutViewModelInitializationCompleted, so _layoutView is null
                                // and the result is UidInitializationFailed. A table whose view
                                // could not be created gives the same code. The partial code
                                // appears only when a view object is still left over.
                                UiEngineException exception = _rootMenuView == null && _layoutView == null ?
                                    new UiEngineException(UiEngineErrorCode.UidInitializationFailed) :
                                    new UiEngineException(UiEngineErrorCode.UidInitializationPartiallyFailed);
                                // The renderer is closed first, and the failure event is raised
                                // from the close continuation. Subscribers therefore see the event
                                // only after cleanup has finished.
                                CloseUidRenderer(() => RaiseInitializationCompletedEvent(this, new InitializationCompletedEventArgs(exception)));
                            }
                        });
                    }
                    else
                    {
                        UpdateRootMenuViewModel(updatedLayout);
                    }
                }
            }
            // initial value carries no layout change
            else if (statusCode == Fdi.DeviceAccess.StatusCode.Uncertain_InitialValue)
            {
                return;
            }
            // all other status codes
            else
            {
                // Any other status means the layout is unavailable. Before or during
                // initialization this closes the renderer with InitializationFailed. After
                // initialization only the menu layout view and its view model are disposed; the
                // renderer, the root menu and the subscription stay in place.
                if (_initializing)
                {
                    // we are in initializing stage and receive other status code
                    // this would be an indication of a failure to initialize - to
                    // retrieve root menu
                    CloseUidRendererAfterFailedInitialization();
                }
                else if (_isInitialized)
                {
                    DisposeLayoutViewModelAndView();
                }
                else
                {
                    CloseUidRendererAfterFailedInitialization();
                }
            }
        }

        /// <summary>
        /// The root menu view model takes priority. When neither view model exists, for example
        /// after a bad status disposed the layout, the update is dropped.
        /// </summary>
        private void UpdateRootMenuViewModel(MenuT updatedLayout)
        {
            if (_rootMenuViewModel != null)
            {
                _rootMenuViewModel.UpdateLayoutAndRaiseLayoutUpdatedEvent(updatedLayout);
            }
            else if (_menuLayoutViewModel != null)
            {
                _menuLayoutViewModel.UpdateLayoutAndRaiseLayoutUpdatedEvent(updatedLayout);
            }
        }

        /// <summary>
        /// Closing can throw before its continuation runs. The catch makes sure subscribers still
        /// receive the InitializationFailed event.
        /// </summary>
        private void CloseUidRendererAfterFailedInitialization()
        {
            TraceError("Trying to close UID renderer after failed initialization.");

            UiEngineException uiEngineException = new UiEngineException(UiEngineErrorCode.InitializationFailed);
            var initializationCompletedEventArgs = new InitializationCompletedEventArgs(uiEngineException);
            try
            {
                CloseUidRenderer(() => RaiseInitializationCompletedEvent(this, initializationCompletedEventArgs));
            }
            catch (Exception ex)
            {
                TraceError("Failed to close UID renderer after failed initialization." + ex);
                RaiseInitializationCompletedEvent(this, initializationCompletedEventArgs);
            }
        }
        
        /// <summary>
        /// A menu display always uses the general layout view. Otherwise the resolved root style
        /// chooses: Page gives the root menu view, Table gives the table view, and anything else,
        /// null included, gives the general layout.
        /// </summary>
        private void CreateRootLayoutView(MenuT layout, Action<bool> continuation)
        {
            if (_isMenuDisplay)
            {
                CreateRootLayoutViewModelAndView(layout, continuation);
            }
            else
            {
                MenuStyleT? rootMenuStyle = GetRootMenuStyle(layout);
                if (rootMenuStyle != null && rootMenuStyle == MenuStyleT.Page)
                {
                    CreateRootMenuLayoutViewModelAndView(layout, continuation);
                }
                else if (rootMenuStyle != null && rootMenuStyle == MenuStyleT.Table)
                {
                    CreateRootTableViewModelAndView(layout, continuation);
                }
                else
                {
                    CreateRootLayoutViewModelAndView(layout, continuation);
                }
            }
        }

        /// <summary>
        /// Unspecified styles and the container styles Page, Group, Collection, Record and
        /// ItemArray are resolved through the layout settings patterns. The first pattern matching
        /// the node path wins, and no match gives null. Any other explicit style is returned as it
        /// is. For example, an explicit Table returns Table directly, while an explicit Page with
        /// no matching pattern returns null and is rendered by the general layout.
        /// </summary>
        private MenuStyleT? GetRootMenuStyle(MenuT rootMenu)
        {
            if (!rootMenu.StyleSpecified || 
                rootMenu.Style == MenuStyleT.Page ||
                rootMenu.Style == MenuStyleT.Group ||
                rootMenu.Style == MenuStyleT.Collection ||
                rootMenu.Style == MenuStyleT.Record ||
                rootMenu.Style == MenuStyleT.ItemArray)
            {
                // try getting from menu style settings
                var menuStyle = _layoutSettings.RootMenusDefaultStyles.FirstOrDefault(x => x.Key.Match(rootMenu.NodePath).Success);
                if (menuStyle.Key != null)
                {
                    return menuStyle.Value;
                }
            }
            else
            {
                return rootMenu.Style;
            }

            return null;
        }

        private void CreateRootMenuLayoutViewModelAndView(MenuT menuLayout, Action<bool> continuation)
        {
            // root menu from the top device or root menu from the node in the submenu
            UidLayoutContext rootUidLayoutContext = new UidLayoutContext(0, false, false, false, _isMenuDisplay);
            _rootMenuViewModel = new RootMenuViewModel(this, _deviceContext, rootUidLayoutContext, menuLayout, false, _rootLayoutSubscriptionHandle);
            _rootMenuView = _viewFactory.CreateRootMenuView(_rootMenuViewModel);

            // Success here is judged only by whether the view exists; the initialization flag from
            // the view model is ignored.
            _rootMenuViewModel.Initialize(succeed =>
            {
                // we shouldn't really rely that view creation succeeded, in case we don't receive response from device?
                // we can try forcing initialization even if we don't have view
                continuation(_rootMenuView != null);
            });
        }

        private void CreateRootLayoutViewModelAndView(MenuT updatedLayout, Action<bool> continuation)
        {
            // Modal dialog has to be displayed modally, all other menus are displayed using tree view UI when used as application menu.
            _isModal = _isModal || (updatedLayout.StyleSpecified && (updatedLayout.Style == MenuStyleT.Dialog || updatedLayout.Style == MenuStyleT.EditDisplay));

            UidLayoutContext rootUidLayoutContext = new UidLayoutContext(0, _isModal, false, false, _isMenuDisplay);
            MenuLayoutViewModel createdLayoutViewModel;
            _menuLayoutViewModel = createdLayoutViewModel = new MenuLayoutViewModel(this, _deviceContext, rootUidLayoutContext, null, updatedLayout,
                false, _rootLayoutSubscriptionHandle);
            _layoutView = _viewFactory.CreateUidLayoutView(createdLayoutViewModel);
            // When view creation fails, the view model is already stored in _menuLayoutViewModel.
            // It is disposed later through DisposeLayoutViewModelAndView rather than here.
            if (_layoutView == null)
            {
                TraceError("Failed to create device root menu view.");
                continuation(false);
            }
            else
            {
                // LayoutViewModelInitializationCompleted runs before the continuation. Content is
                // therefore set, or the layout disposed, before the initialization outcome is
                // decided.
                createdLayoutViewModel.InitializeMenu(succeded =>
                {
                    LayoutViewModelInitializationCompleted(createdLayoutViewModel, succeded);
                    continuation(succeded);
                });
            }
        }

        private void CreateRootTableViewModelAndView(MenuT updatedLayout, Action<bool> continuation)
        {
            // The table context differs from the general layout only in its fourth flag. The table
            // view model gets no initialization call, and the continuation runs synchronously.
            UidLayoutContext rootUidLayoutContext = new UidLayoutContext(0, _isModal, false, true, _isMenuDisplay);
            _menuLayoutViewModel = new TableViewModel(this, _deviceContext, rootUidLayoutContext, null, updatedLayout,
                false, _rootLayoutSubscriptionHandle, false, false, false);
            _layoutView = _viewFactory.CreateUidTableView((TableViewModel)_menuLayoutViewModel);
            Content = _layoutView;
            continuation(_layoutView != null);
        }

        private void OnUidSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // handle update on UI thread
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e == null)
                {
                    // unlikely to happen, but force it to signal it so people can know about it
                    UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(new ArgumentNullException(nameof(e)), false));
                    return;
                }

                // specialist mode
                if (e.PropertyName == "Specialist" && _specialist != _uidSettings.Specialist)
                {
                    _specialist = _uidSettings.Specialist;
                    OnPropertyChanged("Specialist");
                }
            })
            );
        }

        /// <summary>
        /// This returns early when there is no view model, even if a view is still set. The view is
        /// disposed before its view model, each in its own try block, so a failure in one still
        /// lets the other run. A field is cleared only when its dispose did not throw.
        /// </summary>
        private void DisposeLayoutViewModelAndView()
        {
            if (_menuLayoutViewModel == null)
            {
                return;
            }

            if (_layoutView != null)
            {
                try
                {
                    DisposeObject(_layoutView);
                    _layoutView = null;
                }
                // Catch all exceptions because we  want to prevent that execption of one object
                // disposing cause breaking of subsequent disposing.
                catch (Exception ex)
                {
                    TraceError("Failed to dispose layout view of UID renderer. Exception: " + ex);
                }
            }

            try
            {
                _menuLayoutViewModel.Dispose();
                _menuLayoutViewModel = null;
            }
            // Catch all exceptions because we  want to prevent that execption of one object
            // disposing cause breaking of subsequent disposing.
            catch (Exception ex)
            {
                TraceError("Failed to dispose layout view model of UID renderer. Exception: " + ex);
            }
        }

        /// <summary>
        /// Uninitialize takes a callback, so the root menu view model and its view are disposed,
        /// and their fields cleared, only when that callback runs. That may happen after this
        /// method has returned.
        /// </summary>
        private void DisposeRootMenuViewModelAndView()
        {
            if (_rootMenuViewModel != null)
            {
                try
                {
                    _rootMenuViewModel.Uninitialize(() =>
                    {
                        try
                        {
                            _rootMenuViewModel.Dispose();
                            _rootMenuViewModel = null;
                        }
                        // Catch all exceptions because we  want to prevent that execption of one object
                        // disposing cause breaking of subsequent disposing.
                        catch (Exception ex)
                        {
                            TraceError("Failed to dispose root menu view model of UID renderer. Exception: " + ex);
                        }

                        if (_rootMenuView != null)
                        {
                            try
                            {
                                DisposeObject(_rootMenuView);
                                _rootMenuView = null;
                            }
                            // Catch all exceptions because we  want to prevent that execption of one object
                            // disposing cause breaking of subsequent disposing.
                            catch (Exception ex)
                            {
                                TraceError("Failed to dispose root menu view of UID renderer. Exception: " + ex);
                            }
                        }
                    });
                }
                // Catch all exceptions because we  want to prevent that execption of one object
                // disposing cause breaking of subsequent disposing.
                catch (Exception ex)
                {
                    TraceError("Failed to Uninitialize root menu . Exception: " + ex);
                }
            }
        }

        #region IUidRenderer implementation

        /// <summary>
        /// Throws when called off the dispatcher thread. This returns only the root menu view,
        /// which is null for table and general layouts.
        /// </summary>
        public FrameworkElement MenuTreeView
        {
            get
            {
                Dispatcher.VerifyAccess();
                return _rootMenuView;
            }
        }
        
        public bool IsModal
        {
            get { return _isModal; }
        }

        // Tracing related properties
        public TraceEventTypes TraceLevel { get; set; }

        public IStatusUi StatusUi { get; set; }

        public IRootMenuViewModel RootMenuViewModel { get { return _rootMenuViewModel; } }

        public ILayoutViewModelBase LayoutViewModel { get { return _menuLayoutViewModel; } }

        /// <summary>
        /// Only one close is accepted; any later call throws, even after the first has completed. A
        /// cancelled UI turns off post-edit actions on the current layout view model before cleanup
        /// is queued.
        /// </summary>
        public IAsyncResult BeginClose(bool uiCancelled, AsyncCallback callback, object asyncState)
        {
            Dispatcher.VerifyAccess();

            if (_isCloseRequested)
            {
                throw new InvalidOperationException("Uidrender instance is already disposed or another closing sequence is already in proggress");
            }
            _isCloseRequested = true;

            if (_menuLayoutViewModel != null)
            {
                _menuLayoutViewModel.InvokePostEditActions = !uiCancelled;
            }

            // Delegate actual cleanup to dispatcher queue, because pending actions queued in the dispatcher queue
            // are invoked async and it could cause state no longer valid or such action could recreate clean
            // the instance (which is no longer referenced), etc
            ManualAsyncResult<bool> asyncResult = new ManualAsyncResult<bool>(callback, asyncState);
            Dispatcher.BeginInvoke(new Action(() => CloseUidRenderer(asyncResult)));
            return asyncResult;
        }

        /// <summary>
        /// Synchronous failures of the close sequence are reported through the async result instead
        /// of being thrown out of the dispatcher callback.
        /// </summary>
        private void CloseUidRenderer(ManualAsyncResult<bool> asyncResult)
        {
            try
            {
                CloseUidRenderer(() => asyncResult.ReportCompletion(true));
            }
            catch (Exception ex)
            {
                TraceError("Failed to close uidrender. Exception: " + ex.Message);
                asyncResult.ReportFailure(ex);
            }
        }

        /// <summary>
        /// The order is: windows, layout, root menu, settings handler, device context. With a
        /// device context, completion waits for its Uninitialized event. The handler is attached
        /// before ReleaseReference, so an event raised during the release is not missed. Without a
        /// device context, completion is synchronous. _uiClosed is set only after the continuation,
        /// and it makes a device context created later release itself in OnDeviceContextCreated.
        /// </summary>
        private void CloseUidRenderer(Action continuation)
        {
            Action continuationCallback = () =>
            {
                continuation();
                _uiClosed = true;
            };

            _windowManager.CloseAllWindows();
            DisposeLayoutViewModelAndView();
            DisposeRootMenuViewModelAndView();

            if (_uidSettings != null)
            {
                _uidSettings.PropertyChanged -= OnUidSettingPropertyChanged;
            }

            if (_deviceContext != null)
            {
                _deviceContext.Uninitialized += (s, a) => continuationCallback();
                _deviceContext.ReleaseReference();
            }
            else
            {
                continuationCallback();
            }
        }

        /// <summary>
        /// Cleanup is queued on the dispatcher, so waiting on the UI thread before completion would
        /// block the very queue that has to finish it. Off the UI thread, this call blocks until
        /// the close completes or fails. Passing an IAsyncResult not returned by BeginClose makes
        /// the cast throw.
        /// </summary>
        public void EndClose(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> manualAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            if (!manualAsyncResult.IsCompleted && Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a Uidrenderer closing sequence on UI thread.");
            }
            manualAsyncResult.AsyncWaitHandle.WaitOne();
            bool isCloseSucceeded = manualAsyncResult.Result;
        }

        #endregion

        #region IUidRendererState implementation

        public event UnhandledExceptionEventHandler UnhandledException;

        public Fdi.Dtm.Ui.Context Context { get; }

        public ITrace Trace { get; }

        public RegionInfo CurrentCountry { get; }

        public CultureInfo CurrentCulture { get; }

        public LocalizedResources LocalizedResources { get; }
        
        ViewsFactory IUidRendererState.ViewFactory
        {
            get { return _viewFactory; }
        }

        DeviceInstanceUiManager IUidRendererState.DeviceInstanceUiManager
        {
            get { return _deviceInstanceUiManager; }
        }

        UidSettings IUidRendererState.UidSettings { get { return _uidSettings; } }

        UidLayoutSettings IUidRendererState.LayoutSettings { get { return _layoutSettings; } }

        bool IUidRendererState.Specialist { get { return _specialist; } }

        bool IUidRendererState.ValidateUidInput { get { return _validateUidInput; } }

        /// <summary>
        /// Enabling or disabling applies to every window the window manager holds and to this
        /// control itself.
        /// </summary>
        bool IUidRendererState.IsUiEnabled
        {
            get
            {
                return _isUiEnabled;
            }
            set
            {
                _isUiEnabled = value;
                _windowManager.EnableAllWindows(value);
                IsEnabled = value;
            }
        }

        /// <summary>
        /// A request for the menu this renderer already shows, with the same parent and node path,
        /// is ignored. Anything else goes to the window manager.
        /// </summary>
        void IUidRendererState.OpenDetailsWindow(DeviceContext callerDeviceContext, MenuLayoutViewModelBase parentViewModel, MenuReferenceT menuReference, bool isModal)
        {
            // Check if window is not running yet.
            if (_menuLayoutViewModel != null && _menuLayoutViewModel.Parent == parentViewModel && _menuLayoutViewModel.NodePath == menuReference.NodePath)
            {
                return;
            }

            _windowManager.OpenDetailsWindow(callerDeviceContext, parentViewModel, menuReference, isModal);
        }

        void IUidRendererState.OpenSingleLayoutItemWindow(SingleLayoutItemViewModel singleLayoutItemViewModel, DeviceContext callerDeviceContext, MenuLayoutViewModelBase parentViewModel)
        {
            _windowManager.OpenSingleLayoutItemWindow(singleLayoutItemViewModel, callerDeviceContext, parentViewModel);
        }

        /// <summary>
        /// After the duplicate check, the current layout is always disposed first. A null reference
        /// leaves the renderer empty. When a window for the node path already exists it is only
        /// brought to the front. Otherwise a new layout view model and view are created, and
        /// Content is set once InitializeMenu reports back.
        /// </summary>
        void IUidRendererState.DisplayWindow(MenuReferenceT menuReference, MenuLayoutViewModelBase parentMenuLayoutViewModel)
        {
            // Check if window is not running yet.
            if (menuReference != null && _menuLayoutViewModel != null && _menuLayoutViewModel.Parent == parentMenuLayoutViewModel && _menuLayoutViewModel.NodePath == menuReference.NodePath)
            {
                return;
            }

            DisposeLayoutViewModelAndView();

            if (menuReference == null)
            {
                _layoutView = null;
                _menuLayoutViewModel = null;
                Content = null;
            }
            else
            {
                // The window manager indexer gives null when no window is open for this node path.
                WindowInfo window = _windowManager[menuReference.NodePath];
                if (window != null)
                {
                    window.DeviceWindow.Activate();
                }
                else
                {
                    UidLayoutContext uidLayoutContext = new UidLayoutContext(0, false, false, false, _isMenuDisplay);
                    MenuLayoutViewModel createdLayoutViewModel;
                    _menuLayoutViewModel = createdLayoutViewModel = new MenuLayoutViewModel(this, _deviceContext, uidLayoutContext, parentMenuLayoutViewModel, menuReference);
                    _layoutView = _viewFactory.CreateUidLayoutView(createdLayoutViewModel);
                    if (_layoutView == null)
                    {
                        TraceError("Failed to create view for menu item :." + _menuLayoutViewModel.NodePath);
                        Content = null;
                        DisposeLayoutViewModelAndView();
                    }
                    else
                    {
                        createdLayoutViewModel.InitializeMenu(succeded =>
                        {
                            LayoutViewModelInitializationCompleted(createdLayoutViewModel, succeded);
                        });
                    }
                }
            }
        }

        #endregion

        #region IUidRenderer private methods

        /// <summary>
        /// This shared completion handler is used for both root layouts and displayed sub-menus. A
        /// null _menuLayoutViewModel means the layout was disposed while initialization was still
        /// running.
        /// </summary>
        private void LayoutViewModelInitializationCompleted(MenuLayoutViewModel menuLayoutViewModel, bool succeded)
        {
            if (_menuLayoutViewModel == null)
            {
                // current instance has been disposed
                return;
            }

            if (succeded)
            {
                Content = _layoutView;
            }
            else
            {
                ((IUidRendererState)this).ShowMessageBox(MessageBoxKind.FailedToInitializeMenu, "'" + menuLayoutViewModel.Label + "'");
                Content = null;
                DisposeLayoutViewModelAndView();
            }
        }

        #endregion // IUidRenderer private methods

        #region IUidRendererState private methods and classes

        /// <summary>
        /// This blocks the caller without freezing the UI. A nested dispatcher frame keeps
        /// processing messages until the host's completion callback sets Continue to false. If the
        /// host throws while starting the box, no frame is pushed and the method returns at once.
        /// It reads the edit context from _deviceContext.
        /// </summary>
        void IUidRendererState.ShowMessageBox(MessageBoxKind messageBoxKind, params object[] args)
        {
            IDeviceWindowFactory windowFactory = _deviceInstanceUiManager.WindowFactory;

            DispatcherFrame frame = new DispatcherFrame();
            try
            {
                windowFactory.BeginShowMessageBox(messageBoxKind, MessageBoxImage.Error,
                                                    MessageBoxButton.OK, _deviceContext.EditContext, args, (asyncResult) =>
                                                    {
                                                        try
                                                        {
                                                            windowFactory.EndShowMessageBox(asyncResult);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            TraceError("Host failed to show message box: " + ex.Message);
                                                        }
                                                        frame.Continue = false;

                                                    }, null);


            }
            catch (Exception ex)
            {
                TraceError("Host failed to show message box: " + ex.Message);
                return;
            }
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Controllers are cached per node path and device context, so repeated calls for the same
        /// layout share one controller. A new controller is chained to the parent view model's
        /// controller, or to none at the top level.
        /// </summary>
        MenuActionController IUidRendererState.GetMenuActionController(MenuLayoutViewModelBase menuLayoutViewModel, DeviceContext deviceContext)
        {
            var key = new MenuActionControllerKey(menuLayoutViewModel.NodePath, deviceContext);
            if (_menuActionControllers.ContainsKey(key))
            {
                return _menuActionControllers[key];
            }

            var parentMenuActionController = menuLayoutViewModel.Parent == null ? null : menuLayoutViewModel.Parent.MenuActionController;
            var menuActionController = new MenuActionController(deviceContext, this, parentMenuActionController);
            _menuActionControllers.Add(key, menuActionController);

            return menuActionController;
        }

        /// <summary>
        /// Returns false when no controller is cached for this node path and device context.
        /// </summary>
        bool IUidRendererState.RemoveMenuActionController(string nodepath, DeviceContext deviceContext)
        {
            var key = new MenuActionControllerKey(nodepath, deviceContext);
            if (_menuActionControllers.ContainsKey(key))
            {
                return _menuActionControllers.Remove(key);
            }

            return false;
        }

        #endregion

        #region Instance data members

        /// <summary>
        /// Both the style lookup in GetRootMenuStyle and the view models, through
        /// IUidRendererState, read this.
        /// </summary>
        private readonly UidLayoutSettings _layoutSettings;

        private readonly ViewsFactory _viewFactory;
        private readonly string _nodePath;

        private readonly DeviceInstanceUiManager _deviceInstanceUiManager;

        // Manager of all open windows for current uidrederer.
        private readonly WindowManager _windowManager;
        private readonly UidSettings _uidSettings;

        private readonly bool _isMenuDisplay;
        private readonly bool _validateUidInput;
        // Indicates whether current rendered menu is displayed modally or non modally. Initial value is true
        // for menu dialog displayed modally or menu dialog that is not displayed modally when is top UID menu and false for all other menus
        private bool _isModal;

        /// <summary>
        /// This is null until OnDeviceContextCreated succeeds, and stays null with
        /// skipInitialization. CloseUidRenderer uses its presence to decide between waiting for
        /// Uninitialized and completing at once.
        /// </summary>
        private Fdi.Ui.ViewModel.DeviceContext _deviceContext;

        private readonly Dictionary<MenuActionControllerKey, MenuActionController> _menuActionControllers = new Dictionary<MenuActionControllerKey, MenuActionController>();
        
        private bool _specialist;
        /// <summary>
        /// The handle from the root subscription is passed to the root view models.
        /// </summary>
        private uint _rootLayoutSubscriptionHandle;

        private RootMenuViewModel _rootMenuViewModel;
        private FrameworkElement _rootMenuView;
        /// <summary>
        /// This holds either a MenuLayoutViewModel or a TableViewModel; UpdateRootMenuViewModel and
        /// the window checks treat both through the base type.
        /// </summary>
        private MenuLayoutViewModelBase _menuLayoutViewModel;
        private FrameworkElement _layoutView;

        /// <summary>
        /// _pendingLayoutUpdate is used only while _initializing is true. _isInitialized becomes
        /// true after the first build, whether it succeeded or not.
        /// </summary>
        private MenuT _pendingLayoutUpdate;
        private bool _initializing;
        private bool _isInitialized;

        /// <summary>
        /// _isCloseRequested makes BeginClose a one-shot. _uiClosed is set when the close completes
        /// and is read by OnDeviceContextCreated.
        /// </summary>
        private bool _isCloseRequested;
        private bool _uiClosed;
        private bool _isUiEnabled = true;

        #endregion

        #region Utility nested classes - MenuActionControllerKey
  
        /// <summary>
        /// Equality compares the node path strings and the device contexts with ==. The hash
        /// combines both with XOR, so it agrees with Equals as long as the device context's hash
        /// agrees with its ==.
        /// </summary>
        private class MenuActionControllerKey: IEquatable<MenuActionControllerKey>
        {
            private readonly string _layoutNodepath;
            private readonly DeviceContext _deviceContext;

            public MenuActionControllerKey(string layoutNodePath, DeviceContext deviceContext)
            {
                _layoutNodepath = layoutNodePath;
                _deviceContext = deviceContext;
            }

            public bool Equals(MenuActionControllerKey other)
            {
                return _layoutNodepath == other._layoutNodepath && _deviceContext == other._deviceContext;
            }

            public override bool Equals(object obj)
            {
                MenuActionControllerKey rhs = obj as MenuActionControllerKey;
                if (rhs == null)
                {
                    return false;
                }
                return Equals(rhs);
            }

            public override int GetHashCode()
            {
                // A null node path or device context throws here as soon as the key is hashed by
                // the dictionary.
                return _layoutNodepath.GetHashCode() ^ _deviceContext.GetHashCode();
            }
        }

        #endregion
    
        #region Common utility methods

        /// <summary>
        /// Used to dispose of objects that may not have been disposed and is not guaranteed to be garbage collected timely.
        /// If exception is thrown, it will be caught and logged and this method will return.
        /// </summary>
        private void DisposeObject(object objectToDispose)
        {
            // Objects that do not implement IDisposable, such as plain framework elements, are
            // skipped silently.
            var disposable = objectToDispose as IDisposable;
            if (disposable == null)
            {
                return;
            }
            try
            {
                disposable.Dispose();
            }
            catch (Exception ex)
            {
                TraceError(string.Format("Failed to dispose object {0}. Exception {1}", disposable, ex));
            }
        }

        /// <summary>
        /// A no-op when no trace was supplied. It always writes at Error level; TraceLevel is not
        /// consulted here.
        /// </summary>
        private void TraceError(string message)
        {
            if (Trace != null)
            {
                Trace.TraceEvent(TraceEventTypes.Error, string.Empty, message);
            }
        }

        #endregion // Utility methods
        
        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged implementation

        /// <summary>
        /// Explicitly implemented so that view models using the state interface reach this
        /// control's dispatcher.
        /// </summary>
        Dispatcher IUidRendererState.Dispatcher => Dispatcher;

        /// <summary>
        /// The sender is passed through unchanged, so handlers see the object that raised the
        /// exception, not necessarily this renderer.
        /// </summary>
        public void RaiseUnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs e)
        {
            if (UnhandledException != null)
            {
                UnhandledException(sender, e);
            }
        }


        /// <summary>
        /// Each status call is dropped when no StatusUi has been assigned.
        /// </summary>
        void IStatusUi.ShowStatus(StatusCode statusCode, params string[] arguments)
        {
            if (StatusUi != null)
            {
                StatusUi.ShowStatus(statusCode, arguments);
            }
        }

        void IStatusUi.ShowStatus(string statusText)
        {
            StatusUi?.ShowStatus(statusText);
        }

        void IStatusUi.UpdateProgress(bool isIndeteminante, int percentage)
        {
            StatusUi?.UpdateProgress(isIndeteminante, percentage);
        }

        /// <summary>
        /// Handlers are attached to whichever StatusUi is set at the moment of the add. A handler
        /// added before StatusUi is assigned is dropped, and replacing StatusUi does not move
        /// existing handlers.
        /// </summary>
        event EventHandler IStatusUi.ProgressCancelRequested
        {
            add
            {
                if (StatusUi != null)
                {
                    StatusUi.ProgressCancelRequested += value;
                }
            }
            remove
            {
                if (StatusUi != null)
                {
                    StatusUi.ProgressCancelRequested -= value;
                }
            }
        }

        /// <summary>
        /// Raised with a null exception on success and with the failure otherwise. It is raised
        /// from OnDeviceContextCreated, from the build continuation, and from a close after failed
        /// initialization.
        /// </summary>
        internal event EventHandler<InitializationCompletedEventArgs> InitializationCompletedEvent;

        private void RaiseInitializationCompletedEvent(object sender, InitializationCompletedEventArgs e)
        {
            if(InitializationCompletedEvent != null)
            {
                InitializationCompletedEvent(sender, e);
            }
        }
    }

    /// <summary>
    /// Class that provides additional Initialization completed exception data.
    /// </summary>
    class InitializationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the exception occurred in the Initialization.
        /// </summary>
        internal Exception Exception { get; private set; }

        /// <summary>
        /// Initializes a new instance of the InitializationCompletedEventArgs class.
        /// </summary>
        /// <param name="exception">The exception that have occurred in the Initialization.</param>
        internal InitializationCompletedEventArgs(Exception exception)
        {
            // A null exception is how subscribers tell success from failure.
            Exception = exception;
        }
    }
}
