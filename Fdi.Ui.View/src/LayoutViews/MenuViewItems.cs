using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// What the root menu tree and the menu bar in a layout share: the control shows the menu view model, its items
    /// are brought to each layout update of the view model by the menu's update handler, and Dispose removes the items
    /// and releases their views.
    /// </summary>
    internal sealed class MenuViewItems : IDisposable
    {
        private readonly ItemsControl _menuView;
        private readonly ILayoutViewModelBase _viewModel;
        private readonly Func<IEnumerable<LayoutUpdateHandlerBase.RenderedItem>, LayoutUpdateHandlerBase.RenderedItem[]> _updateItems;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private bool _disposed;

        public MenuViewItems(ItemsControl menuView, ILayoutViewModelBase viewModel,
            Func<IEnumerable<LayoutUpdateHandlerBase.RenderedItem>, LayoutUpdateHandlerBase.RenderedItem[]> updateItems)
        {
            _menuView = menuView;
            _viewModel = viewModel;
            _updateItems = updateItems;
            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            viewModel.LayoutUpdated += OnLayoutUpdated;
            menuView.DataContext = viewModel;
            menuView.SetBinding(UIElement.VisibilityProperty, nameof(ILayoutViewModelBase.Visibility));
        }

        private void OnLayoutUpdated(object sender, EventArgs args)
        {
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }

            _renderedItems = _updateItems(_renderedItems);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _viewModel.LayoutUpdated -= OnLayoutUpdated;
            _menuView.Items.Clear();
            foreach (var renderedItem in _renderedItems)
            {
                _viewModel.DisposeObject(renderedItem.View);
            }

            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
        }
    }
}
