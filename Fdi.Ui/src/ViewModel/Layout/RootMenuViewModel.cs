/*
 * View model for an entry in the root menu tree, used both for the root itself and, through the
 * reference constructor, for each nested sub-menu. For every layout item it decides whether to
 * create a nested RootMenuViewModel, an action or plugin entry, or a single-item link, and it
 * keeps the created children in a list that is filled lazily. Update recomputes MenuItemKind from
 * the menu's style and rendering option; ItemSelected then either displays the menu, opens a
 * window or opens a modal details window. Children are disposed with this model, or as soon as the
 * entry stops being a plain menu.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;

namespace Fdi.Ui.ViewModel.Layout
{
  /// <summary>
  ///   View model for the root menu.
  /// </summary>
  internal sealed class RootMenuViewModel : MenuLayoutViewModelBase, IRootMenuViewModel
  {
    private readonly IUidRendererState _rendererState;

    /// <summary>
    /// Stays null until the first child is created.
    /// </summary>
    private ObservableCollection<IMenuItemViewModel> _childMenuViewModels;

    private ReadOnlyObservableCollection<IMenuItemViewModel> _childMenuViewModelsReadonly;

    private MenuItemKind _menuItemKind;
    private DisplayOptions _displayOptions;

    /// <summary>
    ///   Overload new() for root menu.
    /// </summary>
    /// <param name="rendererState">The render state.</param>
    /// <param name="deviceContext">The device identification</param>
    /// <param name="layoutContext">The layout context (where is used this menu).</param>
    /// <param name="layout">The menu.</param>
    /// <param name="review">Determines whether the UI displays non-volatile (False) or volatile values (True).</param>
    /// <param name="layoutSubscriptionHandle">Handle for the subscription to layout change events. Only set for the root menu, otherwise it is null</param>
    internal RootMenuViewModel(IUidRendererState rendererState,
                               DeviceContext deviceContext,
                               UidLayoutContext layoutContext,
                               MenuT layout,
                               bool review,
                               uint layoutSubscriptionHandle)
      : base(rendererState,
             deviceContext,
             null,
             layoutContext,
             layout,
             review,
             layoutSubscriptionHandle,
             true)
    {
      _rendererState = rendererState;

      _childMenuViewModelsReadonly = null;
      _childMenuViewModels = null;
      // Every entry starts as a plain menu until an update of the menu says otherwise.
      _menuItemKind = MenuItemKind.Menu;

      ItemSelectedCommand = new DelegateCommand((parameter) => ItemSelected());
      OpenInNewWindowCommand = new DelegateCommand((parameter) => OpenInNewWindow());
    }

    /// <summary>
    ///   Overload new() for sub menu.
    /// </summary>
    /// <param name="rendererState">The render state.</param>
    /// <param name="deviceContext">The device identification</param>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="layoutContext">The layout context (where is used this menu).</param>
    /// <param name="menuReference">Reference to the menu (layout element).</param>
    internal RootMenuViewModel(IUidRendererState rendererState,
                               DeviceContext deviceContext,
                               MenuLayoutViewModelBase parentViewModel,
                               UidLayoutContext layoutContext,
                               MenuReferenceT menuReference)
      : base(rendererState,
             deviceContext,
             parentViewModel,
             layoutContext,
             menuReference,
             true)
    {
      _rendererState = rendererState;

      _childMenuViewModelsReadonly = null;
      _childMenuViewModels = null;
      _menuItemKind = MenuItemKind.Menu;

      ItemSelectedCommand = new DelegateCommand((parameter) => ItemSelected());
      OpenInNewWindowCommand = new DelegateCommand((parameter) => OpenInNewWindow());
    }

    /// <summary>
    /// Children are disposed before the base is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_childMenuViewModels != null)
      {
        foreach (IMenuItemViewModel childMenuViewModel in _childMenuViewModels)
        {
          DisposeObject(childMenuViewModel);
        }
      }

      base.Dispose(disposing);
    }

    internal override void Update(object updatedLayout)
    {
      if (updatedLayout is MenuT updatedMenu)
      {
        UpdateMenu(updatedMenu);
      }

      base.Update(updatedLayout);
    }

    private void UpdateMenu(MenuT menu)
    {
      if (Parent == null) // A sub-menu view model without a parent is disposed
      {
        return;
      }

      // An unspecified style becomes null, which the rendering-option lookup receives as such.
      MenuStyleT? menuStyle = menu.StyleSpecified ? menu.Style : (MenuStyleT?) null;
      // The rendering option is looked up for a child placed under a menu of style Menu.
      RenderingOption renderOption = GetChildMenuRenderingOption(MenuStyleT.Menu, menuStyle);

      if (renderOption == RenderingOption.Allowed)
      {
        MenuItemKind = GetMenuItemKind(menuStyle.Value);
      }
      else if (renderOption == RenderingOption.Default)
      {
        // With a default option, the style is chosen by whether any item in the menu is a
        // parameter.
        bool containsParameters = menu.ItemList != null && menu.ItemList.Any(item => item is ParameterT);
        MenuStyleT defaultStyle = GetDefaultChildMenuStyle(MenuStyleT.Menu, containsParameters);

        MenuItemKind = GetMenuItemKind(defaultStyle);
      }
      else if (renderOption == RenderingOption.LinkToDisplayOnModalWindow)
      {
        MenuItemKind = MenuItemKind.Dialog;
      }
      else if (renderOption == RenderingOption.LinkToDisplayOnModelessWindow ||
               renderOption == RenderingOption.DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow)
      {
        // Links meant for modeless windows become dialogs when this context is modal.
        MenuItemKind = LayoutContext.IsModal
                         ? MenuItemKind.Dialog
                         : MenuItemKind.Window;
      }

      // Only a plain menu keeps child entries, so once the kind changes, existing children are
      // disposed and the list is dropped.
      if (MenuItemKind != MenuItemKind.Menu && _childMenuViewModels != null)
      {
        foreach (IMenuItemViewModel childMenuViewModel in _childMenuViewModels)
        {
          DisposeObject(childMenuViewModel);
        }
        _childMenuViewModels = null;
        Children = null;
      }
    }

    /// <summary>
    /// Menu maps to Menu and Window to Window; every other style, for example Dialog, Page or
    /// Table, maps to Dialog.
    /// </summary>
    private static MenuItemKind GetMenuItemKind(MenuStyleT menuStyle)
    {
      switch (menuStyle)
      {
        case MenuStyleT.Menu:
          return MenuItemKind.Menu;

        case MenuStyleT.Window:
          return MenuItemKind.Window;

        default:
          return MenuItemKind.Dialog;
      }
    }

    public DisplayOptions DisplayOptions
    {
      get => _displayOptions;
      set
      {
        OwnerThread.VerifyAccess();

        _displayOptions = value;
        OnPropertyChanged(nameof(DisplayOptions));
      }
    }

    public MenuItemKind MenuItemKind
    {
      get => _menuItemKind;
      private set
      {
        // Setting the same value raises no notification.
        if (_menuItemKind == value)
        {
          return;
        }

        _menuItemKind = value;
        OnPropertyChanged(nameof(MenuItemKind));
      }
    }

    public ReadOnlyObservableCollection<IMenuItemViewModel> Children
    {
      get => _childMenuViewModelsReadonly;
      private set
      {
        if (ReferenceEquals(_childMenuViewModelsReadonly,value))
        {
          return;
        }

        _childMenuViewModelsReadonly = value;
        OnPropertyChanged(nameof(Children));
      }
    }

    public ICommand ItemSelectedCommand { get; }

    public ICommand OpenInNewWindowCommand { get; }

    public void CreateChildViewModelAndView(object newLayoutItem,
                                            out IMenuItemViewModel viewModel,
                                            out UIElement view)
    {
      // Both outputs are null for items with no representation. Otherwise the child is added to
      // the list before its view is created.
      viewModel = CreateMenuItemViewModelForLayoutItem(newLayoutItem);
      if (viewModel == null)
      {
        view = null;
        return;
      }

      if (_childMenuViewModels == null)
      {
        _childMenuViewModels = new ObservableCollection<IMenuItemViewModel>();
      }
      _childMenuViewModels.Add(viewModel);

      view = _rendererState.ViewFactory.CreateRootMenuItemView(viewModel);
    }

    private IMenuItemViewModel CreateMenuItemViewModelForLayoutItem(object menuItem)
    {
      MenuReferenceT menuReference = menuItem as MenuReferenceT;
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
      MenuStyleT? menuStyle = menuReference.StyleSpecified ? menuReference.Style : (MenuStyleT?) null;
      RenderingOption renderOption = GetChildMenuRenderingOption(MenuStyleT.Menu, menuStyle);
      if (renderOption == RenderingOption.None)
      {
        // The style of this menu item is not rendered. Do not create a view model.
        return null;
      }

      // Tables shown as a link become a single-item view model. They open modal if this context is
      // modal or the option is the modal link; for example, the modeless option in a non-modal
      // context gives isModal false.
      if (menuStyle == MenuStyleT.Table &&
          (renderOption == RenderingOption.LinkToDisplayOnModalWindow ||
           renderOption == RenderingOption.LinkToDisplayOnModelessWindow ||
           renderOption == RenderingOption.DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow))
      {
        bool isModal = LayoutContext.IsModal || renderOption == RenderingOption.LinkToDisplayOnModalWindow;
        return new SingleLayoutItemViewModel(_rendererState,
                                             this,
                                             menuReference,
                                             isModal);
      }

      // Every other rendered reference becomes a nested menu entry sharing this context.
      return new RootMenuViewModel(_rendererState,
                                   DeviceContext,
                                   this,
                                   LayoutContext,
                                   menuReference);
    }

    private IMenuItemViewModel CreateContentViewModel(object menuItem,
                                                      ContentType contentType)
    {
      // Allowed content is created by its concrete type (action, plugin or string), and other
      // types give null. Content marked as a modal-window link always becomes a modal single-item
      // entry.
      RenderingOption renderOption = GetContentRenderingOption(MenuStyleT.Menu, contentType);
      switch (renderOption)
      {
        case RenderingOption.Allowed:
          {
            ActionT actionMenuItem = menuItem as ActionT;
            if (actionMenuItem != null)
            {
              return new ActionMenuItemViewModel(_rendererState, DeviceContext, this, actionMenuItem,false);
            }

            PluginT pluginMenuItem = menuItem as PluginT;
            if (pluginMenuItem != null)
            {
              return new PlugInMenuItemViewModel(_rendererState, pluginMenuItem);
            }

            if (menuItem is string)
            {
              return new SingleLayoutItemViewModel(_rendererState, this, menuItem, true);
            }

            return null;
          }

        case RenderingOption.LinkToDisplayOnModalWindow:
          return new SingleLayoutItemViewModel(_rendererState, this, menuItem, true);

        case RenderingOption.None:
          return null;
      }

      // Unexpected rendering option.
      return null;
    }

    public void RemoveChildViewModel(IMenuItemViewModel viewModel)
    {
      // The view model is disposed only if it was actually in the child list.
      if(_childMenuViewModels.Remove(viewModel))
      {
        DisposeObject(viewModel);
      }
    }

    internal void Initialize(Action<bool> continuation)
    {
      InitializeUsage(continuation);
    }

    void IMenuItemViewModel.InitializeUsage(Action<bool> continuation)
    {
      InitializeUsage(continuation);
    }

    internal void Uninitialize(Action continuation)
    {
      // Usage is released only after a successful initialization; otherwise the continuation runs
      // at once.
      if(InitializationState == InitializationState.InitializationSucceeded)
      {
        UninitializeUsage(continuation);
      }
      else
      {
        continuation();
      }
    }

    void IMenuItemViewModel.UninitializeUsage(Action continuation)
    {
      UninitializeUsage(continuation);
    }

    public void ItemSelected()
    {
      // A menu is shown with a null reference and this model. Window and Dialog entries act only
      // when a MenuReference exists, and a Dialog opens the details window as modal.
      switch (_menuItemKind)
      {
        case MenuItemKind.Menu:
          _rendererState.DisplayWindow(null, this);
          break;

        case MenuItemKind.Window:
          if (MenuReference != null)
          {
            _rendererState.DisplayWindow(MenuReference, this);
          }
          break;

        case MenuItemKind.Dialog:
          if (MenuReference != null)
          {
            _rendererState.OpenDetailsWindow(DeviceContext, this, MenuReference,true);
          }
          break;
      }
    }

    private void OpenInNewWindow()
    {
      if(MenuReference != null)
      {
        // Same details window as a Dialog selection, but opened with false, that is, not modal.
        _rendererState.OpenDetailsWindow(DeviceContext, this, MenuReference,false);
      }
    }
  }
}
