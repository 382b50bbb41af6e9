/*
 * Builds the view model for a menu rendered as a window, dialog, page or nested group, and creates
 * the child view model and view for each layout item placed in that menu. Each constructor picks
 * the rendered style from the layout context and subscribes to the parent's PropertyChanged, so
 * that an AggregatedReview change re-applies the current layout. Initialization is asynchronous:
 * InitializeMenu(continuation) stores the callback, and the base usage initialization starts only
 * once a layout is present, either at once or from a later Update carrying a MenuT. Dispose and
 * MenuInitializationCompleted share the _disposed flag, so a menu disposed while initializing is
 * released when initialization finishes. Child creation first splits menu references from content,
 * then dispatches on the resolved menu style or the content type. Group children are again
 * MenuLayoutViewModel instances, one group level deeper.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Chart;
using Fdi.Ui.ViewModel.Content;

namespace Fdi.Ui.ViewModel.Layout
{
  /// <summary>
  ///   Provides the details of a <see cref="MenuT"/>.
  /// </summary>
  internal class MenuLayoutViewModel : MenuLayoutViewModelBase, IMenuLayoutViewModel
  {
    /// <summary>
    /// Kept only so Dispose can unsubscribe from the parent's PropertyChanged; stays null when no
    /// parent was given.
    /// </summary>
    private readonly MenuLayoutViewModelBase _parentViewModel;

    /// <summary>
    ///   Callback to call to following completion of the initialization.
    /// </summary>
    private Action<bool> _pendingInitializationCallack;

    /// <summary>
    ///   Flag that indicates if it has been disposed.
    /// </summary>
    private bool _disposed;

    /// <summary>
    ///   Overload new() for root menu.
    /// </summary>
    /// <param name="rendererState">The render state.</param>
    /// <param name="deviceContext">The device identification</param>
    /// <param name="layoutContext">The layout context (where is used this menu).</param>
    /// <param name="parentViewModel">the parent view model of this menu view model.</param>
    /// <param name="menu">the menu.</param>
    /// <param name="review">Determines whether the UI displays non-volatile (False) or volatile values (True).</param>
    /// <param name="layoutSubscriptionHandle">Handle for the subscription to layout change events.
    ///  Only set for the root menu, otherwise it is null
    /// </param>
    internal MenuLayoutViewModel(IUidRendererState rendererState,
                                 DeviceContext deviceContext,
                                 UidLayoutContext layoutContext,
                                 MenuLayoutViewModelBase parentViewModel,
                                 MenuT menu,
                                 bool review,
                                 uint layoutSubscriptionHandle)
      : base(rendererState,
             deviceContext,
             parentViewModel,
             layoutContext,
             menu,
             review,
             layoutSubscriptionHandle,
             false)
    {
      // The style is fixed at construction from the context alone; later layout updates do not
      // change it.
      RenderedMenuStyle = DetermineMenuStyleFromLayoutContext(layoutContext);
      Label = menu.Label;

      if (parentViewModel != null)
      {
        _parentViewModel = parentViewModel;
        // This subscription lets the parent keep a reference to this instance, so Dispose must
        // remove the handler again.
        parentViewModel.PropertyChanged += OnParentViewModelPropertyChanged;
      }
    }

    /// <summary>
    ///   Overload new() for sub menu via menu reference.
    /// </summary>
    /// <param name="rendererState">The render state.</param>
    /// <param name="deviceContext">The device identification</param>
    /// <param name="layoutContext">The layout context (where is used this menu).</param>
    /// <param name="parentViewModel">the parent view model of this menu view model.</param>
    /// <param name="menuReference">Reference to the layout (menu) element.</param>
    internal MenuLayoutViewModel(IUidRendererState rendererState,
                                 DeviceContext deviceContext,
                                 UidLayoutContext layoutContext,
                                 MenuLayoutViewModelBase parentViewModel,
                                 MenuReferenceT menuReference)
      : base(rendererState,
             deviceContext,
             parentViewModel,
             layoutContext,
             menuReference,
             false)
    {
      RenderedMenuStyle = DetermineMenuStyleFromLayoutContext(layoutContext);

      if (parentViewModel != null)
      {
        _parentViewModel = parentViewModel;
        parentViewModel.PropertyChanged += OnParentViewModelPropertyChanged;
      }
    }


    /// <summary>
    /// Reacts only to AggregatedReview changes, and only after a layout has been received; it
    /// re-runs the update with the layout already held, not a new one.
    /// </summary>
    private void OnParentViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (args != null &&
          args.PropertyName == nameof(AggregatedReview) &&
          CurrentLayout != null)
      {
        UpdateLayoutAndRaiseLayoutUpdatedEvent(CurrentLayout);
      }
    }


    /// <summary>
    /// The checks run in order of precedence: group nesting wins over page, and page wins over
    /// modal. For example, GroupNesting 1 with IsPage true gives Group; GroupNesting 0, IsPage
    /// false and IsModal true gives Dialog; all flags off gives Window.
    /// </summary>
    private static MenuStyleT DetermineMenuStyleFromLayoutContext(UidLayoutContext layoutContext)
    {
      if (layoutContext.GroupNesting > 0)
      {
        return MenuStyleT.Group;
      }

      if (layoutContext.IsPage)
      {
        return MenuStyleT.Page;
      }

      return layoutContext.IsModal
        ? MenuStyleT.Dialog
        : MenuStyleT.Window;
    }


    /// <summary>
    /// A repeated call returns early, so the parent is unsubscribed and the base disposed at most
    /// once from here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }
      _disposed = true;

      if (_parentViewModel != null)
      {
        _parentViewModel.PropertyChanged -= OnParentViewModelPropertyChanged;
      }

      // The view model may not have been initialized (subscribed and usage incremented).
      // Make sure that it has been initialized before uninitializing it.
      if (InitializationState == InitializationState.InitializationSucceeded)
      {
        // Usage must be released first; the base disposal runs in the continuation after the
        // release completes.
        UninitializeUsage(() => base.Dispose(disposing));
      }
      else if (InitializationState != InitializationState.Initializing)
      {
        // Reached when uninitialized or when initialization failed. While initializing, the base
        // disposal is left to MenuInitializationCompleted, which sees _disposed and finishes it.
        base.Dispose(disposing);
      }
    }

    internal override void Update(object updatedLayout)
    {
      if (_disposed)
      {
        // Do not update disposed view models.
        return;
      }

      // The base update runs first, so by the next check CurrentLayout reflects this layout.
      base.Update(updatedLayout);

      // Starts a deferred initialization: a caller asked via InitializeMenu(continuation) before
      // any layout existed, and the first MenuT layout has now arrived.
      if ((updatedLayout is MenuT) &&
          InitializationState == InitializationState.Uninitialized &&
          _pendingInitializationCallack != null)
      {
        InitializeMenu();
      }
    }

    /// <summary>
    /// If initialization has already finished, the continuation runs synchronously with its earlier
    /// result. Otherwise it is stored and replaces any continuation still waiting. If
    /// initialization is already running, the running pass delivers it. If no layout exists yet,
    /// Update starts initialization later.
    /// </summary>
    internal void InitializeMenu(Action<bool> continuation)
    {
      if (InitializationState == InitializationState.InitializationSucceeded ||
          InitializationState == InitializationState.InitializationFailed)
      {
        continuation(InitializationState == InitializationState.InitializationSucceeded);
        return;
      }

      _pendingInitializationCallack = continuation;
      if (InitializationState == InitializationState.Initializing)
      {
        // Wait until the initialization has been completed.
        return;
      }

      if (CurrentLayout != null)
      {
        InitializeMenu();
      }
    }

    private void InitializeMenu()
    {
      // Usage initialization in the base reports its outcome to MenuInitializationCompleted.
      InitializeUsage(MenuInitializationCompleted);
    }

    /// <summary>
    /// On failure the menu is hidden before the waiting caller is told.
    /// </summary>
    private void MenuInitializationCompleted(bool succeeded)
    {
      if (!succeeded)
      {
        IsVisible = false;
      }

      if (_pendingInitializationCallack != null)
      {
        // The field is copied and cleared before the call, so each stored continuation runs at
        // most once and one stored during the call is not erased.
        Action<bool> pendingInitializationCallack = _pendingInitializationCallack;
        _pendingInitializationCallack = null;
        pendingInitializationCallack(succeeded);
      }

      if (_disposed)
      {
        // This menu item was added to the parent's menu layout while the parent was being disposed.
        // During the dispose the menu was not uninitialized, so uninitialize it now.
        if (succeeded)
        {
          // Initialization succeeded, so usage is released before the base disposal, the same
          // order Dispose uses.
          UninitializeUsage(() => base.Dispose(true));
        }
        else
        {
          base.Dispose(true);
        }
      }
    }

    public MenuStyleT RenderedMenuStyle { get; }

    /// <summary>
    /// Both outputs stay null when the item is invalid, filtered out or not rendered. Menu
    /// references take the style path, using the style the caller resolved; every other item is
    /// handled as content.
    /// </summary>
    public void CreateChildViewModelAndView(object newLayoutItem,
                                            string nodePath,
                                            MenuStyleT? resolvedMenuStyle,
                                            out ViewModelBase viewModel,
                                            out UIElement view)
    {
      viewModel = null;
      view = null;
      if (!IsLayoutItemValid(newLayoutItem))
      {
        return;
      }

      MenuReferenceT menuReference = newLayoutItem as MenuReferenceT;
      if (menuReference != null)
      {
        CreateChildMenuViewModelAndView(menuReference,
                                        nodePath,
                                        resolvedMenuStyle,
                                        out viewModel,
                                        out view);
        return;
      }

      CreateChildContentViewModelAndView(newLayoutItem,
                                         nodePath,
                                         out viewModel,
                                         out view);
    }

    /// <summary>
    ///   Creates a view model and view for a menu reference.
    /// </summary>
    private void CreateChildMenuViewModelAndView(MenuReferenceT menuReference,
                                                 string nodePath,
                                                 MenuStyleT? menuStyle,
                                                 out ViewModelBase viewModel,
                                                 out UIElement view)
    {
      view = null;
      viewModel = null;
      // Without a resolved style nothing is created. Styles not listed in the switch also leave
      // both outputs null.
      if (!menuStyle.HasValue)
      {
        return;
      }

      switch (menuStyle.Value)
      {
        case MenuStyleT.Menu:
          {
            // An in-layout menu shares this menu's layout context unchanged.
            InLayoutMenuViewModel inLayoutMenuViewModel = new InLayoutMenuViewModel(RendererState,
                                                                                    DeviceContext,
                                                                                    this,
                                                                                    LayoutContext,
                                                                                    menuReference);
            viewModel = inLayoutMenuViewModel;
            view = RendererState.ViewFactory.CreateInLayoutMenuView(inLayoutMenuViewModel);
            break;
          }

        case MenuStyleT.Window:
          // A window button opens modeless, unless this menu is itself modal, in which case the
          // child inherits modality.
          CreateChildViewModelAndViewForWindowButton(menuReference,
                                                     nodePath,
                                                     LayoutContext.IsModal,
                                                     out viewModel,
                                                     out view);
          break;

        case MenuStyleT.Dialog:
        case MenuStyleT.EditDisplay:
          // Dialog and edit-display references always get a modal window button.
          CreateChildViewModelAndViewForWindowButton(menuReference,
                                                     nodePath,
                                                     true,
                                                     out viewModel,
                                                     out view);
          break;

        case MenuStyleT.Page:
          CreateChildViewModelAndViewForPage(menuReference,
                                             nodePath,
                                             out viewModel,
                                             out view);
          break;

        case MenuStyleT.Group:
        case MenuStyleT.Record:
        case MenuStyleT.ItemArray:
        case MenuStyleT.Collection:
          // All four group-like styles are rendered as a nested group.
          CreateChildViewModelAndViewForGroup(menuReference,
                                              nodePath,
                                              out viewModel,
                                              out view);
          break;

        case MenuStyleT.Table:
          {
            // The table gets a new context: group nesting restarts at 0, while the modal and
            // method-UI flags carry over from this menu.
            UidLayoutContext tableContext = new UidLayoutContext(0,
                                                                 LayoutContext.IsModal,
                                                                 false,
                                                                 true,
                                                                 LayoutContext.IsMethodUi);
            TableViewModel tableViewModel = new TableViewModel(RendererState,
                                                               DeviceContext,
                                                               this,
                                                               tableContext,
                                                               menuReference);
            viewModel = tableViewModel;
            view = RendererState.ViewFactory.CreateUidTableView(tableViewModel);
            break;
          }
      }
    }

    private void CreateChildContentViewModelAndView(object newLayoutItem,
                                                    string nodePath,
                                                    out ViewModelBase viewModel,
                                                    out UIElement view)
    {
      // Items with no recognized content type produce nothing.
      ContentType? contentType = GetContentType(newLayoutItem);
      if (contentType == null)
      {
        view = null;
        viewModel = null;
        return;
      }

      view = null;
      viewModel = null;

      // Do not create and store a view model if the kind of this item is not rendered.
      if (GetContentRenderingOption(RenderedMenuStyle, contentType.Value) == RenderingOption.None)
      {
        return;
      }

      switch (contentType)
      {
        case ContentType.Variable:
          {
            ParameterT item = newLayoutItem as ParameterT;

            // Parameter view models come from a factory method on the base type rather than a
            // constructor.
            Fdi.Ui.ViewModel.Content.ParameterViewModelBase variableViewModel = Fdi.Ui.ViewModel.Content.ParameterViewModelBase.CreateParameterViewModel(RendererState,
                                                                                                                                                         DeviceContext,
                                                                                                                                                         item,
                                                                                                                                                         this,
                                                                                                                                                         false);
            viewModel = variableViewModel;
            view = RendererState.ViewFactory.CreateUidParameterView(variableViewModel);
            break;
          }

        case ContentType.Graph:
          {
            GraphT item = newLayoutItem as GraphT;
            Fdi.Ui.ViewModel.Chart.GraphViewModel graphViewModel = new GraphViewModel(RendererState, DeviceContext, item, this);
            viewModel = graphViewModel;
            view = RendererState.ViewFactory.CreateUidGraphView(graphViewModel);
            break;
          }

        case ContentType.Chart:
          // Charts pass through a node-path filter before anything is created.
          CreateChildViewModelAndViewForChart(newLayoutItem,
                                              nodePath,
                                              this,
                                              out viewModel,
                                              out view);
          break;

        case ContentType.Grid:
          {
            GridViewModel gridViewModel = new GridViewModel(newLayoutItem as GridT,
                                                            DeviceContext,
                                                            this,
                                                            RendererState);
            viewModel = gridViewModel;
            view = RendererState.ViewFactory.CreateUidGridView(gridViewModel);
            break;
          }

        case ContentType.Image:
          {
            ImageT item = newLayoutItem as ImageT;

            ImageViewModel imageViewModel = new ImageViewModel(RendererState,
                                                               DeviceContext,
                                                               this,
                                                               LayoutContext,
                                                               item);
            viewModel = imageViewModel;
            view = RendererState.ViewFactory.CreateUidImageView(imageViewModel);
            break;
          }

        case ContentType.Method:
          {
            ActionT item = newLayoutItem as ActionT;

            ActionViewModel actionViewModel = new ActionViewModel(RendererState,
                                                                  DeviceContext,
                                                                  item,
                                                                  this);
            viewModel = actionViewModel;
            view = RendererState.ViewFactory.CreateUidActionView(actionViewModel);
            break;
          }

        case ContentType.Plugin:
          {
            PluginT plugin = newLayoutItem as PluginT;

            PluginViewModel pluginViewModel = new PluginViewModel(RendererState,
                                                                  plugin,
                                                                  this);
            viewModel = pluginViewModel;
            view = RendererState.ViewFactory.CreateUidPluginView(pluginViewModel);
            break;
          }

        case ContentType.StaticText:
          {
            // For static text, the layout item is the string itself.
            TextViewModel textViewModel = new TextViewModel(newLayoutItem as string,
                                                            RendererState,
                                                            this);
            viewModel = textViewModel;
            view = RendererState.ViewFactory.CreateUidTextView(textViewModel);
            break;
          }
      }
    }

    private void CreateChildViewModelAndViewForWindowButton(MenuReferenceT menuReference,
                                                            string nodePath,
                                                            bool isModal,
                                                            out ViewModelBase viewModel,
                                                            out UIElement view)
    {
      // Nothing is created unless the reference's NodePath equals the requested nodePath.
      if (menuReference.NodePath != nodePath)
      {
        viewModel = null;
        view = null;
        return;
      }

      WindowButtonViewModel windowButtonViewModel = new WindowButtonViewModel(RendererState,
                                                                              DeviceContext,
                                                                              this,
                                                                              menuReference,
                                                                              isModal);
      viewModel = windowButtonViewModel;
      view = RendererState.ViewFactory.CreateUidWindowButtonView(windowButtonViewModel);
    }

    private void CreateChildViewModelAndViewForPage(object newLayoutItem,
                                                    string nodePath,
                                                    out ViewModelBase viewModel,
                                                    out UIElement view)
    {
      MenuReferenceT pageReference = newLayoutItem as MenuReferenceT;
      // A page needs both a MenuReferenceT and a matching node path; otherwise both outputs are
      // null.
      if (pageReference == null || pageReference.NodePath != nodePath)
      {
        view = null;
        viewModel = null;
        return;
      }

      // The page starts a new context with group nesting 0 and the third flag set to true,
      // carrying over the modal and method-UI flags.
      UidLayoutContext pageContext = new UidLayoutContext(0,
                                                          LayoutContext.IsModal,
                                                          true,
                                                          false,
                                                          LayoutContext.IsMethodUi);
      PageViewModel pageViewModel = new PageViewModel(RendererState,
                                                      DeviceContext,
                                                      pageContext,
                                                      this,
                                                      pageReference);
      FrameworkElement pageView = RendererState.ViewFactory.CreateUidPageView(pageViewModel);
      viewModel = pageViewModel;
      view = pageView;
    }

    private void CreateChildViewModelAndViewForGroup(object newLayoutItem,
                                                     string nodePath,
                                                     out ViewModelBase viewModel,
                                                     out UIElement view)
    {
      MenuReferenceT groupReference = newLayoutItem as MenuReferenceT;
      // Like pages and charts, a group is built only for a MenuReferenceT whose NodePath matches.
      if (groupReference == null || groupReference.NodePath != nodePath)
      {
        view = null;
        viewModel = null;
        return;
      }

      // The extra nesting level makes the child's RenderedMenuStyle Group. For example, a window
      // at nesting 0 produces a group at 1, and that group's groups sit at 2.
      UidLayoutContext groupContext = new UidLayoutContext(LayoutContext.GroupNesting + 1,
                                                           LayoutContext.IsModal,
                                                           LayoutContext.IsPage,
                                                           false,
                                                           LayoutContext.IsMethodUi);
      // The menu-reference constructor is used, so the new group subscribes to this instance's
      // PropertyChanged.
      MenuLayoutViewModel groupLayoutViewModel = new MenuLayoutViewModel(RendererState,
                                                                         DeviceContext,
                                                                         groupContext,
                                                                         this,
                                                                         groupReference);
      FrameworkElement groupLayoutView = RendererState.ViewFactory.CreateUidGroupView(groupLayoutViewModel);
      
      viewModel = groupLayoutViewModel;
      view = groupLayoutView;

      // Initialization is started only when a view was created.
      if (view == null)
      {
        Trace(TraceEventTypes.Error, "Failed to create view for menu item ", viewModel.Label);
        return;
      }

      // The lambda may run synchronously if the group is already initialized; otherwise it runs
      // when initialization completes.
      groupLayoutViewModel.InitializeMenu((succeeded) =>
                                          LayoutViewModelInitializationCompleted(groupLayoutViewModel,
                                                                                 groupLayoutView,
                                                                                 succeeded));
    }

    /// <summary>
    /// Success needs no action. On failure the user is shown a message, then the view model and the
    /// view, if it is disposable, are disposed. Any exception from disposal is traced and not
    /// rethrown.
    /// </summary>
    private void LayoutViewModelInitializationCompleted(MenuLayoutViewModel menuLayoutViewModel,
                                                        FrameworkElement layoutView,
                                                        bool succeeded)
    {
      if (!succeeded)
      {
        RendererState.ShowMessageBox(MessageBoxKind.FailedToInitializeMenu,
                                     $"'{menuLayoutViewModel.Label}'");

        try
        {
          menuLayoutViewModel.Dispose();
          (layoutView as IDisposable)?.Dispose();
        }
        catch (Exception ex)
        {
          Trace(TraceEventTypes.Error,
                "Failed to dispose layout view model or view for {0}. Exception: {1}",
                menuLayoutViewModel.Label,
                ex);
        }
      }
    }

    private void CreateChildViewModelAndViewForChart(object newLayoutItem,
                                                     string nodePath,
                                                     MenuLayoutViewModelBase parentViewModel,
                                                     out ViewModelBase viewModel,
                                                     out UIElement view)
    {
      ChartT chart = newLayoutItem as ChartT;
      // A non-chart item, or a chart on another node path, yields nulls.
      if (chart == null || chart.NodePath != nodePath)
      {
        view = null;
        viewModel = null;
        return;
      }

      // The parent is passed in explicitly; the only call site passes this instance.
      ChartViewModel chartViewModel = new ChartViewModel(RendererState,
                                                         DeviceContext,
                                                         chart,
                                                         parentViewModel);
      viewModel = chartViewModel;
      view = RendererState.ViewFactory.CreateUidChartView(chartViewModel);
    }

    public ITabView CreateTabView(UidLayoutSettings layoutSettings)
    {
      // Tab views come straight from the view factory and are not tracked by this view model.
      return RendererState.ViewFactory.CreateUidTabView(layoutSettings);
    }
  }
}
