/*
 * Rebuilds the children of a UidPanel so they match the view model's current layout, reusing views
 * and view models already rendered by earlier updates. Execute first pairs each new layout item
 * with a matching prior rendered item. It then builds _layoutItemsToRender, creating new child
 * views through the view model or refreshing matched ones. Next it opens enumerators over the new
 * and prior items and calls UpdateLayout, which the protected overrides serve by supplying items
 * and by inserting, removing and adjusting views. Consecutive items resolved as Page share one tab
 * view; _currentTab and _currentIndexInCurrentTab track the tab being filled, and any non-page
 * item closes it. Panel layouting is suppressed for the whole update, and the result wraps every
 * item to render as a RenderedItem.
 */
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Fdi.Ui.View.LayoutViews
{
    internal sealed class LayoutUpdateHandler : LayoutUpdateHandlerBase
    {
        private readonly UidPanel _panel;
        private readonly IMenuLayoutViewModel _viewModel;
        /// <summary>
        /// Read once per Execute: by the matching step and by the enumerator that walks prior
        /// items.
        /// </summary>
        private readonly IEnumerable<RenderedItem> _itemsRenderedInPriorLayoutUpdates;

        /// <summary>
        /// Null until Execute runs; it holds new and reused items in display order, including break
        /// elements.
        /// </summary>
        private List<LayoutItemToRender> _layoutItemsToRender;
        /// <summary>
        /// Tabs created or adopted during this update, so that a tab reached again through a later
        /// page is not adopted a second time.
        /// </summary>
        private List<ITabView> _renderedTabs;
        /// <summary>
        /// Tab that receives pages right now, and the position in it where the next page goes; null
        /// when the last item handled was not a page.
        /// </summary>
        private ITabView _currentTab;
        private int _currentIndexInCurrentTab;
        /// <summary>
        /// Set to null once all prior items are consumed; RenderItem reads null as "no prior items
        /// left".
        /// </summary>
        private IEnumerator<LayoutItemToRender> _layoutItemsToRenderEnumerator;
        private IEnumerator<RenderedItem> _itemsRenderedInPriorLayoutUpdatesEnumerator;

        public LayoutUpdateHandler(UidPanel uidPanel, IMenuLayoutViewModel viewModel, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
        {
            _panel = uidPanel;
            _viewModel = viewModel;
            _itemsRenderedInPriorLayoutUpdates = itemsRenderedInPriorLayoutUpdates;
            _layoutItemsToRender = null;
            _currentTab = null;
            _currentIndexInCurrentTab = 0;
        }

        public IEnumerable<RenderedItem> Execute()
        {
            // Matching runs before layouting is suppressed and before any child is touched, so it
            // sees the prior items as they were.
            var newLayoutItemsAndMatchingRenderedItems = MatchNewLayoutItemsAndRenderedItems(_viewModel.CurrentLayout, _itemsRenderedInPriorLayoutUpdates);

            // All inserts and removals happen inside this scope, so the panel is not re-laid-out
            // after each child change.
            using (_panel.SuppressLayouting())
            {
                AddOrUpdateChildLayoutItems(newLayoutItemsAndMatchingRenderedItems);

                // Both enumerators must exist before UpdateLayout, because the overrides below
                // only advance them.
                _layoutItemsToRenderEnumerator = _layoutItemsToRender.GetEnumerator();
                _itemsRenderedInPriorLayoutUpdatesEnumerator = _itemsRenderedInPriorLayoutUpdates.GetEnumerator();

                // A fresh list on each call, so tabs adopted in an earlier Execute do not block
                // adoption now.
                _renderedTabs = new List<ITabView>();

                UpdateLayout();

                // ToArray takes a snapshot, so the returned items do not rerun the Select; breaks
                // are included like any other item.
                return _layoutItemsToRender.Select((layoutItem) => new RenderedItem(layoutItem)).ToArray();
            }
        }

        protected override bool IsLayoutItemValid(object newLayoutItem)
        {
            return _viewModel.IsLayoutItemValid(newLayoutItem);
        }

        /// <summary>
        /// Builds _layoutItemsToRender in layout order and drops a break or separator that sits
        /// between two Page items, so both pages land in one tab. Example: [PageA, ColumnBreak,
        /// PageB] becomes [PageA, PageB], while [PageA, ColumnBreak, Group] keeps the break.
        /// </summary>
        private void AddOrUpdateChildLayoutItems(List<LayoutUpdateItem> newLayoutItemsAndMatchingRenderedItems)
        {
            _layoutItemsToRender = new List<LayoutItemToRender>();

            for (var index = 0; index < newLayoutItemsAndMatchingRenderedItems.Count; index++)
            {
                var layoutUpdateItem = newLayoutItemsAndMatchingRenderedItems[index];
                var resolvedType = ResolveLayoutUpdateItem(layoutUpdateItem, _viewModel);

                if (layoutUpdateItem.NewLayoutItem is RowBreakT || layoutUpdateItem.NewLayoutItem is ColumnBreakT || layoutUpdateItem.NewLayoutItem is SeparatorT)
                {
                    if (newLayoutItemsAndMatchingRenderedItems.Count > index + 1)
                    {
                        var resolvedTypeOfNextItem = ResolveLayoutUpdateItem(newLayoutItemsAndMatchingRenderedItems[index + 1], _viewModel);

                        // The previous item is taken from the list already built, so it reflects
                        // items that survived earlier skips or failed view creation.
                        if (_layoutItemsToRender.Count > 0 &&
                            resolvedTypeOfNextItem.HasValue &&
                            resolvedTypeOfNextItem.Value == MenuStyleT.Page &&
                            _layoutItemsToRender[_layoutItemsToRender.Count - 1].ResolvedType.HasValue &&
                            _layoutItemsToRender[_layoutItemsToRender.Count - 1].ResolvedType.Value == MenuStyleT.Page)
                        {
                            continue;
                        }
                    }
                }

                // A matched item keeps its existing view and view model; only an unmatched one
                // gets new ones.
                if (layoutUpdateItem.MatchingRenderedItem == null)
                {
                    AddNewChildLayoutItem(layoutUpdateItem);
                }
                else
                {
                    UpdateExistingChildLayoutItem(layoutUpdateItem, resolvedType);
                }
            }
        }

        /// <summary>
        /// Row breaks are merged through AddNewRowBreak, while column breaks and separators both
        /// become a column-break UidBreak; everything else gets a child view.
        /// </summary>
        private void AddNewChildLayoutItem(LayoutUpdateItem layoutUpdateItem)
        {
            var newLayoutItem = layoutUpdateItem.NewLayoutItem;
            var resolvedType = ResolveLayoutUpdateItem(layoutUpdateItem, _viewModel);
            var nodePath = NodePathOfLayoutItem(newLayoutItem);

            if (newLayoutItem is RowBreakT)
            {
                AddNewRowBreak();
            }
            else if (newLayoutItem is ColumnBreakT || newLayoutItem is SeparatorT)
            {
                _layoutItemsToRender.Add(new LayoutItemToRender(new UidBreak { Type = BreakType.ColumnBreak }));
            }
            else
            {
                CreateAndAddLayoutItemToRender(layoutUpdateItem, newLayoutItem, nodePath, resolvedType);
            }
        }

        /// <summary>
        /// Only menu references get a style; every other item resolves to null. The specified style
        /// (or null), the default child style and the rendering option feed ResolveStyle, and the
        /// result is then limited by the layout context. Example with MaximumGroupNesting 2: a Page
        /// reference inside a page at GroupNesting 0 becomes Group, while at GroupNesting 2 it
        /// becomes Window.
        /// </summary>
        private static MenuStyleT? ResolveLayoutUpdateItem(LayoutUpdateItem layoutUpdateItem, IMenuLayoutViewModel viewModel)
        {
            if (!(layoutUpdateItem.NewLayoutItem is MenuReferenceT menuReference))
                return null;

            var layoutContext = viewModel.LayoutContext;
            var currentMenuStyle = viewModel.RenderedMenuStyle;                

            // Null when the reference gives no style, so ResolveStyle can tell "not given" apart
            // from a real value.
            var specifiedActualStyle = menuReference.StyleSpecified ? menuReference.Style : (MenuStyleT?)null;

            var defaultMenuStyle = viewModel.GetDefaultChildMenuStyle(currentMenuStyle, true);
            var renderingOption = viewModel.GetChildMenuRenderingOption(currentMenuStyle, specifiedActualStyle);
            var resolvedStyle = ResolveStyle(renderingOption, specifiedActualStyle, defaultMenuStyle);

            if (!resolvedStyle.HasValue)
                return null;

            switch (resolvedStyle.Value)
            {
                case MenuStyleT.Menu:
                case MenuStyleT.Window:
                case MenuStyleT.Dialog:
                case MenuStyleT.EditDisplay:
                case MenuStyleT.Table:
                    // Menus and links to windows and dialogs are shown as they are; the view model
                    // turns a window link in a modal context into a dialog link.
                    return resolvedStyle.Value;
                case MenuStyleT.Page:
                    // A page nested inside a page or group cannot become another tab; it becomes a
                    // group while nesting is below the maximum, otherwise a link to a window.
                    if (layoutContext.IsPage || layoutContext.GroupNesting > 0)
                    {
                        return layoutContext.GroupNesting < viewModel.LayoutSettings.MaximumGroupNesting
                            ? MenuStyleT.Group
                            : MenuStyleT.Window;
                    }
                    return  MenuStyleT.Page;
                case MenuStyleT.Group:
                case MenuStyleT.Record:
                case MenuStyleT.Collection:
                case MenuStyleT.ItemArray:
                    // Once the maximum group nesting is reached, embedded content falls back to a
                    // link to a window so nesting never exceeds the limit.
                    if (layoutContext.GroupNesting >= viewModel.LayoutSettings.MaximumGroupNesting)
                        return MenuStyleT.Window;
                    return resolvedStyle;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the rendering option to a style. Allowed passes the specified style through, which
        /// is null when none was given. Both default options use the default child style. The link
        /// options force Dialog or Window, and None or any other value yields null, which makes the
        /// caller return null as well.
        /// </summary>
        private static MenuStyleT? ResolveStyle(RenderingOption renderingOption, MenuStyleT? actualStyle, MenuStyleT defaultMenuStyle)
        {
            switch (renderingOption)
            {
                case RenderingOption.Allowed:
                    return actualStyle;
                case RenderingOption.Default:
                case RenderingOption.DefaultWhenParentInWindowElseLinkToDisplayOnModelessWindow:
                    return defaultMenuStyle;
                case RenderingOption.LinkToDisplayOnModalWindow:
                    return MenuStyleT.Dialog;
                case RenderingOption.LinkToDisplayOnModelessWindow:
                    return MenuStyleT.Window;
                case RenderingOption.None:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Keeps a row break from opening the list or from following another row break. Example: an
        /// empty list stays empty, and [X, RowBreak] followed by another RowBreak is left
        /// unchanged.
        /// </summary>
        private void AddNewRowBreak()
        {
            if (_layoutItemsToRender.Count > 0)
            {
                var layoutItemToRender = _layoutItemsToRender[_layoutItemsToRender.Count - 1];
                if (layoutItemToRender.View is UidBreak existingBreak && existingBreak.Type == BreakType.RowBreak)
                {
                    return;
                }

                _layoutItemsToRender.Add(new LayoutItemToRender(new UidBreak { Type = BreakType.RowBreak }));
            }
        }

        private void CreateAndAddLayoutItemToRender(LayoutUpdateItem layoutUpdateItem, object newLayoutItem, string nodePath, MenuStyleT? resolvedType)
        {
            // The view model fills both out values; the branches below tell apart success, an item
            // not allowed in the current context (no view model) and a view model without a view.
            _viewModel.CreateChildViewModelAndView(newLayoutItem, nodePath, resolvedType, out var childViewModel, out var uiElementToRender);

            // Only items with a view join the list, so items that fail here are missing from the
            // rendered items that Execute returns.
            if (uiElementToRender != null)
            {
                var layoutItemToRender = new LayoutItemToRender(nodePath, resolvedType, layoutUpdateItem.MatchingRenderedItem,
                                                                childViewModel, uiElementToRender);
                _layoutItemsToRender.Add(layoutItemToRender);

                SetUidSizes(uiElementToRender, newLayoutItem, resolvedType);
            }
            else if (childViewModel == null)
            {
                _viewModel.Trace(TraceEventTypes.Warning,
                    $"The layout item {newLayoutItem.GetType()} is not allowed in the current context("+
                    $"IsModal:{_viewModel.LayoutContext.IsModal} "+
                    $"IsPage:{_viewModel.LayoutContext.IsPage} "+
                    $"GroupNesting:{_viewModel.LayoutContext.GroupNesting} "+
                    $"IsMethodUi:{_viewModel.LayoutContext.IsMethodUi})");
            }
            else
            {
                _viewModel.Trace(TraceEventTypes.Error,
                    $"Unexpected error occured while creating view for: {newLayoutItem.GetType()}");
            }
        }

        /// <summary>
        /// The order of checks sets priority. Menu and window-like link styles get XX_SMALL width
        /// first, whatever the item is. Then images, actions, plugins and plain strings get fixed
        /// sizes. Items that are not sizeable get no size. Sizeable items use their own Width and
        /// Height or the type defaults.
        /// </summary>
        private static void SetUidSizes(UIElement view, object newLayoutItem, MenuStyleT? resolvedType)
        {
            if (resolvedType.HasValue && (resolvedType == MenuStyleT.Menu || resolvedType == MenuStyleT.Window ||
                resolvedType == MenuStyleT.Dialog || resolvedType == MenuStyleT.EditDisplay))
            {
                UidPanel.SetUidWidth(view, UidSize.XX_SMALL);
                UidPanel.SetUidHeight(view, null);
            }
            else if (newLayoutItem is ImageT image)
            {
                // An inline image gets the smallest width; otherwise width is set to null, the
                // same as a non-sizeable item.
                UidPanel.SetUidWidth(view, image.Inline ? UidSize.XXX_SMALLL : (UidSize?)null);
                UidPanel.SetUidHeight(view, null);
            }
            else if (newLayoutItem is ActionT || newLayoutItem is PluginT || newLayoutItem is string)
            {
                UidPanel.SetUidWidth(view, UidSize.XX_SMALL);
                UidPanel.SetUidHeight(view, null);
            }
            else if (!(newLayoutItem is UiElementSizeableT uiElementSizeable))
            {
                UidPanel.SetUidWidth(view, null);
                UidPanel.SetUidHeight(view, null);
            }
            else if (uiElementSizeable is ParameterT parameter && 
                        parameter.UITemplate != null && parameter.UITemplate.Item is BitEnumerationItemListT)
            {
                // A bit enumeration with exactly one bit and no label gets the smallest height;
                // any other bit enumeration gets a null height, while width still follows the
                // parameter's Width.
                if (parameter.UITemplate.Item is BitEnumerationItemListT bitEnumerationItemList &&
                        bitEnumerationItemList.BitEnumerationItem != null && bitEnumerationItemList.BitEnumerationItem.Length == 1 &&
                        !parameter.DisplayLabel)
                {
                    UidPanel.SetUidHeight(view, UidSize.XXX_SMALLL);
                }
                else
                {
                    UidPanel.SetUidHeight(view, null);
                }
                UidPanel.SetUidWidth(view, UidWidthForSizeableElement(uiElementSizeable));
            }
            else
            {
                UidPanel.SetUidWidth(view, UidWidthForSizeableElement(uiElementSizeable));
                UidPanel.SetUidHeight(view, UidHeightForSizeableElement(uiElementSizeable));
            }
        }

        /// <summary>
        /// Without an explicit width, parameters default to X_SMALL and other sizeable elements to
        /// MEDIUM.
        /// </summary>
        internal static UidSize UidWidthForSizeableElement(UiElementSizeableT uiElementSizeable)
        {
            if (!uiElementSizeable.WidthSpecified)
            {
                if (uiElementSizeable is ParameterT)
                {
                    return UidSize.X_SMALL;
                }
                else
                {
                    return UidSize.MEDIUM;
                }                
            }
            else
            {
                return UidSizeFromSizeT(uiElementSizeable.Width);
            }
        }

        /// <summary>
        /// Without an explicit height, parameters default to XXX_SMALLL and other sizeable elements
        /// to MEDIUM.
        /// </summary>
        internal static UidSize UidHeightForSizeableElement(UiElementSizeableT uiElementSizeable)
        {
            if (!uiElementSizeable.HeightSpecified)
            {
                if (uiElementSizeable is ParameterT)
                {
                    return UidSize.XXX_SMALLL;
                }
                else
                {
                    return UidSize.MEDIUM;
                }
            }
            else
            {
                return UidSizeFromSizeT(uiElementSizeable.Height);
            }
        }

        /// <summary>
        /// One-to-one mapping of the data model size onto the panel size; values outside the listed
        /// cases fall back to MEDIUM.
        /// </summary>
        internal static UidSize UidSizeFromSizeT(SizeT size)
        {
            switch (size)
            {
                case SizeT.XXX_SMALL:
                    return UidSize.XXX_SMALLL;
                case SizeT.XX_SMALL:
                    return UidSize.XX_SMALL;
                case SizeT.X_SMALL:
                    return UidSize.X_SMALL;
                case SizeT.SMALL:
                    return UidSize.SMALL;
                case SizeT.MEDIUM:
                    return UidSize.MEDIUM;
                case SizeT.LARGE:
                    return UidSize.LARGE;
                case SizeT.X_LARGE:
                    return UidSize.X_LARGE;
                case SizeT.XX_LARGE:
                    return UidSize.XX_LARGE;
                default:
                    return UidSize.MEDIUM;
            }
        }

        /// <summary>
        /// Reuses the matched view and view model and keeps the type they were first rendered as,
        /// even when the item now resolves to a different style; the mismatch is only traced.
        /// Example: an item rendered as Group that now resolves to Window stays a Group.
        /// </summary>
        private void UpdateExistingChildLayoutItem(LayoutUpdateItem layoutUpdateItem, MenuStyleT? resolvedType)
        {
            var dataModelToRender = layoutUpdateItem.NewLayoutItem;
            var nodePath = NodePathOfLayoutItem(dataModelToRender);
            var matchingRenderedItem = layoutUpdateItem.MatchingRenderedItem;
            var currentViewModel = matchingRenderedItem.ViewModel;
            var currentUiElement = matchingRenderedItem.View;

            if (currentViewModel != null)
            {
                // The reused view model gets the new data model before sizes are recomputed below.
                currentViewModel.UpdateLayoutAndRaiseLayoutUpdatedEvent(dataModelToRender);
            }

            if (resolvedType != matchingRenderedItem.RenderedAsType)
            {
                _viewModel.Trace(TraceEventTypes.Error,
                    "Layout update for '{0}' is resolved to invalid menu style and new menu style is ignored. " +
                    "Expcected: {1}. " +
                    "Actual {2}.", nodePath, layoutUpdateItem.RenderableType, resolvedType);
            }

            // Sizes use the type the view was rendered as, not the newly resolved one, so they
            // match the view actually shown.
            SetUidSizes(currentUiElement, dataModelToRender, matchingRenderedItem.RenderedAsType);            

            _layoutItemsToRender.Add(new LayoutItemToRender(nodePath, matchingRenderedItem.RenderedAsType, layoutUpdateItem.MatchingRenderedItem,
                                                            currentViewModel, currentUiElement));
        }

        protected override LayoutItemToRender GetNextLayoutItemToRender()
        {
            // Returns null once all items to render are used up.
            return _layoutItemsToRenderEnumerator.MoveNext() ? _layoutItemsToRenderEnumerator.Current : null;
        }

        protected override RenderedItem GetNextItemRenderedInPriorLayoutUpdates()
        {
            // Clearing the enumerator marks that no prior items remain; RenderItem checks for that
            // null before reading Current.
            if (!_itemsRenderedInPriorLayoutUpdatesEnumerator.MoveNext())
            {
                _itemsRenderedInPriorLayoutUpdatesEnumerator = null;
                return null;
            }

            var item = _itemsRenderedInPriorLayoutUpdatesEnumerator.Current;

            // When no tab is open and the prior item is a page, the tab holding its view becomes
            // the current tab, filled from position 0. A tab already in _renderedTabs is skipped,
            // so it is adopted at most once per update.
            if (_currentTab == null && item.RenderedAsType.HasValue)
            {
                if (item.RenderedAsType.Value == MenuStyleT.Page)
                {
                    if (item.View is FrameworkElement renderedElement)
                    {
                        var tabView = renderedElement.Parent as ITabView;
                        if (!_renderedTabs.Contains(tabView))
                        {
                            _renderedTabs.Add(tabView);
                            _currentTab = tabView;
                            _currentIndexInCurrentTab = 0;
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Pages go into the current tab, which is created when needed; any other item is inserted
        /// straight into the panel at indexOfNextLayoutItem, and that index moves past it.
        /// </summary>
        protected override void RenderItem(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem)
        {
            if (currentLayoutItem.ResolvedType.HasValue && currentLayoutItem.ResolvedType.Value == MenuStyleT.Page)
            {
                RenderPage(currentLayoutItem, ref indexOfNextLayoutItem);
            }
            else
            {
                // A non-page item closes the open tab when prior items are used up, when the
                // current prior item is a non-page, or when the tab already received pages. The
                // tab stays open only when it was just adopted and is still empty at position 0.
                if (_itemsRenderedInPriorLayoutUpdatesEnumerator == null ||
                    ((_itemsRenderedInPriorLayoutUpdatesEnumerator.Current.RenderedAsType.HasValue && _itemsRenderedInPriorLayoutUpdatesEnumerator.Current.RenderedAsType.Value != MenuStyleT.Page) || _currentIndexInCurrentTab > 0) )
                {
                    _currentTab = null;
                    _currentIndexInCurrentTab = 0;
                }

                _panel.Children.Insert(indexOfNextLayoutItem++, currentLayoutItem.View);
            }

            // Column count changes of integrated views trigger a re-measure of the panel;
            // RemoveItemRenderedInPriorLayoutUpdate unsubscribes when disposing.
            if (currentLayoutItem.View is IIntegratedUidLayout integratedUidView)
            {
                integratedUidView.ColumnCountChanged += ColumnCountOfIntegratedUidChanged;
            }
        }

        /// <summary>
        /// A new tab takes one slot in the panel, so indexOfNextLayoutItem moves only when a tab is
        /// created; each page then goes into the tab at the running tab position. If no tab can be
        /// created or it is not a FrameworkElement, the page is not shown.
        /// </summary>
        private void RenderPage(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem)
        {
            if (_currentTab == null)
            {
                _currentTab = CreateTabView();

                if (_currentTab == null)
                    return;

                if (!(_currentTab is FrameworkElement currentTabElement))
                    return;

                _renderedTabs.Add(_currentTab);

                _panel.Children.Insert(indexOfNextLayoutItem++, currentTabElement);
            }

            // Removing first keeps the view from appearing twice in the tab when it is already
            // there at another position.
            if (_currentTab.Contains(currentLayoutItem.View))
            {
                _currentTab.Remove(currentLayoutItem.View);
            }

            _currentTab.Insert(_currentIndexInCurrentTab++, currentLayoutItem.View);
        }

        protected override void RemoveItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, bool disposeViewModelAndView)
        {
            // Handlers are removed only when the view is disposed; a view that is only taken out
            // keeps its subscription.
            if (disposeViewModelAndView && currentRenderedItem.View is IIntegratedUidLayout integratedUidView)
            {
                integratedUidView.ColumnCountChanged -= ColumnCountOfIntegratedUidChanged;
            }

            if (currentRenderedItem.RenderedAsType.HasValue && currentRenderedItem.RenderedAsType.Value == MenuStyleT.Page)
            {
                // Removing the last page of the current tab also removes the tab from the panel
                // and closes it, so a later page starts a new tab.
                if(_currentTab != null && _currentTab.Contains(currentRenderedItem.View))
                {
                    _currentTab.Remove(currentRenderedItem.View);

                    if (_currentTab.Count == 0)
                    {
                        RemoveTabViewFromPanel(_currentTab);
                        _currentTab = null;
                    }
                }
                else
                {
                    // A page outside the current tab is taken out of whatever tab holds it.
                    RemoveCurrentPageFromTab(currentRenderedItem);
                }
            }
            else
            {
                _panel.Children.Remove(currentRenderedItem.View);
            }

            // Without disposal only the visual removal happens, and the view and view model are
            // left as they are.
            if (!disposeViewModelAndView)
            {
                return;
            }

            _viewModel.DisposeObject(currentRenderedItem.View);
            _viewModel.DisposeObject(currentRenderedItem.ViewModel);
        }

        /// <summary>
        /// Moves a kept prior item to its new place. A page with no open tab is taken out of its
        /// old tab and gets a new tab at the current panel index. A page outside the open tab moves
        /// into it at the current tab position. A non-page closes the tab and is inserted if
        /// missing.
        /// </summary>
        protected override void AdjustItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, ref int indexOfNextLayoutItem)
        {
            if (currentRenderedItem.RenderedAsType.HasValue && currentRenderedItem.RenderedAsType.Value == MenuStyleT.Page)
            {
                if (_currentTab == null)
                {
                    if (!RemoveCurrentPageFromTab(currentRenderedItem))
                        return;

                    _currentIndexInCurrentTab = 0;

                    if (!RenderPageInNewTab(currentRenderedItem, indexOfNextLayoutItem))
                        return;
                }
                else if(!_currentTab.Contains(currentRenderedItem.View))
                {
                    if (!RemoveCurrentPageFromTab(currentRenderedItem))
                        return;

                    _currentTab.Insert(_currentIndexInCurrentTab, currentRenderedItem.View);
                }

                // The tab takes one panel slot, so the panel index moves only for the first page
                // of a tab. Example: pages P1 and P2 at panel index 3 with no tab: P1 opens a tab
                // at 3 and the index becomes 4, then P2 goes into the tab at position 1 and the
                // index stays 4.
                if (_currentIndexInCurrentTab == 0) indexOfNextLayoutItem = indexOfNextLayoutItem + 1;
                _currentIndexInCurrentTab++;
            }
            else
            {
                _currentTab = null;
                _currentIndexInCurrentTab = 0;

                if (!_panel.Children.Contains(currentRenderedItem.View))
                {
                    _panel.Children.Insert(indexOfNextLayoutItem, currentRenderedItem.View);
                }

                // The index always moves past a non-page item, whether it was inserted just now or
                // was already in the panel.
                indexOfNextLayoutItem = indexOfNextLayoutItem + 1;
            }
        }

        /// <summary>
        /// Returns false without touching the panel when no usable tab can be created, so the
        /// caller leaves indexOfNextLayoutItem as it is.
        /// </summary>
        private bool RenderPageInNewTab(RenderedItem currentRenderedItem, int indexOfNextLayoutItem)
        {
            _currentTab = CreateTabView();

            if (_currentTab == null)
                return false;

            if (!(_currentTab is FrameworkElement currentTabElement))
                return false;
                        
            _renderedTabs.Add(_currentTab);

            _panel.Children.Insert(indexOfNextLayoutItem, currentTabElement);

            _currentTab.Insert(_currentIndexInCurrentTab, currentRenderedItem.View);
            return true;
        }

        /// <summary>
        /// Returns false only when the view is not a FrameworkElement; a page not found in any tab
        /// still counts as success. A tab left empty is removed from the panel.
        /// </summary>
        private bool RemoveCurrentPageFromTab(RenderedItem currentRenderedItem)
        {
            if (!(currentRenderedItem.View is FrameworkElement renderedPage))
                return false;

            if (renderedPage.Parent is ITabView parentTab && parentTab.Contains(renderedPage))
            {
                parentTab.Remove(renderedPage);

                if (parentTab.Count <= 0)
                    RemoveTabViewFromPanel(parentTab);
            }

            return true;
        }

        /// <summary>
        /// Every tab created here is subscribed to column count changes, and RemoveTabViewFromPanel
        /// undoes that.
        /// </summary>
        private ITabView CreateTabView()
        {
            var tabView = _viewModel.CreateTabView(_viewModel.LayoutSettings);

            if (tabView == null)
                return null;

            if (tabView is IIntegratedUidLayout integratedUidView)
            {
                integratedUidView.ColumnCountChanged += ColumnCountOfIntegratedUidChanged;
            }

            return tabView;
        }

        private void RemoveTabViewFromPanel(ITabView tabView)
        {
            // The cast requires every tab view to be a UIElement, which holds for tabs created
            // here because CreateTabView's callers only use tabs that are FrameworkElements.
            _panel.Children.Remove((UIElement)tabView);

            if (tabView is IIntegratedUidLayout integratedUidView)
            {
                integratedUidView.ColumnCountChanged -= ColumnCountOfIntegratedUidChanged;
            }
        }

        private void ColumnCountOfIntegratedUidChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the re-measure on the panel's dispatcher instead of running it
            // inside the event handler.
            _panel.Dispatcher.BeginInvoke(new Action(()=>_panel.InvalidateMeasure()));
        }
    }
}
