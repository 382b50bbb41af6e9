using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// A menu shown inside a layout: a menu bar with one InLayoutMenuItemView per item of the menu,
    /// filled on each layout update of the in-layout menu view model.
    /// </summary>
    internal sealed class InLayoutMenuView : Menu, IDisposable
    {
        private readonly IInLayoutMenuViewModel _viewModel;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private EventHandler _layoutUpdatedEventHandler;
        private bool _disposed;

        public InLayoutMenuView(IInLayoutMenuViewModel viewModel)
        {
            SetResourceReference(StyleProperty, typeof(Menu));
            _viewModel = viewModel;
            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;
            DataContext = viewModel;
            SetBinding(VisibilityProperty, nameof(ILayoutViewModelBase.Visibility));
            SetBinding(IsEnabledProperty, nameof(ILayoutViewModelBase.IsEnabled));
        }

        private void ProcessLayoutUpdate()
        {
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }

            _renderedItems = new InLayoutMenuUpdateHandler(this, _viewModel, _renderedItems).Execute();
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
