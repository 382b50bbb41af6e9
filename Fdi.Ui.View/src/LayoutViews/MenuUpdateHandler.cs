/*
 * Brings a menu's items control in line with the current layout of its view model, for the root
 * menu tree and for menus shown in layouts. Execute pairs the new layout items with the prior
 * items by node path, hands each reused view model its new layout item, and asks the view model
 * for a view model and view for each unpaired item. It then runs the base walk, which calls back
 * into the enumerators and the insert, remove and adjust overrides. The enumerators are set in
 * Execute, so those overrides work only during that call, and the array it returns serves as the
 * prior items of the next update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// Brings the child items of the root menu tree (the tree view and its items) from the prior layout update to the
    /// menu's current layout.
    /// </summary>
    internal sealed class RootMenuUpdateHandler : MenuUpdateHandler
    {
        public RootMenuUpdateHandler(ItemsControl itemsControl, IRootMenuViewModel viewModel, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
            : base(itemsControl, viewModel, viewModel.CreateChildViewModelAndView, viewModel.RemoveChildViewModel, itemsRenderedInPriorLayoutUpdates)
        {
        }
    }

    /// <summary>
    /// Brings the child items of a menu shown in a layout (the menu bar and its items) from the prior layout update to
    /// the menu's current layout.
    /// </summary>
    internal sealed class InLayoutMenuUpdateHandler : MenuUpdateHandler
    {
        public InLayoutMenuUpdateHandler(ItemsControl itemsControl, IInLayoutMenuViewModel viewModel, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
            : base(itemsControl, viewModel, viewModel.CreateChildViewModelAndView, viewModel.RemoveChildViewModel, itemsRenderedInPriorLayoutUpdates)
        {
        }
    }

    /// <summary>
    /// Brings the child items of a menu from the prior layout update to the menu's current layout: reused items keep
    /// their views, new items get a view from the view model, items no longer in the menu are removed and their view
    /// models released.
    /// </summary>
    internal abstract class MenuUpdateHandler : LayoutUpdateHandlerBase
    {
        /// <summary>
        /// Fills in the view model and view for a layout item; a null view means the item is not
        /// shown, and Execute traces a warning for it.
        /// </summary>
        internal delegate void CreateChild(object newLayoutItem, out IMenuItemViewModel viewModel, out UIElement view);

        private readonly ItemsControl _itemsControl;
        private readonly ILayoutViewModelBase _viewModel;
        private readonly CreateChild _createChildViewModelAndView;
        private readonly System.Action<IMenuItemViewModel> _removeChildViewModel;
        /// <summary>
        /// Enumerated twice, once by the matching and once by the walk in UpdateLayout, so it must
        /// yield the same items in the same order both times.
        /// </summary>
        private readonly IEnumerable<RenderedItem> _itemsRenderedInPriorLayoutUpdates;

        private List<LayoutItemToRender> _layoutItemsToRender;
        private IEnumerator<LayoutItemToRender> _layoutItemsToRenderEnumerator;
        private IEnumerator<RenderedItem> _itemsRenderedInPriorLayoutUpdatesEnumerator;

        protected MenuUpdateHandler(ItemsControl itemsControl, ILayoutViewModelBase viewModel, CreateChild createChildViewModelAndView,
            System.Action<IMenuItemViewModel> removeChildViewModel, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
        {
            _itemsControl = itemsControl;
            _viewModel = viewModel;
            _createChildViewModelAndView = createChildViewModelAndView;
            _removeChildViewModel = removeChildViewModel;
            _itemsRenderedInPriorLayoutUpdates = itemsRenderedInPriorLayoutUpdates;
        }

        /// <summary>Returns the items placed, in their order: the prior items of the next update.</summary>
        public RenderedItem[] Execute()
        {
            var newLayoutItemsAndMatchingRenderedItems = MatchNewLayoutItemsAndRenderedItems(
                _viewModel.CurrentLayout, _itemsRenderedInPriorLayoutUpdates);

            _layoutItemsToRender = new List<LayoutItemToRender>();
            foreach (var layoutUpdateItem in newLayoutItemsAndMatchingRenderedItems)
            {
                var nodePath = NodePathOfLayoutItem(layoutUpdateItem.NewLayoutItem);
                if (layoutUpdateItem.MatchingRenderedItem != null)
                {
                    // A reused item keeps its view, its view model and the menu style it was
                    // rendered as.
                    var matchingRenderedItem = layoutUpdateItem.MatchingRenderedItem;
                    matchingRenderedItem.ViewModel?.UpdateLayoutAndRaiseLayoutUpdatedEvent(layoutUpdateItem.NewLayoutItem);
                    _layoutItemsToRender.Add(new LayoutItemToRender(nodePath, layoutUpdateItem.RenderableType, matchingRenderedItem,
                        matchingRenderedItem.ViewModel, matchingRenderedItem.View));
                    continue;
                }

                // An item that gets no view is left out of this update and of the returned array,
                // so the next update creates it anew.
                _createChildViewModelAndView(layoutUpdateItem.NewLayoutItem, out var viewModel, out var view);
                if (view != null)
                {
                    _layoutItemsToRender.Add(new LayoutItemToRender(nodePath, null, null, viewModel, view));
                }
                else
                {
                    _viewModel.Trace(Frame.TraceEventTypes.Warning, "The layout item {0} is not shown in the menu {1}",
                        layoutUpdateItem.NewLayoutItem.GetType(), _viewModel.Label);
                }
            }

            _layoutItemsToRenderEnumerator = _layoutItemsToRender.GetEnumerator();
            _itemsRenderedInPriorLayoutUpdatesEnumerator = _itemsRenderedInPriorLayoutUpdates.GetEnumerator();

            UpdateLayout();

            // In the order the items were placed, which is the order the next update walks as its
            // prior items.
            return _layoutItemsToRender.Select(layoutItem => new RenderedItem(layoutItem)).ToArray();
        }

        protected override bool IsLayoutItemValid(object newLayoutItem)
        {
            return _viewModel.IsLayoutItemValid(newLayoutItem);
        }

        protected override LayoutItemToRender GetNextLayoutItemToRender()
        {
            return _layoutItemsToRenderEnumerator.MoveNext() ? _layoutItemsToRenderEnumerator.Current : null;
        }

        protected override RenderedItem GetNextItemRenderedInPriorLayoutUpdates()
        {
            return _itemsRenderedInPriorLayoutUpdatesEnumerator.MoveNext() ? _itemsRenderedInPriorLayoutUpdatesEnumerator.Current : null;
        }

        protected override void RenderItem(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem)
        {
            // Inserts at the index and then moves past it: with index 2 the view goes to position
            // 2 and the next item goes to 3.
            _itemsControl.Items.Insert(indexOfNextLayoutItem++, currentLayoutItem.View);
        }

        protected override void RemoveItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, bool disposeViewModelAndView)
        {
            // Also runs for a prior item that a later item reuses; its view model is kept then,
            // because its view is put back by AdjustItemRenderedInPriorLayoutUpdate. Only menu
            // item view models are released.
            _itemsControl.Items.Remove(currentRenderedItem.View);
            if (disposeViewModelAndView && currentRenderedItem.ViewModel is IMenuItemViewModel menuItemViewModel)
            {
                _removeChildViewModel(menuItemViewModel);
            }
        }

        protected override void AdjustItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, ref int indexOfNextLayoutItem)
        {
            // A view kept in place is still in Items and only the index moves on; a view taken out
            // when it was passed is put back at the index. With prior A, B and new B, A: A is
            // taken out without release, B stays at 0 and the index becomes 1, then A is inserted
            // at 1.
            if (!_itemsControl.Items.Contains(currentRenderedItem.View))
            {
                _itemsControl.Items.Insert(indexOfNextLayoutItem, currentRenderedItem.View);
            }

            ++indexOfNextLayoutItem;
        }
    }
}
