/*
 * Runs a single device action as a menu item. The constructor stores the action and listens to the
 * parent menu so that IsEnabled is raised again when the parent's Access changes. Selection
 * follows one chain: ItemSelected takes a lock flag and checks IsEnabled. Next, the parent menu's
 * InitializeUsage runs, unless the caller asked to skip it. ParentInitializeUsageCompleted then
 * disables the UI and hands the action to the device context. ExecuteActionCompleted restores the
 * UI state, uninitializes the parent and releases the lock.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

using ActionT = Fdi.Ui.DataModel.ActionT;
using DelegateCommand = Fdi.Ui.Common.DelegateCommand;

namespace Fdi.Ui.ViewModel.Layout
{
	/// <summary>
	/// Represents a single action within a menu.
	/// </summary>
	internal class ActionMenuItemViewModel : ViewModelBase, IMenuItemViewModel
	{
		internal ActionMenuItemViewModel(
			IUidRendererState rendererState,
			DeviceContext deviceContext,
			IMenuItemViewModel parentMenuItemViewModel,
			ActionT action,
			bool skipParentInitialization = false)
			: base(rendererState)
		{
			_rendererState = rendererState;
			_deviceContext = deviceContext;
			_skipParentInitialization = skipParentInitialization;
			_parentMenuItemViewModel = parentMenuItemViewModel;

			// Null when the parent is not a MenuLayoutViewModelBase; in that case there is no
			// subscription, and IsEnabled ignores the parent's Access.
			_parent = parentMenuItemViewModel as MenuLayoutViewModelBase;
			if (_parent != null)
			{
				_parent.PropertyChanged += OnParentPropertyChanged;
			}

			_itemSelectedCommand = new DelegateCommand(parameter => ItemSelected());

			// Sets _action, which IsEnabled and ItemSelected read, so it must run before either is
			// used.
			Update(action);
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			try
			{
				// On the finalizer path the handler is not detached, but the finally block still
				// marks the object disposed and calls the base.
				if (!disposing)
				{
					return;
				}

				if (_parent != null)
				{
					_parent.PropertyChanged -= OnParentPropertyChanged;
				}
			}
			finally
			{
				_disposed = true;
				base.Dispose(disposing);
			}
		}

		internal override void Update(object updatedLayout)
		{
			// No call to "Dispose" for non-supported layouts to avoid the UI tree being
			// thrown away when uploading an invalid layout.
			var action = updatedLayout as ActionT;
			if (action != null)
			{
				Update(action);
			}

			base.Update(updatedLayout);
		}

		private void Update(ActionT action)
		{
			Label = action.Label;
			Help = action.Help;
			_action = action;
			// Visible unless the attribute is both specified and false; VisibilitySpecified=true
			// with Visibility=false gives hidden, and VisibilitySpecified=false gives visible.
			IsVisible = !action.VisibilitySpecified || action.Visibility;
			// IsEnabled depends on the action's Access and Class, so bindings must re-read it
			// after a layout change.
			OnPropertyChanged(nameof(IsEnabled));
		}

		#region IMenuItemViewModel Members

		public MenuItemKind MenuItemKind
		{
			get
			{
				return MenuItemKind.Action;
			}
		}

		/// <summary>
		/// Is supposed to be called by the view if the associated item has been selected.
		/// </summary>
		public ICommand ItemSelectedCommand
		{
			get
			{
				return _itemSelectedCommand;
			}
		}

		public DisplayOptions DisplayOptions
		{
			get
			{
				return _displayOptions;
			}
			set
			{
				_rendererState.Dispatcher.VerifyAccess();
				_displayOptions = value;
				OnPropertyChanged(nameof(DisplayOptions));
				// IsEnabled tests the DisableUi flag of these options.
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		public bool IsEnabled
		{
			get
			{
				// Is disabled due to offline/online attributes?
				if (IsAccessRestricted)
				{
					return false;
				}

				// Is ui disabled by default mechanism?
				if (DisplayOptions.HasFlag(DisplayOptions.DisableUi))
				{
					return false;
				}

				// Is forbidden via OFFLINE or ONLINE attribute?
				if (_rendererState.Context == Context.Offline)
				{
					// The parent's Access comes from its own layout, else from its ancestors, else
					// from the renderer context.
					if ((_parent != null && _parent.Access == AccessT.ONLINE)
						|| (_action.AccessSpecified && _action.Access == AccessT.ONLINE))
					{
						return false;
					}
				}

				// Is forbidden via specialist restriction?
				return (!_action.ClassSpecified)
					|| _action.Class != ActionClassT.SPECIALIST
					|| _rendererState.Specialist;
			}
		}

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
				OnPropertyChanged(nameof(IsVisible));
				OnPropertyChanged(nameof(Visibility));
			}
		}

		public Visibility Visibility
		{
			get
			{
				// Hidden keeps the item's layout space in WPF, whereas Collapsed would remove it.
				return IsVisible ? Visibility.Visible : Visibility.Hidden;
			}
		}

		public void InitializeUsage(Action<bool> continuation)
		{
			// Actions need no initialization, so the continuation runs synchronously with success.
			continuation(true);
		}

		public void UninitializeUsage(Action continuation)
		{
			continuation();
		}

		#endregion IMenuItemViewModel Members

		private readonly DeviceContext _deviceContext;
		private readonly IUidRendererState _rendererState;
		private readonly bool _skipParentInitialization;
		private readonly IMenuItemViewModel _parentMenuItemViewModel;
		private readonly MenuLayoutViewModelBase _parent;
		private readonly ICommand _itemSelectedCommand;

		private ActionT _action;
		private bool _isVisible;
		private bool _disposed = false;
		private DisplayOptions _displayOptions;
		private int _actionExecutionLock;

		public void ItemSelected()
		{
			// Avoid that parallel ItemSelected calls are executed, since otherwise fields may
			// be overridden.
			if (Interlocked.CompareExchange(ref _actionExecutionLock, 1, 0) != 0)
			{
				// Another selection still holds the lock, so this one is dropped, not queued.
				return;
			}

			if (!IsEnabled)
			{
				// No continuation will run on this path, so the lock must be released here.
				Interlocked.Exchange(ref _actionExecutionLock, 0);
				return;
			}

			if (_skipParentInitialization)
			{
				// This branch is used for the conversion of EDIT_DISPLAYS into MENUs
				ParentInitializeUsageCompleted(true);
			}
			else
			{
				// The continuation may run later; the lock stays held until
				// ParentInitializeUsageCompleted fails or ExecuteActionCompleted finishes.
				_parentMenuItemViewModel.InitializeUsage(ParentInitializeUsageCompleted);
			}
		}

		private void OnParentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case nameof(MenuLayoutViewModelBase.Access):
					OnPropertyChanged(nameof(IsEnabled));
					break;
			}
		}

		private void ParentInitializeUsageCompleted(bool succeeded)
		{
			if (!succeeded)
			{
				Trace(TraceEventTypes.Error, "Action execution not started due to parent MENU's initialization failed.");
				Interlocked.Exchange(ref _actionExecutionLock, 0);
				return;
			}

			// The previous state is kept so that completion restores it instead of forcing the UI
			// on.
			bool wasUiEnabled = _rendererState.IsUiEnabled;
			_rendererState.IsUiEnabled = false;

			// Copy the action, since only the device context should handle the actual actions
			_deviceContext.ExecuteAction(
				_action.Label,
				_action.Help,
				new[] { _action },
				ActionType.UserAction,
				res => ExecuteActionCompleted(wasUiEnabled));
		}

		private ActionExecutionInfo ExecuteActionCompleted(bool wasUiEnabled)
		{
			try
			{
				_rendererState.IsUiEnabled = wasUiEnabled;

				if (!_skipParentInitialization)
				{
					// Pairs with the InitializeUsage call in ItemSelected and is skipped under the
					// same flag.
					_parentMenuItemViewModel.UninitializeUsage(() => { });
				}
			}
			finally
			{
				// Releasing in finally keeps the item selectable even if restoring the UI or
				// uninitializing the parent throws.
				Interlocked.Exchange(ref _actionExecutionLock, 0);
			}

			// The completion callback reports no execution info to the device context.
			return null;
		}
	}
}
