using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// The view of a whole menu layout (a window, a dialog, the menu shown beside the root menu): a
    /// scroll viewer around a stack panel holding the layout's panel (UidPanel2 when the column
    /// widths are optimized, UidPanel otherwise), filled on each layout update of the view model.
    /// </summary>
    internal sealed class UidLayoutView : ScrollViewer, IDisposable
    {
        private readonly IMenuLayoutViewModel _viewModel;
        private readonly UidPanel _uidPanel;
        private readonly UidPanel2 _uidPanel2;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private EventHandler _layoutUpdatedEventHandler;
        private bool _disposed;

        public UidLayoutView(IMenuLayoutViewModel viewModel)
        {
            _viewModel = viewModel;
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;
            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            DataContext = viewModel;

            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            SetBinding(IsEnabledProperty, nameof(ILayoutViewModelBase.IsEnabled));

            var stackPanel = new StackPanel();
            var layoutSettings = viewModel.LayoutSettings;
            if (layoutSettings.LayoutType == LayoutType.COLUMNWIDTH_OPTIMIZED)
            {
                _uidPanel2 = new UidPanel2(layoutSettings);
                stackPanel.Children.Add(_uidPanel2);
            }
            else
            {
                _uidPanel = new UidPanel(layoutSettings);
                stackPanel.Children.Add(_uidPanel);
            }

            Content = stackPanel;
        }

        /// <summary>True once the first layout update has been rendered; later updates keep the measured widths.</summary>
        public bool IsAlreadyRendered { get; private set; }

        private void ProcessLayoutUpdate()
        {
            // A null layout means a stale asynchronous notification; after disposal there is no
            // panel to fill.
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }

            if (_uidPanel == null)
            {
                _renderedItems = new LayoutUpdateHandler2(_uidPanel2, _viewModel, _renderedItems).Execute();
            }
            else
            {
                _renderedItems = new LayoutUpdateHandler(_uidPanel, _viewModel, _renderedItems).Execute();
            }

            IsAlreadyRendered = true;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (_layoutUpdatedEventHandler != null)
            {
                _viewModel.LayoutUpdated -= _layoutUpdatedEventHandler;
                _layoutUpdatedEventHandler = null;
            }

            _uidPanel?.Children.Clear();
            _uidPanel2?.Children.Clear();

            var renderedItems = _renderedItems;
            _renderedItems = null;
            foreach (var renderedItem in renderedItems ?? new LayoutUpdateHandlerBase.RenderedItem[0])
            {
                _viewModel.DisposeObject(renderedItem.View);
                _viewModel.DisposeObject(renderedItem.ViewModel);
            }
        }
    }
}
