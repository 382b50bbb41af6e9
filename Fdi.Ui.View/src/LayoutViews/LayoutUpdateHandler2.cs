/*
 * Rebuilds the children of a UidPanel2 from the view model's current layout, reusing the views and
 * view models of items rendered by earlier updates. Execute pairs each new layout item with a
 * prior rendered item. It turns the pairs into a list of LayoutItemToRender by resolving menu
 * reference styles, creating or updating child view models and views, collapsing breaks and
 * setting UID sizes. It then calls UpdateLayout with enumerators over that list and over the prior
 * items, which the overrides below hand out one at a time. Consecutive items resolved as Page
 * share one tab view that takes a single panel slot; _currentTab and _currentIndexInCurrentTab
 * carry that state between override calls, and a non-page item ends the run.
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
    internal sealed class LayoutUpdateHandler2 : LayoutUpdateHandlerBase
    {
        #region Initialized in the constructor
        private readonly UidPanel2 _panel;
        private readonly IMenuLayoutViewModel _viewModel;
        /// <summary>
        /// Read twice: Execute passes it to the matching step, and then opens
        /// _itemsRenderedInPriorLayoutUpdatesEnumerator over it for the rendering walk.
        /// </summary>
        private readonly IEnumerable<RenderedItem> _itemsRenderedInPriorLayoutUpdates;
        #endregion

        #region Initialized in Execute
        /// <summary>
        /// Rebuilt by AddOrUpdateChildLayoutItems on every Execute. It holds the final order of
        /// items with breaks already collapsed, and it feeds both the rendering enumerator and
        /// Execute's result.
        /// </summary>
        private List<LayoutItemToRender> _layoutItemsToRender;
        /// <summary>
        /// Tabs created or adopted during this update. GetNextItemRenderedInPriorLayoutUpdates
        /// checks it so that a tab already holding prior pages is adopted as the current tab at
        /// most once.
        /// </summary>
        private List<ITabView> _renderedTabs;
        /// <summary>
        /// Tab that the next page joins. Null means the next page needs a tab of its own:
        /// RenderPage or AdjustItemRenderedInPriorLayoutUpdate then creates one, unless a prior
        /// page's tab has been adopted first. Non-page items set it back to null.
        /// </summary>
        private ITabView _currentTab;
        /// <summary>
        /// Position in _currentTab where the next page goes; it is reset to 0 whenever the current
        /// tab changes.
        /// </summary>
        private int _currentIndexInCurrentTab;
        #endregion

        private IEnumerator<LayoutItemToRender> _layoutItemsToRenderEnumerator;
        /// <summary>
        /// Set to null once it has moved past the last prior item, and RenderItem reads that null
        /// as "no prior items left".
        /// </summary>
        private IEnumerator<RenderedItem> _itemsRenderedInPriorLayoutUpdatesEnumerator;

        public LayoutUpdateHandler2(UidPanel2 uidPanel, IMenuLayoutViewModel viewModel, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
        {
            _panel = uidPanel;
            _viewModel = viewModel;
            _itemsRenderedInPriorLayoutUpdates = itemsRenderedInPriorLayoutUpdates;

            _layoutItemsToRender = null;
            _currentTab = null;
            _currentIndexInCurrentTab = 0;
        }

        /// <summary>
        /// Order matters here: _layoutItemsToRender must be built before its enumerator is taken,
        /// and both enumerators and _renderedTabs must exist before UpdateLayout, because the
        /// overrides read them. All inserts and removals run while the panel's SuppressLayouting
        /// scope is open, and the using disposes that scope on return or on an exception.
        /// </summary>
        public IEnumerable<RenderedItem> Execute()
        {
            var newLayoutItemsAndMatchingRenderedItems = MatchNewLayoutItemsAndRenderedItems(_viewModel.CurrentLayout, _itemsRenderedInPriorLayoutUpdates);

            using (_panel.SuppressLayouting())
            {
                AddOrUpdateChildLayoutItems(newLayoutItemsAndMatchingRenderedItems);

                _layoutItemsToRenderEnumerator = _layoutItemsToRender.GetEnumerator();
                _itemsRenderedInPriorLayoutUpdatesEnumerator = _itemsRenderedInPriorLayoutUpdates.GetEnumerator();
                _renderedTabs = new List<ITabView>();

                UpdateLayout();

                // One RenderedItem for each entry actually placed in the list, in layout order.
                // Items whose view could not be created, and dropped breaks, do not appear.
                return _layoutItemsToRender.Select(layoutItem => new RenderedItem(layoutItem)).ToArray();
            }
        }

        protected override bool IsLayoutItemValid(object newLayoutItem)
        {
            return _viewModel.IsLayoutItemValid(newLayoutItem);
        }

        #region Update rendered UI elements
        /// <summary>
        /// Each pair adds at most one entry. Breaks can be dropped, and items whose view cannot be
        /// created are left out, so the list can be shorter than the input.
        /// </summary>
        private void AddOrUpdateChildLayoutItems(List<LayoutUpdateItem> newLayoutItemsAndMatchingRenderedItems)
        {
            _layoutItemsToRender = new List<LayoutItemToRender>();

            for (var k = 0; k < newLayoutItemsAndMatchingRenderedItems.Count; k++)
            {
                var pair = newLayoutItemsAndMatchingRenderedItems[k];

                var resolvedType = ResolveLayoutUpdateItem(pair, _viewModel);

                // A row break, column break or separator between two pages is dropped so the pages
                // stay adjacent and share one tab. For example, [Page A, Separator, Page B] yields
                // A then B, while [Page A, Separator, Group C] keeps the separator. Breaks
                // themselves resolve to null, because only a MenuReferenceT gets a style.
                if (pair.NewLayoutItem is RowBreakT || pair.NewLayoutItem is ColumnBreakT || pair.NewLayoutItem is SeparatorT)
                {
                    if (newLayoutItemsAndMatchingRenderedItems.Count > k + 1)
                    {
                        var resolvedNextType = ResolveLayoutUpdateItem(newLayoutItemsAndMatchingRenderedItems[k + 1], _viewModel);

                        if ((_layoutItemsToRender.Count > 0) &&
                            (resolvedNextType == MenuStyleT.Page) &&
                            (_layoutItemsToRender[_layoutItemsToRender.Count - 1].ResolvedType == MenuStyleT.Page))
                        {
                            continue;
                        }
                    }
                }

                // Unmatched items get a new view model and view; matched ones reuse what was
                // rendered before.
                if (pair.MatchingRenderedItem == null)
                {
                    AddNewChildLayoutItem(pair);
                }
                else
                {
                    UpdateExistingChildLayoutItem(pair, resolvedType);
                }
            }
        }

        /// <summary>
        /// The resolved type is computed again here from the same inputs as in the caller. A row
        /// break goes through AddNewRowBreak. Column breaks and separators both become a
        /// column-break UidBreak with no view model.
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
        /// Returns null for anything that is not a MenuReferenceT. Otherwise it takes a style from
        /// the child rendering option and then fits it to the layout context. For example, a Page
        /// reference with GroupNesting 1 and MaximumGroupNesting 2 becomes Group; with GroupNesting
        /// 2 it becomes Window; at top level outside a page it stays Page.
        /// </summary>
        private static MenuStyleT? ResolveLayoutUpdateItem(LayoutUpdateItem layoutUpdateItem,
            IMenuLayoutViewModel viewModel)
        {
            var menuReference = layoutUpdateItem.NewLayoutItem as MenuReferenceT;
            if (menuReference == null)
            {
                return null;
            }

            var layoutContext = viewModel.LayoutContext;
            var viewModelMenuStyle = viewModel.RenderedMenuStyle;
            // Null when the reference declares no style, so ResolveStyle under
            // RenderingOption.Allowed also returns null.
            var referenceStyle = menuReference.StyleSpecified ? menuReference.Style : (MenuStyleT?)null;
            var defaultMenuStyle = viewModel.GetDefaultChildMenuStyle(viewModelMenuStyle, true);

            var style = ResolveStyle(viewModel.GetChildMenuRenderingOption(viewModelMenuStyle, referenceStyle),
                referenceStyle, defaultMenuStyle);

            // A null style matches no case and reaches default, so it returns null, as does any
            // style that is not listed.
            switch (style)
            {
                case MenuStyleT.Menu:
                case MenuStyleT.Window:
                case MenuStyleT.Dialog:
                case MenuStyleT.EditDisplay:
                case MenuStyleT.Table:
                    // Menus and links to windows and dialogs are shown as they are; the view model
                    // turns a window link in a modal context into a dialog link.
                    return style;
                case MenuStyleT.Page:
                    // A page inside a page or a group cannot start another tab. It becomes a group
                    // while nesting is under the maximum, and otherwise a link to a window.
                    if ((layoutContext.IsPage) || (layoutContext.GroupNesting > 0))
                    {
                        return layoutContext.GroupNesting < viewModel.LayoutSettings.MaximumGroupNesting ? MenuStyleT.Group : MenuStyleT.Window;
                    }
                    else
                    {
                        return MenuStyleT.Page;
                    }
                // For example, with MaximumGroupNesting 3 a Record at nesting 2 stays Record, and
                // at nesting 3 it becomes Window.
                case MenuStyleT.Group:
                case MenuStyleT.Record:
                case MenuStyleT.Collection:
                case MenuStyleT.ItemArray:
                    // Group-like styles that would go past the maximum nesting depth fall back to
                    // a link to a window, which adds no nesting.
                    if (layoutContext.GroupNesting >= viewModel.LayoutSettings.MaximumGroupNesting)
                    {
                        return MenuStyleT.Window;
                    }
                    else
                    {
                        return style;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Allowed keeps the reference's own style. Both default options take the parent's default
        /// child style. The two link options force Dialog or Window. None and any unlisted value
        /// yield null.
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
        /// A row break is added only after at least one entry, and only if the last entry is not
        /// already a row break. So leading row breaks vanish and a run of them collapses to one:
        /// new items [RowBreak, X, RowBreak, RowBreak, Y] yield X, RowBreak, Y. A row break right
        /// after a column break is still added.
        /// </summary>
        private void AddNewRowBreak()
        {
            if (_layoutItemsToRender.Count > 0)
            {
                if (!(_layoutItemsToRender[_layoutItemsToRender.Count - 1].View is UidBreak lastAddedBreak && lastAddedBreak.Type == BreakType.RowBreak))
                {
                    _layoutItemsToRender.Add(new LayoutItemToRender(new UidBreak { Type = BreakType.RowBreak }));
                }
            }
        }

        /// <summary>
        /// The parent view model creates both the child view model and the view, and only a
        /// non-null view produces an entry. Without a view nothing is added: a null view model as
        /// well is traced as an item not allowed in this context, while a view model with no view
        /// is traced as an error.
        /// </summary>
        private void CreateAndAddLayoutItemToRender(LayoutUpdateItem layoutUpdateItem, object newLayoutItem, string nodePath, MenuStyleT? resolvedType)
        {
            _viewModel.CreateChildViewModelAndView(newLayoutItem, nodePath, resolvedType,
                out var vm, out var view);

            if (view != null)
            {
                var layoutItem = new LayoutItemToRender(nodePath, resolvedType, layoutUpdateItem.MatchingRenderedItem, vm, view);
                _layoutItemsToRender.Add(layoutItem);

                SetUidSizes(view, newLayoutItem, resolvedType);
            }
            else
            {
                if (vm == null)
                {
                    _viewModel.Trace(TraceEventTypes.Information,
                        $"The layout item {newLayoutItem.GetType()} is not allowed in the current context("
                        + $"IsModal:{_viewModel.LayoutContext.IsModal} "
                        + $"IsPage:{_viewModel.LayoutContext.IsPage} "
                        + $"GroupNesting:{_viewModel.LayoutContext.GroupNesting} "
                        + $"IsMethodUi:{_viewModel.LayoutContext.IsMethodUi})");
                    return;
                }
                else
                {
                    _viewModel.Trace(TraceEventTypes.Error, $"Unexpected error occured while creating view for: " +
                        $"{newLayoutItem.GetType()}");
                    return;
                }
            }
        }

        /// <summary>
        /// The first matching branch wins, and the resolved style is checked before the item's own
        /// type. A null size is passed through to the panel as no value set.
        /// </summary>
        private static void SetUidSizes(UIElement view, object newLayoutItem, MenuStyleT? resolvedType)
        {
            if (resolvedType == MenuStyleT.Menu ||
                resolvedType == MenuStyleT.Window ||
                resolvedType == MenuStyleT.Dialog ||
                resolvedType == MenuStyleT.EditDisplay)
            {
                // Links to menus, windows, dialogs and edit displays get width XX_SMALL and no
                // height.
                UidPanel2.SetUidWidth(view, UidSize.XX_SMALL);
                UidPanel2.SetUidHeight(view, null);
            }
            else if (newLayoutItem is ImageT image)
            {
                // An inline image gets width XXX_SMALLL; any other image gets no width.
                UidPanel2.SetUidWidth(view, image.Inline ? (UidSize?)UidSize.XXX_SMALLL : null);
                UidPanel2.SetUidHeight(view, null);
            }
            else if (newLayoutItem is ActionT ||
                     newLayoutItem is PluginT ||
                     newLayoutItem is string)
            {
                UidPanel2.SetUidWidth(view, UidSize.XX_SMALL);
                UidPanel2.SetUidHeight(view, null);
            }
            else if (!(newLayoutItem is UiElementSizeableT uiElementSizeable))
            {
                // Items that are not UiElementSizeableT get neither width nor height.
                UidPanel2.SetUidWidth(view, null);
                UidPanel2.SetUidHeight(view, null);
            }
            else if (uiElementSizeable is ParameterT parameterT
                && parameterT.UITemplate != null
                && parameterT.UITemplate.Item is BitEnumerationItemListT bitEnumerationItemList)
            {
                // A parameter shown as a bit enumeration gets height XXX_SMALLL only when it has
                // exactly one bit item and its label is hidden. Its width still follows the usual
                // sizeable rule.
                if (bitEnumerationItemList.BitEnumerationItem != null && bitEnumerationItemList.BitEnumerationItem.Length == 1 && !parameterT.DisplayLabel)
                {
                    UidPanel2.SetUidHeight(view, UidSize.XXX_SMALLL);
                }
                else
                {
                    UidPanel2.SetUidHeight(view, null);
                }
                UidPanel2.SetUidWidth(view, UidWidthForSizeableElement(uiElementSizeable));
            }
            else
            {
                UidPanel2.SetUidWidth(view, UidWidthForSizeableElement(uiElementSizeable));
                UidPanel2.SetUidHeight(view, UidHeightForSizeableElement(uiElementSizeable));
            }
        }

        /// <summary>
        /// An explicit width is mapped through UidSizeFromSizeT. Without one, parameters default to
        /// X_SMALL and other sizeable elements to MEDIUM.
        /// </summary>
        internal static UidSize UidWidthForSizeableElement(UiElementSizeableT uiElementSizeable)
        {
            if (uiElementSizeable.WidthSpecified)
            {
                return UidSizeFromSizeT(uiElementSizeable.Width);
            }
            else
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
        }

        /// <summary>
        /// An explicit height is mapped through UidSizeFromSizeT. Without one, parameters default
        /// to XXX_SMALLL and other sizeable elements to MEDIUM.
        /// </summary>
        internal static UidSize UidHeightForSizeableElement(UiElementSizeableT uiElementSizeable)
        {
            if (uiElementSizeable.HeightSpecified)
            {
                return UidSizeFromSizeT(uiElementSizeable.Height);
            }
            else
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
        }

        internal static UidSize UidSizeFromSizeT(SizeT size)
        {
            switch (size)
            {
                case SizeT.XXX_SMALL:
                    // The smallest size maps to the smallest UID size. Values outside the enum map
                    // to MEDIUM.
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
        /// The prior view and view model are reused, and the view model may be null, hence the
        /// null-conditional call. A changed resolved type is only traced: the entry and its sizes
        /// keep the prior RenderedAsType, so a new style does not take effect on a reused item.
        /// </summary>
        private void UpdateExistingChildLayoutItem(LayoutUpdateItem layoutUpdateItem, MenuStyleT? resolvedType)
        {
            var matchingRenderedItem = layoutUpdateItem.MatchingRenderedItem;
            var newLayoutRecord = layoutUpdateItem.NewLayoutItem;
            var nodePath = NodePathOfLayoutItem(newLayoutRecord);

            var viewModel = matchingRenderedItem.ViewModel;
            var view = matchingRenderedItem.View;

            viewModel?.UpdateLayoutAndRaiseLayoutUpdatedEvent(newLayoutRecord);

            if (resolvedType != matchingRenderedItem.RenderedAsType)
            {
                _viewModel.Trace(TraceEventTypes.Error,
                    "Layout update for '{0}' is resolved to invalid menu style and new menu style is ignored. " +
                        "Expcected: {1}. Actual {2}.",
                    nodePath, layoutUpdateItem.RenderableType, resolvedType);
            }

            // Sizes are recomputed from the new layout record, so changed widths and heights apply
            // to the reused view.
            SetUidSizes(view, newLayoutRecord, matchingRenderedItem.RenderedAsType);

            _layoutItemsToRender.Add(new LayoutItemToRender(nodePath, matchingRenderedItem.RenderedAsType, layoutUpdateItem.MatchingRenderedItem, viewModel, view));
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Returns null once every entry has been handed out.
        /// </summary>
        protected override LayoutItemToRender GetNextLayoutItemToRender()
        {
            if (!_layoutItemsToRenderEnumerator.MoveNext())
            {
                return null;
            }
            return _layoutItemsToRenderEnumerator.Current;
        }

        /// <summary>
        /// Besides handing out the next prior item, this adopts the tab holding a prior page when
        /// no tab is current and that tab has not been claimed yet. The page stays in that tab, and
        /// the tab index restarts at 0, so pages that follow can fill the same tab again.
        /// </summary>
        protected override RenderedItem GetNextItemRenderedInPriorLayoutUpdates()
        {
            if (!_itemsRenderedInPriorLayoutUpdatesEnumerator.MoveNext())
            {
                _itemsRenderedInPriorLayoutUpdatesEnumerator = null;
                return null;
            }

            var currentRenderedItem = _itemsRenderedInPriorLayoutUpdatesEnumerator.Current;

            if (_currentTab == null)
            {
                if (currentRenderedItem.RenderedAsType == MenuStyleT.Page && (currentRenderedItem.View is FrameworkElement view))
                {
                    var tabView = view.Parent as ITabView;
                    if (!_renderedTabs.Contains(tabView))
                    {
                        _renderedTabs.Add(tabView);

                        _currentTab = tabView;
                        _currentIndexInCurrentTab = 0;
                    }
                }
            }

            return currentRenderedItem;
        }

        protected override void RenderItem(LayoutItemToRender currentLayoutItem,
            ref int indexOfNextLayoutItem)
        {
            // Pages go into a tab, and every other item goes straight into the panel at the next
            // index.
            if (currentLayoutItem.ResolvedType == MenuStyleT.Page)
            {
                RenderPage(currentLayoutItem, ref indexOfNextLayoutItem);
            }
            else
            {
                // A non-page ends the current tab run when no prior items remain, when the current
                // prior item was rendered as something other than a page, or when a page has
                // already been placed in the tab. Only when the prior item is a page or has no
                // type, and no page has been placed yet, is the tab kept. This leaves an adopted
                // tab available for the pages that follow.
                if ((_itemsRenderedInPriorLayoutUpdatesEnumerator == null) ||
                    (_itemsRenderedInPriorLayoutUpdatesEnumerator.Current.RenderedAsType.HasValue &&
                    _itemsRenderedInPriorLayoutUpdatesEnumerator.Current.RenderedAsType != MenuStyleT.Page) ||
                    (_currentIndexInCurrentTab > 0))
                {
                    _currentTab = null;
                    _currentIndexInCurrentTab = 0;
                }

                _panel.Children.Insert(indexOfNextLayoutItem++, currentLayoutItem.View);
            }

            // Every integrated layout placed here, page or not, is subscribed, so a change in its
            // column count queues a remeasure. RemoveItemRenderedInPriorLayoutUpdate unsubscribes
            // it only when disposing.
            if (currentLayoutItem.View is IIntegratedUidLayout integratedUidLayout)
            {
                integratedUidLayout.ColumnCountChanged += ColumnCountOfIntegratedUidChanged;
            }
        }

        /// <summary>
        /// Without a current tab, a new one is inserted at the panel index, and that index advances
        /// only then, because the tab takes one slot for all its pages. If the tab cannot be
        /// created or is not a FrameworkElement, the page is not placed and the index stays as it
        /// was. For example, pages A, B, C with no tab put the tab at panel index 4 (the next index
        /// becomes 5) and A, B, C at tab positions 0, 1, 2.
        /// </summary>
        private void RenderPage(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem)
        {
            if (_currentTab == null)
            {
                _currentTab = CreateTabView();

                if (_currentTab == null)
                {
                    return;
                }

                if (!(_currentTab is FrameworkElement tabView))
                {
                    return;
                }

                _renderedTabs.Add(_currentTab);

                _panel.Children.Insert(indexOfNextLayoutItem++, tabView);
            }

            // Removing the view first keeps a page that is already in this tab from appearing
            // twice when it is inserted at its new position.
            if (_currentTab.Contains(currentLayoutItem.View))
            {
                _currentTab.Remove(currentLayoutItem.View);
            }

            _currentTab.Insert(_currentIndexInCurrentTab++, currentLayoutItem.View);
        }

        /// <summary>
        /// Event handlers are removed only when disposing, so a view kept for reuse stays
        /// subscribed. Page views sit inside a tab rather than in the panel, so they are removed
        /// from their tab; every other view is removed from the panel.
        /// </summary>
        protected override void RemoveItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, bool disposeViewModelAndView)
        {
            if (disposeViewModelAndView && currentRenderedItem.View is IIntegratedUidLayout integratedUidLayout)
            {
                integratedUidLayout.ColumnCountChanged -= ColumnCountOfIntegratedUidChanged;
            }

            if (currentRenderedItem.RenderedAsType == MenuStyleT.Page)
            {
                // A page outside the current tab is taken out of whatever tab holds it.
                if (_currentTab == null || !_currentTab.Contains(currentRenderedItem.View))
                {
                    RemoveCurrentPageFromTab(currentRenderedItem);
                }
                else
                {
                    _currentTab.Remove(currentRenderedItem.View);

                    // An emptied current tab leaves the panel and stops being current, so the next
                    // page starts or adopts another tab.
                    if (_currentTab.Count == 0)
                    {
                        RemoveTabViewFromPanel(_currentTab);

                        _currentTab = null;
                    }
                }
            }
            else
            {
                _panel.Children.Remove(currentRenderedItem.View);
            }

            // Without disposal the view and view model are only detached and stay usable.
            if (!disposeViewModelAndView)
            {
                return;
            }

            _viewModel.DisposeObject(currentRenderedItem.View);
            _viewModel.DisposeObject(currentRenderedItem.ViewModel);
        }

        /// <summary>
        /// Places a reused prior item at indexOfNextLayoutItem. Without a current tab, a page
        /// leaves its old tab and starts a new one. With a current tab, a page that is not in it
        /// moves into it at the current tab index, and a page already in it is left where it is.
        /// </summary>
        protected override void AdjustItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, ref int indexOfNextLayoutItem)
        {
            if (currentRenderedItem.RenderedAsType == MenuStyleT.Page)
            {
                if (_currentTab == null)
                {
                    if (!RemoveCurrentPageFromTab(currentRenderedItem))
                    {
                        // A view that is not a FrameworkElement is skipped, and neither index
                        // advances.
                        return;
                    }

                    _currentIndexInCurrentTab = 0;

                    if (!RenderPageInNewTab(currentRenderedItem, indexOfNextLayoutItem))
                    {
                        // If no tab could be created the page stays detached, and neither index
                        // advances.
                        return;
                    }
                }
                else
                {
                    if (!_currentTab.Contains(currentRenderedItem.View))
                    {
                        if (!RemoveCurrentPageFromTab(currentRenderedItem))
                        {
                            return;
                        }

                        _currentTab.Insert(_currentIndexInCurrentTab, currentRenderedItem.View);
                    }
                }

                // The tab takes one panel slot, so the panel index advances only for the tab's
                // first page, while the tab index advances for each page. For example, with an
                // adopted tab holding A and B, placing A moves the panel index from 7 to 8, and
                // placing B leaves it at 8.
                if (_currentIndexInCurrentTab == 0)
                {
                    indexOfNextLayoutItem++;
                }
                _currentIndexInCurrentTab++;
            }
            else
            {
                // A non-page ends the tab run. Its view is inserted only if it is not already a
                // child of the panel, and the index advances either way.
                _currentTab = null;
                _currentIndexInCurrentTab = 0;

                if (!_panel.Children.Contains(currentRenderedItem.View))
                {
                    _panel.Children.Insert(indexOfNextLayoutItem, currentRenderedItem.View);
                }
                indexOfNextLayoutItem++;
            }
        }

        /// <summary>
        /// The caller resets _currentIndexInCurrentTab to 0 beforehand, so the page becomes the
        /// tab's first. The panel index is not advanced here; the caller does that when it sees the
        /// tab index still at 0.
        /// </summary>
        private bool RenderPageInNewTab(RenderedItem currentRenderedItem, int indexOfNextLayoutItem)
        {
            _currentTab = CreateTabView();

                if (_currentTab == null)
                {
                    return false;
                }

            if (!(_currentTab is FrameworkElement tabView))
            {
                return false;
            }

            _renderedTabs.Add(_currentTab);

            _panel.Children.Insert(indexOfNextLayoutItem, tabView);
            _currentTab.Insert(_currentIndexInCurrentTab, currentRenderedItem.View);
            return true;
        }

        /// <summary>
        /// Returns false only when the view is not a FrameworkElement. A view with no tab parent,
        /// or not listed in that tab, counts as success with nothing changed. A tab left empty is
        /// taken out of the panel, but _currentTab is not touched here.
        /// </summary>
        private bool RemoveCurrentPageFromTab(RenderedItem currentRenderedItem)
        {
            if (!(currentRenderedItem.View is FrameworkElement pageToRemove))
            {
                return false;
            }

            if (pageToRemove.Parent is ITabView tabView)
            {
                if (tabView.Contains(pageToRemove))
                {
                    tabView.Remove(pageToRemove);

                    if (tabView.Count <= 0)
                    {
                        RemoveTabViewFromPanel(tabView);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The tab comes from the view model, built with the current layout settings. Integrated
        /// tabs are subscribed so that their column changes remeasure the panel;
        /// RemoveTabViewFromPanel undoes this.
        /// </summary>
        private ITabView CreateTabView()
        {
            var newTab = _viewModel.CreateTabView(_viewModel.LayoutSettings);

            if (newTab == null)
            {
                return null;
            }

            if (newTab is IIntegratedUidLayout integratedUidSubPanel)
            {
                integratedUidSubPanel.ColumnCountChanged += ColumnCountOfIntegratedUidChanged;
            }
            return newTab;
        }

        /// <summary>
        /// The cast assumes a FrameworkElement; tabs created in this class are checked for that
        /// before they are inserted.
        /// </summary>
        private void RemoveTabViewFromPanel(ITabView tabView)
        {
            _panel.Children.Remove((FrameworkElement)tabView);

            if (tabView is IIntegratedUidLayout integratedUidSubPanel)
            {
                integratedUidSubPanel.ColumnCountChanged -= ColumnCountOfIntegratedUidChanged;
            }
        }

        /// <summary>
        /// The remeasure is queued on the panel's dispatcher with BeginInvoke instead of running
        /// inside the handler. When the sender is a UidPanel2 inside an integrated layout, the
        /// enclosing layout is marked as rendered instead of the sender; otherwise an integrated
        /// sender marks itself.
        /// </summary>
        void ColumnCountOfIntegratedUidChanged(object sender, EventArgs e)
        {
            _panel.Dispatcher.BeginInvoke(new Action(() => _panel.InvalidateMeasure()));

            if (sender is UidPanel2 uidPanel)
            {
                if (uidPanel.Parent is IIntegratedUidLayout integratedUidPanel)
                {
                    integratedUidPanel.IsControlRendered = true;
                    return;
                }
            }
            if (sender is IIntegratedUidLayout integratedUidLayout)
            {
                integratedUidLayout.IsControlRendered = true;
            }
        }
        #endregion
    }
}
