using System;
using System.Windows;
using System.Windows.Input;

using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Layout
{
	/// <summary>
	/// A menu item that stands for one layout item (a table menu, an image, a chart, a graph, a
	/// grid, a parameter or a text) which is not rendered in place but shown in a window of its
	/// own. Selecting the item asks the renderer to open that window.
	/// </summary>
	internal sealed class SingleLayoutItemViewModel : ViewModelBase, IMenuItemViewModel
	{
		private readonly IUidRendererState _rendererState;
		private readonly MenuLayoutViewModelBase _parentViewModel;
		private readonly bool _isModal;
		private readonly ICommand _itemSelectedCommand;

		private object _layoutItem;
		private bool _isVisible;
		private DisplayOptions _displayOptions;

		internal SingleLayoutItemViewModel(IUidRendererState rendererState, MenuLayoutViewModelBase parentViewModel, object layoutItem, bool isModal)
			: base(rendererState)
		{
			_rendererState = rendererState;
			_parentViewModel = parentViewModel;
			_isModal = isModal;
			_itemSelectedCommand = new DelegateCommand(parameter => ItemSelected());

			UpdateLayoutItem(layoutItem);
		}

		/// <summary>
		/// The layout item the window shows.
		/// </summary>
		internal object LayoutItem => _layoutItem;

		/// <summary>
		/// Whether the window is opened as a modal dialog.
		/// </summary>
		internal bool IsModal => _isModal;

		internal override void Update(object updatedLayout)
		{
			UpdateLayoutItem(updatedLayout);
			base.Update(updatedLayout);
			Label = _label;
			Help = _help;
		}

		private string _label;
		private string _help;

		private void UpdateLayoutItem(object layoutItem)
		{
			_layoutItem = layoutItem;
			SingleLayoutItemWindowViewModel.GetNodePathAndLabelAndHelp(layoutItem, out _label, out _help);
			Label = _label;
			Help = _help;

			switch (layoutItem)
			{
				case MenuT menu:
					IsVisible = !menu.VisibilitySpecified || menu.Visibility;
					break;
				case MenuReferenceT menuReference:
					IsVisible = !menuReference.VisibilitySpecified || menuReference.Visibility;
					break;
				case UiElementT uiElement:
					IsVisible = !uiElement.VisibilitySpecified || uiElement.Visibility;
					break;
				default:
					IsVisible = true;
					break;
			}
		}

		public MenuItemKind MenuItemKind => _isModal ? MenuItemKind.Dialog : MenuItemKind.Window;

		public ICommand ItemSelectedCommand => _itemSelectedCommand;

		public bool IsEnabled => !IsAccessRestricted && !_displayOptions.HasFlag(DisplayOptions.DisableUi);

		public bool IsVisible
		{
			get => _isVisible;
			private set
			{
				_isVisible = value;
				OnPropertyChanged(nameof(IsVisible));
				OnPropertyChanged(nameof(Visibility));
			}
		}

		public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;

		public DisplayOptions DisplayOptions
		{
			get => _displayOptions;
			set
			{
				_displayOptions = value;
				OnPropertyChanged(nameof(DisplayOptions));
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		public void InitializeUsage(Action<bool> continuation)
		{
			continuation(true);
		}

		public void UninitializeUsage(Action continuation)
		{
			continuation();
		}

		public void ItemSelected()
		{
			if (!IsEnabled)
			{
				return;
			}

			_rendererState.OpenSingleLayoutItemWindow(this, _parentViewModel.DeviceContext, _parentViewModel);
		}
	}
}
