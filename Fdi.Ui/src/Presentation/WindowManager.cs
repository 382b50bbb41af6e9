/*
 * Opens and tracks the extra EDD windows and dialogs for device menus and single layout items,
 * with at most one entry per node path. An open request takes a flag with Interlocked. It then
 * activates a window already mapped to the path, or asks the window factory to create one
 * asynchronously. When the factory returns, the window is recorded and the flag released. The
 * window then uses either the caller's device context or a new one, when the factory gave it a
 * different edit context. Menu windows subscribe for their layout and build the view model and
 * view on the first good update. Other layout items get their view built directly. Closing goes
 * through BeginClose, and the window's Closed event removes the entry, disposes view and view
 * model, and releases the device context reference.
 */
using System;
using System.Linq;

namespace Fdi.Ui.Presentation
{
	/// <summary>
	/// All map access is unsynchronised apart from the open flag, so the callbacks are expected to
	/// arrive on the renderer's thread or be marshalled to it through its dispatcher.
	/// </summary>
	internal class WindowManager
	{
		/// <summary>
		/// Supplies the window and view factories, the dispatcher, the UI-enabled flag, message
		/// boxes, tracing and the unhandled-exception event used throughout.
		/// </summary>
		readonly IUidRendererState _rendererState;
		/// <summary>
		/// Node path to open window. Entries are added only in the two "created" callbacks and
		/// removed only in WindowClosed, so a path reappears as free as soon as its window has
		/// closed.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, WindowInfo> _nodeToWindowInfoMap = new System.Collections.Generic.Dictionary<string, WindowInfo>();
		/// <summary>
		/// Open flag: 0 free, 1 busy. It is held from the CompareExchange in an Open method until
		/// the path is found open, the factory returns no window, or the new entry has been added.
		/// While it is 1, further open requests are dropped, not queued.
		/// </summary>
		private int _nodeToWindowInfoMapLock;
		public WindowManager(IUidRendererState rendererState) => _rendererState = rendererState;


		/// <summary>
		/// Shows the menu behind a menu reference in its own window or dialog. A second call for a
		/// path that is already open only brings that window to the front.
		/// </summary>
		public void OpenDetailsWindow(Fdi.Ui.ViewModel.DeviceContext callerDeviceContext, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel, Fdi.Ui.DataModel.MenuReferenceT menuReference, bool isModal)
		{
			// Returns at once if another open is still waiting for the factory; a double click
			// during creation therefore opens one window.
			if (System.Threading.Interlocked.CompareExchange(ref _nodeToWindowInfoMapLock, 1, 0) != 0)
				return;
			// Nothing is created on this path, so the flag is released here rather than in a
			// creation callback.
			if (_nodeToWindowInfoMap.ContainsKey(menuReference.NodePath))
			{
				var windowInfo = _nodeToWindowInfoMap[menuReference.NodePath];
				windowInfo.DeviceWindow.Activate();
				System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);
				return;
			}

			//Handle Additionally Created Edd Window
			CreateEddWindow(menuReference.NodePath, menuReference.Label, menuReference.Help, callerDeviceContext.EditContext, isModal,
				newEddWindow =>
				{
					// The continuation also runs with null when creation failed; EddWindowCreated
					// must see it to release the open flag.
					EddWindowCreated(newEddWindow, callerDeviceContext, parentViewModel, menuReference, isModal);
				});
		}

