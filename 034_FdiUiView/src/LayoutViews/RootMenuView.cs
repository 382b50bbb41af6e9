using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// The device's root menu as a tree: one RootMenuItemView per item of the root menu, filled on
    /// each layout update of the root menu view model. Selecting an item opens it (the item tells its
    /// view model).
    /// </summary>
    internal sealed class RootMenuView : TreeView, IDisposable
    {
        private readonly IRootMenuViewModel _viewModel;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private EventHandler _layoutUpdatedEventHandler;
        private bool _disposed;

        public RootMenuView(IRootMenuViewModel viewModel)
        {
            SetResourceReference(StyleProperty, typeof(TreeView));
            _viewModel = viewModel;
            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;
            DataContext = viewModel;
            SetBinding(VisibilityProperty, nameof(ILayoutViewModelBase.Visibility));
        }

        private void ProcessLayoutUpdate()
        {
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }

            _renderedItems = new RootMenuUpdateHandler(this, _viewModel, _renderedItems).Execute();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _viewModel.LayoutUpdated -= _layoutUpdatedEventHandler;
            Items.Clear();
            foreach (var renderedItem in _renderedItems)
            {
                _viewModel.DisposeObject(renderedItem.View);
            }

            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
        }
    }
}
