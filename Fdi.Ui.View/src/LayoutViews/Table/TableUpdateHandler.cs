/*
 * Brings a TableItemView's child items in line with the table view model's current layout for one
 * layout update. Execute pairs new layout items with items rendered before and creates child views
 * for unmatched ones. It updates matched ones in place. The base class's UpdateLayout then walks
 * both sequences through the overrides here, which insert, keep or remove views in the tree item's
 * Items. The returned items become the prior list for the next handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.View.LayoutViews.Table
{
    internal class TableUpdateHandler : LayoutUpdateHandlerBase
    {
        public TableUpdateHandler(TableItemView tableItemView, ViewModel.ITableViewModel viewModel,
            IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
        {
            _tableItemView = tableItemView;
            _viewModel = viewModel;
            _itemsRenderedInPriorLayoutUpdates = itemsRenderedInPriorLayoutUpdates;

            _layoutItemsToRenderEnumerator = null; /* Initialization will happen in Execute */
            _itemsRenderedInPriorLayoutUpdatesEnumerator = null; /* Initialization will happen in Execute */
        }

        internal RenderedItem[] Execute()
        {
            // Matching runs against the prior items given to the constructor; a layout item with
            // no match gets a null MatchingRenderedItem.
            var newLayoutItemsAndMatchingRenderedItems = MatchNewLayoutItemsAndRenderedItems(
                _viewModel.CurrentLayout, _itemsRenderedInPriorLayoutUpdates);

            AddOrUpdateChildMenuItems(newLayoutItemsAndMatchingRenderedItems);

            // Must come after AddOrUpdateChildMenuItems, which creates the list this enumerator
            // walks.
            _layoutItemsToRenderEnumerator = _layoutItemsToRender.GetEnumerator();
            _itemsRenderedInPriorLayoutUpdatesEnumerator = _itemsRenderedInPriorLayoutUpdates.GetEnumerator();

            UpdateLayout();

            // Every item in the render list is returned in layout order, reused ones included.
            return _layoutItemsToRender.Select(layoutItem => new RenderedItem(layoutItem)).ToArray();
        }

        protected override bool IsLayoutItemValid(object newLayoutItem)
        {
            return _viewModel.IsLayoutItemValid(newLayoutItem);
        }

        private void AddOrUpdateChildMenuItems(IEnumerable<LayoutUpdateItem> newLayoutItemsAndMatchingRenderedItems)
        {
            _layoutItemsToRender = new List<LayoutItemToRender>();
            foreach (var layoutUpdateItem in newLayoutItemsAndMatchingRenderedItems)
            {
                // The null-conditional chain also skips a null update item or a null layout item,
                // since both yield null text.
                if(string.IsNullOrEmpty(layoutUpdateItem?.NewLayoutItem?.ToString())) continue; //Do not add empty menu LayoutItems
                
                if (layoutUpdateItem.MatchingRenderedItem == null)
                {
                    AddNewChildLayoutItem(layoutUpdateItem);
                }
                else
                {
                    UpdateExistingChildLayoutItem(layoutUpdateItem);
                }
            }
        }

        private void AddNewChildLayoutItem(LayoutUpdateItem layoutUpdateItem)
        {
            if (layoutUpdateItem.NewLayoutItem == null)
            {
                return;
            }

            var nodePathOfLayoutItem = NodePathOfLayoutItem(layoutUpdateItem.NewLayoutItem);

            // The view model decides whether this layout item may appear in a table menu; when no
            // view comes back, the item is left out of the render list.
            _viewModel.CreateChildViewModelAndView(layoutUpdateItem.NewLayoutItem, out var viewModel, out var view);
            if (view != null)
            {
                var viewmodel = viewModel as ViewModel.ViewModelBase;
                var layoutItemToRender = new LayoutItemToRender(nodePathOfLayoutItem, MenuStyleT.Table, layoutUpdateItem.MatchingRenderedItem, viewmodel, view);
                _layoutItemsToRender.Add(layoutItemToRender);
            }
            else
            {
                // No view model means the item type is not allowed here and is logged as a
                // warning; a view model without a view is logged as an error.
                if (viewModel == null)
                {
                    _viewModel.Trace(Frame.TraceEventTypes.Warning, $"The layout item {layoutUpdateItem.NewLayoutItem.GetType()} is not allowed in current menu(of style TABLE)");
                }
                else
                {
                    _viewModel.Trace(Frame.TraceEventTypes.Error, $"Unexpected error occured while creating view for: {layoutUpdateItem.NewLayoutItem.GetType()}");
                }
            }
        }

        private void UpdateExistingChildLayoutItem(LayoutUpdateItem layoutUpdateItem)
        {
            var newLayoutItem = layoutUpdateItem.NewLayoutItem;
            var nodePathOfLayoutItem = NodePathOfLayoutItem(newLayoutItem);

            var viewModel = layoutUpdateItem.MatchingRenderedItem.ViewModel;
            var view = layoutUpdateItem.MatchingRenderedItem.View;
            // The reused view model takes the new layout item and raises its own LayoutUpdated, so
            // views listening to it, such as a nested TableItemView, can re-render.
            viewModel?.UpdateLayoutAndRaiseLayoutUpdatedEvent(newLayoutItem);
            _layoutItemsToRender.Add(new LayoutItemToRender(nodePathOfLayoutItem,
                layoutUpdateItem.RenderableType, layoutUpdateItem.MatchingRenderedItem, viewModel, view));
        }

        protected override LayoutItemToRender GetNextLayoutItemToRender()
        {
            // Null marks the end of the sequence.
            return _layoutItemsToRenderEnumerator.MoveNext() ? _layoutItemsToRenderEnumerator.Current : null;
        }

        protected override RenderedItem GetNextItemRenderedInPriorLayoutUpdates()
        {
            return _itemsRenderedInPriorLayoutUpdatesEnumerator.MoveNext() ? _itemsRenderedInPriorLayoutUpdatesEnumerator.Current : null;
        }

        protected override void RenderItem(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem)
        {
            // An existing view is removed first so it is never in Items twice, then inserted at
            // the current position. For example, index 2 puts it third and the next item goes to
            // 3.
            if (_tableItemView.Items.Contains(currentLayoutItem.View))
            {
                _tableItemView.Items.Remove(currentLayoutItem.View);
            }
            _tableItemView.Items.Insert(indexOfNextLayoutItem, currentLayoutItem.View);
            ++indexOfNextLayoutItem;
        }

        protected override void RemoveItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, bool disposeViewModelAndView)
        {
            // The view always leaves the tree; the view model is handed back to the table view
            // model only when disposeViewModelAndView is set.
            _tableItemView.Items.Remove(currentRenderedItem.View);
            if (!disposeViewModelAndView)
            {
                return;
            }
            _viewModel.RemoveChildViewModel(currentRenderedItem.ViewModel);
        }

        protected override void AdjustItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, ref int indexOfNextLayoutItem)
        {
            // A kept view already in Items stays where it is; one missing from Items, for instance
            // after a collapse cleared it, is inserted at the current position. The index advances
            // in both cases.
            if (!_tableItemView.Items.Contains(currentRenderedItem.View))
            {
                _tableItemView.Items.Insert(indexOfNextLayoutItem, currentRenderedItem.View);
            }
            ++indexOfNextLayoutItem;
        }

        private readonly ViewModel.ITableViewModel _viewModel;
        private readonly IEnumerable<RenderedItem> _itemsRenderedInPriorLayoutUpdates;
        private readonly TableItemView _tableItemView;

        private List<LayoutItemToRender> _layoutItemsToRender;
        private IEnumerator<LayoutItemToRender> _layoutItemsToRenderEnumerator;
        private IEnumerator<RenderedItem> _itemsRenderedInPriorLayoutUpdatesEnumerator;
    }
}