		/// <summary>
		/// Creates a dialog when isModal is true, otherwise a modeless window, through the
		/// factory's Begin/End pair. UI input is disabled for the whole asynchronous call. Failure,
		/// whether the End call throws or returns null, shows one message box and still calls the
		/// continuation, with null.
		/// </summary>
		private void CreateEddWindow(string nodePath, string nodeLabel, string nodeHelp, 
			Fdi.Ui.IEditContext editContext, bool isModal, Action<IEddWindowBase> continuation)
		{
			var windowFactory = _rendererState.DeviceInstanceUiManager.WindowFactory;

			//Disable UI
			var wasEnabled = _rendererState.IsUiEnabled;
			_rendererState.IsUiEnabled = false;

			//Create and show the window.
			if (isModal)
			{
				windowFactory.BeginCreateEddDialog(nodePath, nodeLabel, nodeHelp, editContext, _rendererState.LayoutSettings,
					asyncResult =>
					{
						IEddWindowBase eddWindow;
						try
						{
							// Restored before EndCreateEddDialog inside the try, so the UI is
							// re-enabled even when the factory call throws.
							_rendererState.IsUiEnabled = wasEnabled;
							eddWindow = windowFactory.EndCreateEddDialog(asyncResult);
						}
						catch (System.Exception ex)
						{
							TraceError($"WindowFactory failed to create EDD dialog. {ex.Message}");
							eddWindow = null;
						}
						// Reached both when EndCreate threw, with eddWindow forced to null in the
						// catch, and when the factory itself returned null.
						if (eddWindow == null)
						{
							_rendererState.ShowMessageBox(Fdi.Ui.MessageBoxKind.FailedToCreateEddWindow);
							TraceError("WindowFactory failed to create EDD dialog.");
						}
						// Called in every case, so the open flag is released also after a failed
						// creation.
						continuation(eddWindow);
					}, null);
			}
			else
			{
				windowFactory.BeginCreateEddWindow(nodePath, nodeLabel, nodeHelp, editContext, _rendererState.LayoutSettings,
					asyncResult =>
					{
						IEddWindowBase eddWindow;
						try
						{
							// Same ordering as the dialog branch: re-enable first so an exception
							// from EndCreateEddWindow cannot leave the UI disabled.
							_rendererState.IsUiEnabled = wasEnabled;
							eddWindow = windowFactory.EndCreateEddWindow(asyncResult);
						}
						catch (System.Exception ex)
						{
							TraceError($"WindowFactory failed to create EDD window. {ex.Message}");
							eddWindow = null;
						}
						if (eddWindow == null)
						{
							_rendererState.ShowMessageBox(Fdi.Ui.MessageBoxKind.FailedToCreateEddWindow);
							TraceError("WindowFactory failed to create EDD window.");
						}
						// Null here tells EddWindowCreated or EddWindowForSingleLayoutCreated to
						// release the flag and stop.
						continuation(eddWindow);
					}, null);
			}
		}

		/// <summary>
		/// Registers the new menu window and chooses its device context. When the window shares the
		/// caller's edit context, it subscribes straight away with the caller's context. Otherwise
		/// a new DeviceContext is built for the window's edit context, and subscribing waits for
		/// its callback.
		/// </summary>
		private void EddWindowCreated(IEddWindowBase newEddWindow, Fdi.Ui.ViewModel.DeviceContext callerDeviceContext,
			Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel, Fdi.Ui.DataModel.MenuReferenceT menuReference,
			bool isModal)
		{
			// If there is no window created, nothing to do
			if (newEddWindow == null)
			{
				// Without this the flag would stay 1 and every later open request would be
				// ignored.
				System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);
				return;
			}

			// A dedicated device instance is created by the window factory if the edit context  
			// passed down is different from the one used/owned by the caller
			var callerDeviceInstanceDifferentFromWindowDeviceInstance = callerDeviceContext.EditContext != newEddWindow.EditContext;

			// The dedicated-context flag travels with the WindowInfo and is later passed to Show
			// or ShowDialog.
			var eddWindow = new WindowInfo(menuReference.NodePath, isModal, newEddWindow, callerDeviceInstanceDifferentFromWindowDeviceInstance);
			// Review is honoured only when it is both specified and true; an unspecified Review
			// counts as false.
			var checkReviewQualifier = menuReference.ReviewSpecified && menuReference.Review;

