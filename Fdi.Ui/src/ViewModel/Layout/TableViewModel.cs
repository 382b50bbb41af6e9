using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Content;

namespace Fdi.Ui.ViewModel.Layout
{
	using ResourceKey = Fdi.Ui.View.ResourceKey;

	/// <summary>
	/// A menu of style TABLE: its items are shown as the rows of a tree table (label, value, unit,
	/// status). Parameters and texts are rows, nested menus are sub-trees (tables of their own),
	/// and the other items (images, charts, graphs, grids, actions) are rows that open them.
	/// </summary>
	internal sealed class TableViewModel : MenuLayoutViewModelBase, ITableViewModel
	{
		private readonly IUidRendererState _rendererState;
		private readonly bool _runActionsOnActivation;
		private readonly ObservableCollection<IViewModelBase> _children = new ObservableCollection<IViewModelBase>();
		private DisplayOptions _displayOptions;
		private bool _isActive;
		private bool _disposed;

		/// <summary>
		/// A table from a menu layout: the root table of a renderer or the table of a window.
		/// </summary>
		internal TableViewModel(IUidRendererState rendererState,
			DeviceContext deviceContext,
			UidLayoutContext layoutContext,
			MenuLayoutViewModelBase parentViewModel,
			MenuT menu,
			bool review,
			uint layoutSubscriptionHandle,
			bool processLayoutUpdatesBeforeInitialization,
			bool activateMenuOnInitialLayoutUpdateProcess,
			bool runActionsOnActivation)
			: base(rendererState, deviceContext, parentViewModel, layoutContext, menu, review, layoutSubscriptionHandle, processLayoutUpdatesBeforeInitialization)
		{
			_rendererState = rendererState;
			ActivateMenuOnInitialLayoutUpdateProcess = activateMenuOnInitialLayoutUpdateProcess;
			_runActionsOnActivation = runActionsOnActivation;
			Children = new ReadOnlyObservableCollection<IViewModelBase>(_children);
			ItemSelectedCommand = new DelegateCommand(parameter => ItemSelected());
		}

		/// <summary>
		/// A table nested in a layout through a menu reference; it subscribes its own layout and
		/// runs its actions when it is expanded.
		/// </summary>
		internal TableViewModel(IUidRendererState rendererState,
			DeviceContext deviceContext,
			MenuLayoutViewModelBase parentViewModel,
			UidLayoutContext layoutContext,
			MenuReferenceT menuReference)
			: base(rendererState, deviceContext, parentViewModel, layoutContext, menuReference, false)
		{
			_rendererState = rendererState;
			ActivateMenuOnInitialLayoutUpdateProcess = false;
			_runActionsOnActivation = true;
			Children = new ReadOnlyObservableCollection<IViewModelBase>(_children);
			ItemSelectedCommand = new DelegateCommand(parameter => ItemSelected());
		}

		public string LabelHeaderText => GetLocalizedString(ResourceKey.LabelTextKey);

		public string ValueHeaderText => GetLocalizedString(ResourceKey.ValueTextKey);

		public string UnitHeaderText => GetLocalizedString(ResourceKey.UnitTextKey);

		public string StatusHeaderText => GetLocalizedString(ResourceKey.StatusTextKey);

		public bool ActivateMenuOnInitialLayoutUpdateProcess { get; }

		public ReadOnlyObservableCollection<IViewModelBase> Children { get; }

		public MenuItemKind MenuItemKind => MenuItemKind.ParameterGroup;

		public ICommand ItemSelectedCommand { get; }

		public DisplayOptions DisplayOptions
		{
			get => _displayOptions;
			set
			{
				_displayOptions = value;
				OnPropertyChanged(nameof(DisplayOptions));
			}
		}

		/// <summary>
		/// Whether the table has been activated (its actions run, its rows shown).
		/// </summary>
		internal bool IsActive => _isActive;

		/// <summary>
		/// Activates the table: runs its init actions (when it runs actions at all) and marks it
		/// active. The continuation gets whether this succeeded.
		/// </summary>
		public void ActivateMenu(Action<bool> continuation)
		{
			// A table already in use (e.g. the table of a window, whose init actions the window
			// has run) only becomes active.
			if (_isActive || !_runActionsOnActivation || InitializationState == InitializationState.InitializationSucceeded)
			{
				_isActive = true;
				continuation(true);
				return;
			}

			InitializeUsage(succeeded =>
			{
				_isActive = succeeded;
				continuation(succeeded);
			});
		}

		/// <summary>
		/// Deactivates the table (runs its exit actions) and removes its rows.
		/// </summary>
		public void DeactivateMenu()
		{
			if (!_isActive)
			{
				return;
			}

			_isActive = false;
			ClearChildren();
			if (_runActionsOnActivation && InitializationState == InitializationState.InitializationSucceeded)
			{
				UninitializeUsage(() => { });
			}
		}

		void IMenuItemViewModel.InitializeUsage(Action<bool> continuation)
		{
			InitializeUsage(continuation);
		}

		void IMenuItemViewModel.UninitializeUsage(Action continuation)
		{
			UninitializeUsage(continuation);
		}

		public void ItemSelected()
		{
			ActivateMenu(succeeded => { });
		}

		/// <summary>
		/// Creates the row of one layout item of the table. Both outs stay null for items the
		/// table does not show (invalid in review mode, breaks, separators).
		/// </summary>
		public void CreateChildViewModelAndView(object newItem, out IViewModelBase viewModel, out UIElement view)
		{
			viewModel = null;
			view = null;
			if (newItem == null || !IsLayoutItemValid(newItem))
			{
				return;
			}

			viewModel = CreateChildViewModel(newItem);
			if (viewModel == null)
			{
				return;
			}

			_children.Add(viewModel);
			view = _rendererState.ViewFactory.CreateUidTableItemView(viewModel);
		}

		private IViewModelBase CreateChildViewModel(object newItem)
		{
			var tableContext = new UidLayoutContext(0, LayoutContext.IsModal, false, true, LayoutContext.IsMethodUi);
			switch (newItem)
			{
				case ParameterT parameter:
					// The parameter registers its change state with this table itself.
					return ParameterViewModelBase.CreateParameterViewModel(_rendererState, DeviceContext, parameter, this, false);
				case MenuReferenceT menuReference:
					return new TableViewModel(_rendererState, DeviceContext, this, tableContext, menuReference);
				case MenuT menu:
					return new TableViewModel(_rendererState, DeviceContext, tableContext, this, menu, false, 0, true, false, true);
				case string text:
					return new TextViewModel(text, _rendererState, this);
				case ActionT action:
					return new ActionViewModel(_rendererState, DeviceContext, action, this);
				case RowBreakT _:
				case ColumnBreakT _:
					return null;
				default:
					// Images, charts, graphs, grids and plug-ins do not fit into a row; the row
					// opens them in a window of their own.
					return new SingleLayoutItemViewModel(_rendererState, this, newItem, LayoutContext.IsModal);
			}
		}

		public void RemoveChildViewModel(IViewModelBase viewModel)
		{
			if (viewModel == null || !_children.Remove(viewModel))
			{
				return;
			}

			DisposeObject(viewModel);
		}

		private void ClearChildren()
		{
			while (_children.Count > 0)
			{
				RemoveChildViewModel(_children[_children.Count - 1]);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			_isActive = false;

			ClearChildren();
			// As for other menus: a table in use runs its exit actions before it is released.
			if (InitializationState == InitializationState.InitializationSucceeded)
			{
				UninitializeUsage(() => base.Dispose(disposing));
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
