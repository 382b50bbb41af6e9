using System;
using System.ComponentModel;
using System.Linq;

using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Layout
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
	/// <summary>
	/// The base class of the view model for a menu or a menu item in a menu.
	/// </summary>
	internal abstract class MenuLayoutViewModelBase : LayoutViewModelBase
	{
		private MenuLayoutViewModelBase(
			IUidRendererState rendererState,
			DeviceContext deviceContext,
			MenuLayoutViewModelBase parentViewModel,
			UidLayoutContext layoutContext,
			string nodePath,
			bool processLayoutUpdatesBeforeInitialization)
			: base(deviceContext, parentViewModel, layoutContext, rendererState)
		{
			_rendererState = rendererState;

			_deviceContext = deviceContext;
			// Each view model takes a reference on the device context, and Dispose releases it
			// exactly once.
			deviceContext.AddReference();

			_nodePath = nodePath;
			_parent = parentViewModel;
			_processLayoutUpdatesBeforeInitialization = processLayoutUpdatesBeforeInitialization;
			if (parentViewModel != null)
			{
				parentViewModel.PropertyChanged += OnParentPropertyChanged;
			}
			// The controller is created last, because it receives this instance, which by then has
			// every field except itself set.
			_menuActionController = _rendererState.GetMenuActionController(this, _deviceContext);
		}

		/// <summary>
		/// Creates a new <see cref="MenuLayoutViewModelBase"/> for the response of the
		/// read request send by the device context.
		/// </summary>
		internal MenuLayoutViewModelBase(
			IUidRendererState rendererState,
			DeviceContext deviceContext,
			MenuLayoutViewModelBase parentViewModel,
			UidLayoutContext layoutContext,
			MenuT menu,
			bool review,
			uint layoutSubscriptionHandle,
			bool processLayoutUpdatesBeforeInitialization)
			: this(rendererState, deviceContext, parentViewModel, layoutContext, menu.NodePath, processLayoutUpdatesBeforeInitialization)
		{
			_layoutSubscriptionHandle = layoutSubscriptionHandle;

			Label = menu.Label;
			Help = menu.Help;
			IsVisible = !menu.VisibilitySpecified || menu.Visibility;

			UpdateMenu(menu);

			// Review is set after UpdateMenu, so the aggregator's notification happens once the
			// layout is in place.
			ReviewAttributeAggregator.Review = review;
		}

		/// <summary>
		/// Creates a new <see cref="MenuLayoutViewModelBase"/> from a MENU-REFERENCE component.
		/// This constructor subscribes the menu in the DeviceContext in order to be informed if
		/// the menu has changed.
		/// </summary>
		internal MenuLayoutViewModelBase(
			IUidRendererState rendererState,
			DeviceContext deviceContext,
			MenuLayoutViewModelBase parentViewModel,
			UidLayoutContext layoutContext,
			MenuReferenceT menuReference,
			bool processLayoutUpdatesBeforeInitialization)
			: this(rendererState, deviceContext, parentViewModel, layoutContext, menuReference.NodePath, processLayoutUpdatesBeforeInitialization)
		{
			_menuReference = menuReference;

			// Subscribe for layout changes in the backend.
			_layoutSubscriptionHandle = _deviceContext.LayoutSubscriptionManager.Subscribe(menuReference.NodePath, OnLayoutUpdate);

			Label = menuReference.Label;
			Help = menuReference.Help;
			IsVisible = !menuReference.VisibilitySpecified || menuReference.Visibility;

			UpdateMenuReference(menuReference);
		}

		private void OnLayoutUpdate(StatusCode statusCode, MenuT updatedLayout)
		{
			// Please note: The 'Warning' status code is not tested explicitly here, because 'Warning'
			// is encoded as a bit mask, which does not work with switch case statements.
			switch (statusCode)
			{
				case StatusCode.Good:
				case StatusCode.Good_LocalOverride:
				case StatusCode.Good_Edited:
				case StatusCode.Good_PostActionFailed:
				case StatusCode.Good_DependentValueChanged:
					// All success and warning codes are treated as a usable layout and are
					// applied.
					IsVisible = !updatedLayout.VisibilitySpecified || updatedLayout.Visibility;
					UpdateLayoutAndRaiseLayoutUpdatedEvent(updatedLayout);
					break;

				case StatusCode.Uncertain_NoCommunicationLastValue:
					// If a method action is being executed, updates requested by the backend are ignored!
					// For certain device commands the device might become busy after the command has returned.
					// For those cases we don't want to update the UI, instead the menu action will already have
					// triggered an update which will be applied afterwards.
					break;

				default:
					Trace(TraceEventTypes.Warning, "Layout update failed with status code " + statusCode);
					// Any other status is reported as a synchronization error without terminating
					// the process, since IsTerminating is false.
					_rendererState.RaiseUnhandledExceptionEvent(
						this,
						new UnhandledExceptionEventArgs(new UiEngineException(UiEngineErrorCode.SynchronizationError), false));
					break;
			}
		}

		private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case nameof(Access):
					// RAISE now here the property change for the Access
					OnPropertyChanged(nameof(Access));
					break;
				
				case nameof(InvokePostEditActions):
					// This enforces the use the lowest level sub-tree invoke post edit actions
					InvokePostEditActions = _parent.InvokePostEditActions;
					break;

				case nameof(InvokeExitActions):
					// This enforces the use the lowest level sub-tree invoke exit actions
					InvokeExitActions = _parent.InvokeExitActions;
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			// The flag is set before the early return, so a menu without a device context is still
			// marked as disposed.
			_disposed = true;

			if (_deviceContext == null)
			{
				return;
			}

			// Menus created from a read response may have a handle of zero, and those must not be
			// unsubscribed.
			if (_layoutSubscriptionHandle != 0u)
			{
				_deviceContext.LayoutSubscriptionManager.Unsubscribe(_layoutSubscriptionHandle);
			}

			_deviceContext.ReleaseReference();

			if (_parent != null)
			{
				_parent.PropertyChanged -= OnParentPropertyChanged;
			}

			DisposeObject(_menuActionController);

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the initialization state of the menu.
		/// </summary>
		protected InitializationState InitializationState
		{
			get
			{
				return _initializationState;
			}
		}

		/// <summary>
		/// Shows the menu's content to the user.
		/// </summary>
		protected void InitializeUsage(Action<bool> continuation)
		{
			_initializationState = InitializationState.Initializing;

			// The callback sets the state before the continuation runs, so the continuation
			// already sees the final IsEnabled.
			_menuActionController.InitializeUsage(succeded =>
			{
				_initializationState = succeded ? InitializationState.InitializationSucceeded : InitializationState.InitializationFailed;
				OnPropertyChanged(nameof(IsEnabled));
				continuation(succeded);

				// Raise LayoutUpdated after the continuation has been called,
				// because otherwise all UI will be updated when the INITs are sent.
				if (!_disposed && !_processLayoutUpdatesBeforeInitialization
					&& _initializationState == InitializationState.InitializationSucceeded)
				{
					RaiseLayoutUpdatedEvent();
				}
			});
		}

		/// <summary>
		/// Deinitializes the menu, because it is hidden from the user.
		/// </summary>
		protected void UninitializeUsage(Action continuation)
		{
			// The state is reset before the controller call, so IsEnabled becomes true again right
			// away, even if the uninit actions are still running.
			_initializationState = InitializationState.Uninitialized;
			OnPropertyChanged(nameof(IsEnabled));
			_menuActionController.UninitializeUsage(continuation);
		}

		#region ILayoutViewModelBase Members

		public override AccessT Access
		{
			get
			{
				// Access resolves in this order: the menu's own value, then the parent's, then
				// ONLINE unless the context is offline.
				if (_currentLayout != null && _currentLayout.AccessSpecified)
				{
					return _currentLayout.Access;
				}
				else if (_parent != null)
				{
					return _parent.Access;
				}
				else if (_rendererState.Context != Context.Offline)
				{
					return AccessT.ONLINE;
				}
				else
				{
					return AccessT.OFFLINE;
				}
			}
		}

		public override bool InvokePostEditActions
		{
			get
			{
				return _menuActionController.InvokePostEditActions;
			}
			set
			{
				_menuActionController.InvokePostEditActions = value;
				OnPropertyChanged(nameof(InvokePostEditActions));
			}
		}

		public override bool InvokeExitActions
		{
			get
			{
				return _menuActionController.InvokeExitActions;
			}
			set
			{
				_menuActionController.InvokeExitActions = value;
				OnPropertyChanged(nameof(InvokeExitActions));
			}
		}

		public override string NodePath
		{
			get
			{
				return _nodePath;
			}
		}

		public MenuActionController MenuActionController
		{
			get
			{
				return _menuActionController;
			}
		}

		public override void ForceLayoutUpdate()
		{
			if (!_disposed)
			{
				_deviceContext.LayoutSubscriptionManager.PostReadRequest(_layoutSubscriptionHandle);
			}
		}

		protected override void RaiseLayoutUpdatedEvent()
		{
			// The call to the LayoutUpdated event might be necessary for certain UI updates, e.g.
			// the topmenu headline.
			if (_disposed)
			{
				return;
			}

			// No raise if the details window menu could not be initialized
			if (_initializationState == InitializationState.InitializationFailed)
			{
				return;
			}

			// If the menu should not process layout updates before initialization, don't raise
			// LayoutUpdated before the InitActions have been executed.
			if (!_processLayoutUpdatesBeforeInitialization
				&& _initializationState != InitializationState.InitializationSucceeded)
			{
				return;
			}

			base.RaiseLayoutUpdatedEvent();
		}
		#endregion ILayoutViewModelBase Members

		internal override void Update(object updatedLayout)
		{
			// Base aggregators update first, and the menu-specific state follows.
			base.Update(updatedLayout);

			switch (updatedLayout)
			{
				case MenuT menu:
					{
						UpdateMenu(menu);
						break;
					}

				case MenuReferenceT menuReference:
					{
						UpdateMenuReference(menuReference);
						break;
					}
			}
		}

		private void UpdateMenu(MenuT menu)
		{
			// The non-short-circuit operator gives the same result as the logical one here;
			// unspecified means visible.
			IsVisible = !menu.VisibilitySpecified | menu.Visibility;

			_currentLayout = menu;

			_menuActionController.SetActions(menu.InitActionList, menu.PreEditActionList, menu.PostEditActionList, menu.ExitActionList);

			// A new layout may change AccessSpecified, so Access is re-raised, and children
			// listening to it re-raise it too.
			OnPropertyChanged(nameof(Access));
		}

		private void UpdateMenuReference(MenuReferenceT menuReference)
		{
			IsVisible = !menuReference.VisibilitySpecified | menuReference.Visibility;
			ReviewAttributeAggregator.Review = menuReference.Review;
		}

		#region ILayoutViewModelBase Members

		public override bool IsEnabled
		{
			get
			{
				return _initializationState != InitializationState.InitializationFailed;
			}
		}

		public override MenuT CurrentLayout
		{
			get
			{
				return _currentLayout;
			}
		}

		public override MenuReferenceT MenuReference
		{
			get
			{
				return _menuReference;
			}
		}
		#endregion ILayoutViewModelBase Members

		private readonly IUidRendererState _rendererState;
		private readonly DeviceContext _deviceContext;
		private readonly MenuLayoutViewModelBase _parent;
		private readonly uint _layoutSubscriptionHandle;
		private readonly MenuReferenceT _menuReference;
		private readonly MenuActionController _menuActionController;
		private readonly bool _processLayoutUpdatesBeforeInitialization;
		private InitializationState _initializationState = InitializationState.Uninitialized;
		private MenuT _currentLayout;
		private readonly string _nodePath;
		private bool _disposed;
	}
}