			// Hooked before the entry is published, so any close of this window removes its map
			// entry and releases its resources.
			newEddWindow.Closed += (sender, args) => WindowClosed(eddWindow);
			_nodeToWindowInfoMap.Add(eddWindow.NodePath, eddWindow);
			// Released only after Add, so a request that follows sees the entry and activates the
			// window instead of calling Add again with the same key, which would throw.
			System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);

			// A top-level layout context: nesting 0, not a page, not a table, modal as the window
			// is, method-UI inherited from the parent menu.
			var subWindowLayoutContext = new Fdi.Ui.ViewModel.UidLayoutContext(/*groupNesting*/0, eddWindow.IsModal, /*isPage*/false, /*isTable*/false, /*isMethodUi*/ parentViewModel.LayoutContext.IsMethodUi);

			//If we are sharing the same device instance, no additional model initialization is necessary. This is the common executation scenario
			//as for now, the application is passing the device context that it creates to the UI engine and the engine only creates a dedicated context if necessary. 
			if (newEddWindow.EditContext == callerDeviceContext.EditContext)
			{
				//Menu is called on same device instance. We can subscribe for a layout and then create view.
				SubscribeForWindowLayout(eddWindow, parentViewModel, callerDeviceContext, subWindowLayoutContext, checkReviewQualifier);
				// The caller's context gains a reference for this window; WindowClosed gives it
				// back through ReleaseReference.
				eddWindow.DeviceContext = callerDeviceContext;
				callerDeviceContext.AddReference();
				return;
			}

			//The menu is called on a new device context. We need to create the device context, layout fetcher and layout view.. Menu is called on new device context. We need to create 
			//the device context, layout fetcher and layout view.
			new Fdi.Ui.ViewModel.DeviceContext(_rendererState, newEddWindow.EditContext, (deviceContext, ex) => 
				OnNewDeviceContextCreated(ex, eddWindow, checkReviewQualifier, parentViewModel, deviceContext, subWindowLayoutContext));
		}

		/// <summary>
		/// Callback of the dedicated DeviceContext. Only on success is it stored in the WindowInfo
		/// and referenced, so on failure WindowInfo.DeviceContext stays null and WindowClosed skips
		/// the release.
		/// </summary>
		private void OnNewDeviceContextCreated(Exception ex, WindowInfo eddWindow, bool checkReviewQualifier, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel,
			Fdi.Ui.ViewModel.DeviceContext deviceContextForNewWindow, Fdi.Ui.ViewModel.UidLayoutContext subWindowLayoutContext)
		{
			if (ex != null)
				TraceError("New device context for window could not be created" + ex);
			else
			{
				eddWindow.DeviceContext = deviceContextForNewWindow;
				deviceContextForNewWindow.AddReference();
			}
			SubscribeForWindowLayout(eddWindow, parentViewModel, deviceContextForNewWindow, subWindowLayoutContext, checkReviewQualifier);
		}

		/// <summary>
		/// Subscribes to layout updates for the window's node path; every later state change of the
		/// window is driven from this callback.
		/// </summary>
		private void SubscribeForWindowLayout(WindowInfo eddWindow, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel, Fdi.Ui.ViewModel.DeviceContext deviceContextForNewWindow,
			Fdi.Ui.ViewModel.UidLayoutContext subWindowLayoutContext, bool checkReviewQualifier)
		{
			// The handle is handed to the view model built on the first good update.
			uint layoutSubscriptionHandle = 0;
			layoutSubscriptionHandle = deviceContextForNewWindow.LayoutSubscriptionManager.Subscribe(eddWindow.NodePath,
				(statusCode, layout) => {
					TraceInfo($"Received layout update for window {eddWindow.NodePath}");
					// Any Good status means a usable layout. The first one builds the view model
					// and view; later ones only push the new layout into the existing view model.
					switch (statusCode)
					{
						case Fdi.DeviceAccess.StatusCode.Good:
						case Fdi.DeviceAccess.StatusCode.Good_LocalOverride:
						case Fdi.DeviceAccess.StatusCode.Good_Edited:
						case Fdi.DeviceAccess.StatusCode.Good_PostActionFailed:
						case Fdi.DeviceAccess.StatusCode.Good_DependentValueChanged:
							// ViewModel stays null until CreateLayoutViewAndShowWindow assigns it,
							// which is how the first good update is told apart from later ones.
							if (eddWindow.ViewModel == null) 
								CreateLayoutViewAndShowWindow(eddWindow, parentViewModel, deviceContextForNewWindow, subWindowLayoutContext, layout, checkReviewQualifier, layoutSubscriptionHandle);
							else
								eddWindow.ViewModel.UpdateLayoutAndRaiseLayoutUpdatedEvent(layout);
							break;
						// The initial value is not yet known; the window waits for the next
						// update.
						case Fdi.DeviceAccess.StatusCode.Uncertain_InitialValue:
							break;
						// The node vanished. The window is closed quietly, with post-edit and exit
						// actions turned off so closing runs no device actions, and no error is
						// raised.
						case Fdi.DeviceAccess.StatusCode.Bad_NodeInvalid:
							TraceInfo("Closing window because it became invalid. NodePath=" + eddWindow.NodePath);
							if (eddWindow.ViewModel is Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase menuLayoutViewModel1)
							{
								menuLayoutViewModel1.InvokePostEditActions = false;//Do not raise post edit actions
								menuLayoutViewModel1.InvokeExitActions = false;		//Do not raise exit actions
							}
							eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
							break;
						// Any other status closes the window the same way but also raises a
						// non-terminating UnexpectedFatalError through the unhandled-exception
						// event.
						default:	//All other error cases
							if (eddWindow.ViewModel is Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase menuLayoutViewModel2)
							{
								menuLayoutViewModel2.InvokePostEditActions = false;//Do not raise post edit actions
								menuLayoutViewModel2.InvokeExitActions = false;		//Do not raise exit actions
							}
							eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
							TraceError($"Received layout update for {eddWindow.NodePath} with following status code: {statusCode}");
							RaiseUnhandledException(Fdi.Ui.UiEngineErrorCode.UnexpectedFatalError, null, false);
							break;
					}
				});
		}

		/// <summary>
		/// Builds the view model and view for a first good layout and starts their asynchronous
		/// initialisation; the window is shown only once that completes. The table branch is taken
		/// for single-layout-item windows whose item is a menu or menu reference, since only that
		/// path builds a context with isTable true.
		/// </summary>
		private void CreateLayoutViewAndShowWindow(WindowInfo eddWindow, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel,
			Fdi.Ui.ViewModel.DeviceContext deviceContextForNewWindow, Fdi.Ui.ViewModel.UidLayoutContext subWindowLayoutContext,
			Fdi.Ui.DataModel.MenuT layout, bool checkReviewQualifier, uint layoutSubscriptionHandle)
		{
			TraceInfo("Creating view model and view for " + eddWindow.NodePath);
			if (subWindowLayoutContext.IsTable)
			{
				// A style mismatch is only traced; a table view model is built regardless of the
				// style.
				if (layout.StyleSpecified && layout.Style != Fdi.Ui.DataModel.MenuStyleT.Table)
					TraceError($"Invalid layout style '{layout.Style}' in the current context. Forcing layout style to {Fdi.Ui.DataModel.MenuStyleT.Table}");
				var tableViewModel = new Fdi.Ui.ViewModel.Layout.TableViewModel(_rendererState, deviceContextForNewWindow, subWindowLayoutContext,
					parentViewModel, layout, checkReviewQualifier, layoutSubscriptionHandle, true, true, true);
				eddWindow.ViewModel = tableViewModel;
				eddWindow.View = _rendererState.ViewFactory.CreateUidTableView(tableViewModel);
				// A missing view closes the window; its Closed event then performs the cleanup,
				// including disposing the table view model assigned above.
				if (eddWindow.View == null)
				{
					TraceError("Failed to create view for menu item " + tableViewModel.NodePath);
					eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
					return;
				}
				((Fdi.Ui.ViewModel.IMenuItemViewModel)tableViewModel).InitializeUsage(
					succeeded => LayoutViewModelInitializationCompleted(eddWindow, tableViewModel, succeeded));
			}
			else
			{
				// In this branch ViewModel and View are assigned only after the view exists, so a
				// failed view leaves ViewModel null.
				var layoutViewModel = new Fdi.Ui.ViewModel.Layout.MenuLayoutViewModel(_rendererState, deviceContextForNewWindow, subWindowLayoutContext,
					parentViewModel, layout, checkReviewQualifier, layoutSubscriptionHandle);
				var view = _rendererState.ViewFactory.CreateUidLayoutView(layoutViewModel);
				if (view == null)
				{
					TraceError("Failed to create view for menu item " + layoutViewModel.NodePath);
					eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
					return;
				}
				eddWindow.ViewModel = layoutViewModel;
				eddWindow.View = view;
				layoutViewModel.InitializeMenu(
					succeeded => LayoutViewModelInitializationCompleted(eddWindow, layoutViewModel, succeeded));
			}
		}

		/// <summary>
		/// Runs the outcome on the dispatcher. A window marked closing by CloseAllWindows is left
		/// alone. A failed initialisation shows a message box naming the menu label in quotes, then
		/// closes the window. Success shows the window.
		/// </summary>
		private void LayoutViewModelInitializationCompleted(WindowInfo windowInfo, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase menuLayoutViewModel, bool succeeded) =>
			_rendererState.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (windowInfo.IsClosing)
					return;
				if (!succeeded)
				{
					_rendererState.ShowMessageBox(Fdi.Ui.MessageBoxKind.FailedToInitializeMenu, "'" + menuLayoutViewModel.Label + "'");
					windowInfo.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, windowInfo), null);
					return;
				}
				DisplayWindow(windowInfo, menuLayoutViewModel);
			}));

		/// <summary>
		/// Shows the view in the device window: IEddDialog instances through ShowDialog, any other
		/// window through IEddWindow.Show, both told whether the window owns a dedicated device
		/// context.
		/// </summary>
		private void DisplayWindow(WindowInfo windowInfo, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase menuLayoutViewModel)
		{
			if (windowInfo.DeviceWindow is Fdi.Ui.IEddWindowBase eddWindow)
			{
				// Cancelling the window must not trigger post-edit actions on the device, so the
				// view model is told before closing proceeds.
				eddWindow.Cancelled += (sender, args) => menuLayoutViewModel.InvokePostEditActions = false;

				if (windowInfo.View == null)
				{
					windowInfo.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, windowInfo), null);
					return;
				}

				if (windowInfo.DeviceWindow is Fdi.Ui.IEddDialog eddDialog)
				{
					TraceInfo($"About to show new dialog for {windowInfo.NodePath}");
					eddDialog.ShowDialog(windowInfo.View, windowInfo.HasDedicatedDeviceContext, null);
				}
				else
				{
					TraceInfo($"About to show new window for {windowInfo.NodePath}");
					((Fdi.Ui.IEddWindow)windowInfo.DeviceWindow).Show(windowInfo.View, windowInfo.HasDedicatedDeviceContext);
				}
			}
		}

		/// <summary>
		/// Finishes a BeginClose on the dispatcher thread; an exception from EndClose is traced and
		/// swallowed, so one failing close does not stop the others.
		/// </summary>
		private void OnWindoCloseCompletion(System.IAsyncResult asyncResult, WindowInfo windowInfo)
		{
			_rendererState.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					windowInfo.DeviceWindow.EndClose(asyncResult);
				}
				catch (System.Exception ex)
				{
					TraceError("Excpetion occured during eddwindow closing. nodepath of eddwindow: " + windowInfo.NodePath + ". Expection:" + ex );
				}
			}));
		}

		/// <summary>
		/// Handler for the device window's Closed event. The entry is removed first, so the path
		/// can be opened again. View and view model are then disposed, the device context reference
		/// is released, and the Disposed handler is unhooked so disposing the single layout item
		/// later cannot close this window again. The WindowInfo is disposed last.
		/// </summary>
		private void WindowClosed(WindowInfo windowInfo)
		{
			_nodeToWindowInfoMap.Remove(windowInfo.NodePath);

			CleanupLayoutViewModelAndView(windowInfo);

			windowInfo.DeviceContext?.ReleaseReference();
			if (windowInfo.SingleLayoutItemViewModel != null)
			{
				windowInfo.SingleLayoutItemViewModel.Disposed -= windowInfo.SingleLayoutItemViewModelDisposedEventHandler;
				windowInfo.SingleLayoutItemViewModel = null;
				windowInfo.SingleLayoutItemViewModelDisposedEventHandler = null;
			}
			windowInfo.Dispose();
		}

		/// <summary>
		/// The view is disabled before disposal. Each dispose has its own try, so a failing view
		/// dispose still lets the view model be disposed.
		/// </summary>
		private void CleanupLayoutViewModelAndView(WindowInfo windowInfo)
		{
			if (windowInfo.View != null)
				windowInfo.View.IsEnabled = false;
			try
			{
				if (windowInfo.View is System.IDisposable disposableView)
					disposableView.Dispose();
			}
			catch (System.Exception ex)
			{
				TraceError("Failed to dispose layout view: " + ex);
			}

			try
			{
				windowInfo.ViewModel?.Dispose();
			}
			catch (System.Exception ex)
			{
				TraceError("Failed to dispose layout view model: " + ex);
			}
		}
		/// <summary>
		/// Opens a window for one layout item. The node path, label and help come from the item,
		/// and modality from the item's view model.
		/// </summary>
		public void OpenSingleLayoutItemWindow(Fdi.Ui.ViewModel.Layout.SingleLayoutItemViewModel singleLayoutItemViewModel,
			Fdi.Ui.ViewModel.DeviceContext callerDeviceContext, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel)
		{
			var layoutItem = singleLayoutItemViewModel.LayoutItem;
			var nodePath = Fdi.Ui.ViewModel.Layout.SingleLayoutItemWindowViewModel.GetNodePathAndLabelAndHelp(layoutItem, out string label, out string help);
			// An item without a node path opens nothing; this check precedes taking the flag, so
			// returning here needs no release.
			if (string.IsNullOrEmpty(nodePath))
				return;

			if (System.Threading.Interlocked.CompareExchange(ref _nodeToWindowInfoMapLock, 1, 0) != 0)
				return;
			if (_nodeToWindowInfoMap.ContainsKey(nodePath))
			{
				var windowInfo = _nodeToWindowInfoMap[nodePath];
				windowInfo.DeviceWindow.Activate();
				System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);
				return;
			}

			//Handle Additionally Created Edd Window
			CreateEddWindow(nodePath, label, help, callerDeviceContext.EditContext, singleLayoutItemViewModel.IsModal,
				eddWindow =>
				{
					EddWindowForSingleLayoutCreated(eddWindow, callerDeviceContext, parentViewModel, singleLayoutItemViewModel, nodePath);
				});
		}

		/// <summary>
		/// Like EddWindowCreated, but the layout context and review qualifier are decided later,
		/// from the item's type.
		/// </summary>
		private void EddWindowForSingleLayoutCreated(IEddWindowBase window, Fdi.Ui.ViewModel.DeviceContext callerDeviceContext, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentViewModel,
			Fdi.Ui.ViewModel.Layout.SingleLayoutItemViewModel singleLayoutItemViewModel, string nodePath)
		{
			if (window == null)
			{
				// Releases the flag after a failed creation, as in EddWindowCreated.
				System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);
				return;
			}

			// A dedicated device instance is created by the window factory if the edit context  
			// passed down is different from the one used/owned by the caller
			var callerDeviceInstanceDifferentFromWindowDeviceInstance = callerDeviceContext.EditContext != window.EditContext;

			var eddWindow = new WindowInfo(nodePath, singleLayoutItemViewModel.IsModal, window, callerDeviceInstanceDifferentFromWindowDeviceInstance);

			window.Closed += (sender, args) => WindowClosed(eddWindow);
			_nodeToWindowInfoMap.Add(eddWindow.NodePath, eddWindow);
			System.Threading.Interlocked.Exchange(ref _nodeToWindowInfoMapLock, 0);

			//If we are sharing the same device instance, no additional model initialization is necessary. This is the common executation scenario
			//as for now, the application is passing the device context that it creates to the UI engine and the engine only creates a dedicated context if necessary. 
			if (window.EditContext == callerDeviceContext.EditContext)
			{
				// The reference is added before the view is built, matching the release in
				// WindowClosed.
				eddWindow.DeviceContext = callerDeviceContext;
				eddWindow.DeviceContext.AddReference();
				CreateViewModelAndViewForLayoutItemAndShowWindow(callerDeviceContext, parentViewModel, singleLayoutItemViewModel, eddWindow);
				return;
			}

			//The menu is called on a new device context. We need to create the device context, layout fetcher and layout view.. Menu is called on new device context. We need to create 
			//the device context, layout fetcher and layout view.
			new Fdi.Ui.ViewModel.DeviceContext(_rendererState, window.EditContext, (deviceContext, ex) =>
				OnNewDeviceContextForSingleLayoutWindowCreated(ex, singleLayoutItemViewModel, eddWindow, parentViewModel, deviceContext));
		}

		/// <summary>
		/// Stores and references the dedicated context only on success, then builds the item's
		/// view.
		/// </summary>
		private void OnNewDeviceContextForSingleLayoutWindowCreated(Exception ex, Fdi.Ui.ViewModel.Layout.SingleLayoutItemViewModel singleLayoutItemViewModel, WindowInfo eddWindow, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentMenuLayoutViewModel,
			Fdi.Ui.ViewModel.DeviceContext deviceContextForNewWindow)
		{
			if (ex != null)
				TraceError("New device context for window could not be created" + ex);
			else
			{
				eddWindow.DeviceContext = deviceContextForNewWindow;
				deviceContextForNewWindow.AddReference();
			}
			CreateViewModelAndViewForLayoutItemAndShowWindow(deviceContextForNewWindow, parentMenuLayoutViewModel, singleLayoutItemViewModel, eddWindow);
		}

		/// <summary>
		/// Menus and menu references subscribe for their layout, as in the menu path but with a
		/// table context. Any other item, such as a variable, gets a
		/// SingleLayoutItemWindowViewModel and is shown at once as a dialog, with no layout
		/// subscription.
		/// </summary>
		private void CreateViewModelAndViewForLayoutItemAndShowWindow(Fdi.Ui.ViewModel.DeviceContext deviceContextForNewWindow, Fdi.Ui.ViewModel.Layout.MenuLayoutViewModelBase parentMenuLayoutViewModel,
			Fdi.Ui.ViewModel.Layout.SingleLayoutItemViewModel singleLayoutItemViewModel, WindowInfo eddWindow)
		{
			var layoutItem = singleLayoutItemViewModel.LayoutItem;
			if (layoutItem is Fdi.Ui.DataModel.MenuT || layoutItem is Fdi.Ui.DataModel.MenuReferenceT)
			{
				//If menu or menu reference - normal handling to subscribe for layout
				var subWindowLayoutContext = new Fdi.Ui.ViewModel.UidLayoutContext(0, eddWindow.IsModal, /*isPage*/false, /*isTable*/true, parentMenuLayoutViewModel.LayoutContext.IsMethodUi);
				// A plain MenuT has no review qualifier, so the check is only made for a menu
				// reference.
				var checkReviewQualifier = layoutItem is Fdi.Ui.DataModel.MenuReferenceT menuReference && menuReference.ReviewSpecified && menuReference.Review;
				SubscribeForWindowLayout(eddWindow, parentMenuLayoutViewModel, deviceContextForNewWindow, subWindowLayoutContext, checkReviewQualifier);
				return;
			}
			//Window for a layout item like variable.
			var subWindowLayoutContext2 = new Fdi.Ui.ViewModel.UidLayoutContext(parentMenuLayoutViewModel.LayoutContext.GroupNesting, /*IsModal*/true, parentMenuLayoutViewModel.LayoutContext.IsPage, parentMenuLayoutViewModel.LayoutContext.IsTable, parentMenuLayoutViewModel.LayoutContext.IsMethodUi);
			// The item keeps the parent's nesting, page, table and method-UI settings, with modal
			// forced to true.
			var singleLayoutItemWindowViewModel = new Fdi.Ui.ViewModel.Layout.SingleLayoutItemWindowViewModel(layoutItem, deviceContextForNewWindow, parentMenuLayoutViewModel, subWindowLayoutContext2, _rendererState);
			var view = _rendererState.ViewFactory.CreateSingleLayoutItemWindowView(singleLayoutItemWindowViewModel);
			if (view == null)
			{
				TraceError("Failed to create view for layut item " + singleLayoutItemWindowViewModel.NodePath);
				eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
				return;
			}
			// View holds the device window itself, or null if it is not a FrameworkElement, so
			// EnableAllWindows and cleanup act on the whole window, while the created view is what
			// ShowDialog displays.
			eddWindow.View = eddWindow.DeviceWindow as System.Windows.FrameworkElement;
			eddWindow.ViewModel = singleLayoutItemWindowViewModel;
			eddWindow.SingleLayoutItemViewModel = singleLayoutItemViewModel;
			// The delegate is kept so WindowClosed can unsubscribe exactly the same instance.
			eddWindow.SingleLayoutItemViewModelDisposedEventHandler = (sender, args) => OnSingleLayoutItemWindowViewModelDisposed(eddWindow);
			// Disposing the item's view model elsewhere closes this window.
			singleLayoutItemViewModel.Disposed += eddWindow.SingleLayoutItemViewModelDisposedEventHandler;
			TraceInfo($"About to show new dialog for {eddWindow.NodePath}");
			((Fdi.Ui.IEddDialog)eddWindow.DeviceWindow).ShowDialog(view, eddWindow.HasDedicatedDeviceContext, null);
		}

		/// <summary>
		/// Closing goes through BeginClose, so the usual Closed-event cleanup runs afterwards.
		/// </summary>
		private void OnSingleLayoutItemWindowViewModelDisposed(WindowInfo windowInfo)
		{
			windowInfo.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, windowInfo), null);
		}

		/// <summary>
		/// Returns null for a path with no open window instead of throwing.
		/// </summary>
		public WindowInfo this[string nodePath]
		{
			get
			{
				if (_nodeToWindowInfoMap.ContainsKey(nodePath))
					return _nodeToWindowInfoMap[nodePath];
				return null;
			}
		}

		/// <summary>
		/// Windows without a view are skipped and keep their current state.
		/// </summary>
		internal void EnableAllWindows(bool enable)
		{
			foreach (var eddWindow in _nodeToWindowInfoMap.Values)
			{
				if (eddWindow?.View != null)
					eddWindow.View.IsEnabled = enable;
			}
		}
		/// <summary>
		/// Works on a snapshot list so the enumeration stays valid if WindowClosed removes entries
		/// during the loop. IsClosing stops a pending initialisation from showing the window
		/// afterwards.
		/// </summary>
		public void CloseAllWindows()
		{
			_nodeToWindowInfoMap.Values.Where(wi => wi.DeviceWindow != null).ToList().ForEach(eddWindow =>
			{
				eddWindow.IsClosing = true;
				eddWindow.DeviceWindow.BeginClose(result => OnWindoCloseCompletion(result, eddWindow), null);
			});
		}
		/// <summary>
		/// Wraps the error code, plus the inner exception when one is given, in a UiEngineException
		/// and raises it with the renderer state as sender.
		/// </summary>
		private void RaiseUnhandledException(UiEngineErrorCode errorCode, Exception ex, bool isTerminating)
		{
			_rendererState.RaiseUnhandledExceptionEvent(_rendererState, ex == null ? new System.UnhandledExceptionEventArgs(new UiEngineException(errorCode), isTerminating) :
				new System.UnhandledExceptionEventArgs(new UiEngineException(errorCode, ex), isTerminating));
		}
		/// <summary>
		/// Does nothing when the renderer has no trace source.
		/// </summary>
		private void TraceError(string message) => _rendererState.Trace?.TraceEvent(Frame.TraceEventTypes.Error, string.Empty, message);
		private void TraceInfo(string message) => _rendererState.Trace?.TraceEvent(Frame.TraceEventTypes.Information, string.Empty, message);
	}
}
