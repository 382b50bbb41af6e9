using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Layout
{
	/// <summary>
	/// Represents a child menu within a menu.
	/// </summary>
	internal sealed class InLayoutMenuViewModel : MenuLayoutViewModelBase, IInLayoutMenuViewModel
	{
		internal InLayoutMenuViewModel(
			IUidRendererState rendererState,
			DeviceContext deviceContext,
			MenuLayoutViewModelBase parentViewModel,
			UidLayoutContext layoutContext,
			MenuReferenceT menuReference)
			: base(rendererState, deviceContext, parentViewModel, layoutContext, menuReference, true)
		{
			_rendererState = rendererState;

			ItemSelectedCommand = new DelegateCommand(parameter => ItemSelected());

			// This will be set when the menu has been initialized
			_childMenuViewModelsReadonly = null;
			// Both collections stay null until a first child is created, and callers must handle
			// Children being null.
			_childMenuViewModels = null;
			_menuItemKind = MenuItemKind.Menu;
		}

		protected override void Dispose(bool disposing)
		{
			if (_childMenuViewModels != null)
			{
				foreach (IMenuItemViewModel childMenu in _childMenuViewModels)
				{
					DisposeObject(childMenu);
				}
			}

			base.Dispose(disposing);
		}

		internal override void Update(object updatedLayout)
		{
			var menu = updatedLayout as MenuT;
			if (menu != null)
			{
				UpdateMenu(menu);
			}

			// Afterwards, the other aggregators are updated.
			base.Update(updatedLayout);
		}

		private void UpdateMenu(MenuT menu)
		{
			// Only menus nested inside another in-layout menu compute their kind; top-level menus
			// keep the default kind of Menu.
			if (!(Parent is InLayoutMenuViewModel))
			{
				// This menu is a top-level menu of a window.
				// The renderer asked for the style of the top-level menu for determining the
				// menu's target device, i.e. MENU_STYLE, DIALOG, WINDOW, etc.
				// Therefore, we do not need to determine the menu item kind now
				return;
			}

			MenuStyleT? menuStyle = menu.StyleSpecified ? (MenuStyleT?)menu.Style : null;

			// Style can be
			// MENU_STLYE or MENU           -> effective MENU          -> InLayoutMenuViewModel      -> MenuItemKind.Menu
			// DIALOG                       -> effective DIALOG        -> InLayoutMenuViewModel      -> MenuItemKind.Dialog
			// EDIT_DISPLAY                 -> effective DIALOG        -> InLayoutMenuViewModel      -> MenuItemKind.Dialog
			// WINDOW                       -> effective WINDOW        -> InLayoutMenuViewModel      -> MenuItemKind.Window OR MenuItemKind.Dialog in modal context
			// TABLE                        -> --                      -> SingleLayoutItemViewModel
			RenderingOption renderingOption = GetChildMenuRenderingOption(MenuStyleT.Menu, menuStyle);

			// Reaching this branch presumes that an explicit style was given, and the assert
			// guards that assumption.
			if (renderingOption == RenderingOption.Allowed)
			{
				System.Diagnostics.Debug.Assert(menuStyle != null);

				MenuItemKind = GetMenuItemKind(menuStyle.Value);
			}
			else if (renderingOption == RenderingOption.Default || renderingOption == RenderingOption.DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow)
			{
				// The default style depends on whether the menu directly lists any parameter
				// items.
				bool hasParameters = (menu.ItemList != null) && menu.ItemList.Any(item => item is ParameterT);
				var defaultStyle = GetDefaultChildMenuStyle(MenuStyleT.Menu, hasParameters);

				MenuItemKind = GetMenuItemKind(defaultStyle);
			}
			else if (renderingOption == RenderingOption.LinkToDisplayOnModalWindow)
			{
				MenuItemKind = MenuItemKind.Dialog;
			}
			else if (renderingOption == RenderingOption.LinkToDisplayOnModelessWindow)
			{
				MenuItemKind = LayoutContext.IsModal ? MenuItemKind.Dialog : MenuItemKind.Window;
			}

			// When a menu changes from inline to a linked window or dialog, its existing inline
			// children are disposed and cleared.
			if (MenuItemKind != MenuItemKind.Menu && _childMenuViewModels != null)
			{
				// In-layout menu will be displayed as a linked menu, i.e.
				// it has been an IN-LAYOUT menu before, thus it must be destroyed proper.
				foreach (IMenuItemViewModel childMenuViewModel in _childMenuViewModels)
				{
					DisposeObject(childMenuViewModel);
				}

				_childMenuViewModels = null;
				// Setting Children to null raises a change notification, so views drop their
				// children too.
				Children = null;
			}
		}

		private MenuItemKind GetMenuItemKind(MenuStyleT menuStyle)
		{
			switch (menuStyle)
			{
				case MenuStyleT.Menu:
					return MenuItemKind.Menu;

				case MenuStyleT.Window:
					// A window inside a modal context becomes a dialog, since a modeless window
					// cannot open from a modal one.
					return LayoutContext.IsModal ? MenuItemKind.Dialog : MenuItemKind.Window;

				case MenuStyleT.Dialog:
				case MenuStyleT.EditDisplay:
					// In this case the target device running on would have opened a window as well
					// Modelless windows are only available in the host target
					return MenuItemKind.Dialog;

				// Unknown styles fall back to a dialog.
				default:
					return MenuItemKind.Dialog;
			}
		}

		#region IInLayoutMenuViewModel Members

		public MenuItemKind MenuItemKind
		{
			get
			{
				return _menuItemKind;
			}
			private set
			{
				if (_menuItemKind == value)
				{
					return;
				}

				_menuItemKind = value;
				OnPropertyChanged(nameof(MenuItemKind));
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
				OwnerThread.VerifyAccess();
				_displayOptions = value;
				OnPropertyChanged(nameof(DisplayOptions));
			}
		}

		/// <summary>
		/// Is filled if the menu has already been instantiated.
		/// Is set to null if the menu is deinstantiated.
		/// </summary>
		public ReadOnlyObservableCollection<IMenuItemViewModel> Children
		{
			get
			{
				return _childMenuViewModelsReadonly;
			}
			private set
			{
				if (_childMenuViewModelsReadonly == value)
				{
					return;
				}

				_childMenuViewModelsReadonly = value;
				OnPropertyChanged(nameof(Children));
			}
		}

		public void CreateChildViewModelAndView(object newLayoutItem, out IMenuItemViewModel viewModel, out UIElement view)
		{
			viewModel = CreateMenuItemViewModelForLayoutItem(newLayoutItem);

			if (viewModel == null)
			{
				view = null;
			}
			else
			{
				// The child list is created lazily on the first supported child, and unsupported
				// items never allocate it.
				if (_childMenuViewModels == null)
				{
					_childMenuViewModels = new ObservableCollection<IMenuItemViewModel>();
					Children = new ReadOnlyObservableCollection<IMenuItemViewModel>(_childMenuViewModels);
				}

				_childMenuViewModels.Add(viewModel);

				// View creation only happens for non-null view models; for unsupported items both
				// outputs are null.
				view = _rendererState.ViewFactory.CreateInLayoutMenuItemView(viewModel);
			}
		}

		/// <summary>
		/// This is the factory method which determines the concrete .NET type for the passed in layout item.
		/// </summary>
		/// <param name="menuItem">Layout item as returned by the Device Panel API within a menu layout structure</param>
		/// <returns>Concrete .NET type that represents al layout component within a menu</returns>
		private IMenuItemViewModel CreateMenuItemViewModelForLayoutItem(object menuItem)
		{
			var menuReference = menuItem as MenuReferenceT;
			if (menuReference != null)
			{
				return CreateMenuViewModel(menuReference);
			}
			ContentType? contentType = GetContentType(menuItem);
			if (contentType != null)
			{
				return CreateContentViewModel(menuItem, contentType.Value);
			}
			return null;
		}

		private IMenuItemViewModel CreateMenuViewModel(MenuReferenceT menuReference)
		{
			MenuStyleT? menuStyleT = menuReference.StyleSpecified
				? (MenuStyleT?) menuReference.Style
				: null;

			// Style can be 
			// MENU_STLYE or MENU   -> effective MENU   -> InLayoutMenuViewModel
			// DIALOG               -> --
			// EDIT_DISPLAY         -> --
			// WINDOW               -> --
			// TABLE                -> effective MENU   -> link as table or InLayoutMenuViewModel if rendered as HtmlPage
			//
			RenderingOption renderingOption = GetChildMenuRenderingOption(MenuStyleT.Menu, menuStyleT);

			if (renderingOption == RenderingOption.None)
			{
				// This is not checked via "Assert(...)", because the menu might be dynamically added via enumeration,
				// that will produce an update of the parent menu layout with the newly added child menu. In this
				// case the styles of the parent and the child can be disregarded by the renderer.
				return null;
			}

			// Only a TABLE linked to a window becomes a SingleLayoutItemViewModel; other TABLE
			// options fall through to an inline menu.
			if (menuStyleT == MenuStyleT.Table)
			{
				// The possible rendering with this point is OnModelessWindow, OnModalWindow, DefaultIsModelessWindow/OnModalWindow
				// The latter two are translated into OnModalWindow for the channel modified model
				if (renderingOption == RenderingOption.LinkToDisplayOnModalWindow
					|| renderingOption == RenderingOption.LinkToDisplayOnModelessWindow)
				{
					// A modal layout context forces modal display even when modeless rendering was
					// requested.
					bool modal = LayoutContext.IsModal || renderingOption == RenderingOption.LinkToDisplayOnModalWindow;

					return new SingleLayoutItemViewModel(_rendererState, this, menuReference, modal);
				}
			}

			return new InLayoutMenuViewModel(_rendererState, DeviceContext, this, LayoutContext, menuReference);
		}

		private IMenuItemViewModel CreateContentViewModel(object menuItem, ContentType contentType)
		{
			// Style can be
			// MENU_STLYE or MENU       -> effective MENU   -> MenuItemViewModel
			// DIALOG                   -> --
			// EDIT_DISPLAY             -> --
			// WINDOW                   -> --
			// TABLE                    -> effective MENU   -> link as table or MenuItemViewModel if rendered as HtmlPage
			RenderingOption renderingOption = GetContentRenderingOption(MenuStyleT.Menu, contentType);

			switch (renderingOption)
			{
				case RenderingOption.Allowed:
					var action = menuItem as ActionT;
					if (action != null)
					{
						return new ActionMenuItemViewModel(_rendererState, DeviceContext, this, action);
					}
					var plugin = menuItem as PluginT;
					if (plugin != null)
					{
						var viewModel = new PlugInMenuItemViewModel(_rendererState, plugin);

						return viewModel;
					}
					// A plain string item is shown as a modal single-layout item.
					if (menuItem is string)
					{
						return new SingleLayoutItemViewModel(_rendererState, this, menuItem, true);
					}
					return null;

				case RenderingOption.LinkToDisplayOnModalWindow:
					return new SingleLayoutItemViewModel(_rendererState, this, menuItem, true);

				case RenderingOption.None:
					return null;

				default:
					// This ContentType is ignored for the child menu presentation
					return null;
			}
		}

		public void RemoveChildViewModel(IMenuItemViewModel viewModel)
		{
			// This throws if no child was ever added, because the list is still null then.
			if (_childMenuViewModels.Remove(viewModel))
			{
				DisposeObject(viewModel);
			}
		}

		// Calling the method explicitly allows us to keep it internal.
		void IMenuItemViewModel.InitializeUsage(Action<bool> continuation)
		{
			InitializeUsage(continuation);
		}

		void IMenuItemViewModel.UninitializeUsage(Action continuation)
		{
			UninitializeUsage(continuation);
		}

		#endregion IInLayoutMenuViewModel Members

		#region IMenuItemViewModel Members

		/// <summary>
		/// Is supposed to be called by the view if the associated item has been selected.
		/// </summary>
		public void ItemSelected()
		{
			// Kind Menu opens nothing, because such menus are rendered inline.
			switch (_menuItemKind)
			{
				case MenuItemKind.Window:
					_rendererState.OpenDetailsWindow(DeviceContext, this, MenuReference, false);
					break;

				case MenuItemKind.Dialog:
					_rendererState.OpenDetailsWindow(DeviceContext, this, MenuReference, true);
					break;

				default:
					// Do nothing
					break;
			}
		}

		public ICommand ItemSelectedCommand { get; }

		#endregion IMenuItemViewModel Members

		private readonly IUidRendererState _rendererState;
		private ObservableCollection<IMenuItemViewModel> _childMenuViewModels;
		private ReadOnlyObservableCollection<IMenuItemViewModel> _childMenuViewModelsReadonly;
		private MenuItemKind _menuItemKind;
		private DisplayOptions _displayOptions;
	}
}
