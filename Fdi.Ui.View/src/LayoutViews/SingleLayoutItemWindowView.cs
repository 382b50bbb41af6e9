/*
 * Shows a single layout item inside a scroll viewer, placed on one of two panel kinds chosen from
 * the layout type. Methods test _uidPanel for null to reach the panel that exists. The constructor
 * creates the item's view through the view model, adds it to the panel and gives it size hints
 * from the layout item. Each later LayoutUpdated event reapplies those hints to the same view, and
 * Dispose unsubscribes and clears the panel's children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

using Fdi.Frame;
using Fdi.Ui.ViewModel;
using Fdi.Ui.View.Controls;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.View.LayoutViews
{
    internal class SingleLayoutItemWindowView : ScrollViewer, IDisposable
    {
        private readonly ISingleLayoutItemWindowViewModel _viewModel;
        private readonly FrameworkElement _singleLayoutItemView;
        private readonly UidPanel _uidPanel;
        private readonly UidPanel2 _uidPanel2;
        private EventHandler _layoutUpdatedEventHandler;
        private bool _disposed;

        public SingleLayoutItemWindowView(ISingleLayoutItemWindowViewModel viewModel)
        {
            _viewModel = viewModel;
            SetResourceReference(StyleProperty, typeof(ScrollViewer));
            VerticalScrollBarVisibility = HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;

            var layoutSettings = viewModel.LayoutSettings;
            this.Padding = new Thickness(0, _viewModel.LayoutSettings.GapBetweenColumnItems, 0, 0);
            this.SetBinding(IsEnabledProperty, "IsEnabled");

         // The column width uses the full MaximumGroupNesting with nothing subtracted.
         // MinimumColumnWidth 200, HorizontalSpaceOfGroupFrame 10 and MaximumGroupNesting 3 give
         // 200 + 10 * 3 = 230.
         if (_viewModel.LayoutSettings.LayoutType == LayoutType.COLUMNWIDTH_OPTIMIZED)
            {
                _uidPanel2 = new UidPanel2(layoutSettings)
                {
                    ColumnWidth2 = layoutSettings.MinimumColumnWidth +
                              layoutSettings.HorizontalSpaceOfGroupFrame * layoutSettings.MaximumGroupNesting,
                    ShowGutterOnEdges2 = true
                };
                _uidPanel2.HorizontalAlignment = layoutSettings.CanvasAlignment;
                Content = _uidPanel2;
                ClipToBounds = true;
                // The returned scope suppresses the panel's layouting while the view is created
                // and added. The suppression ends on leaving the block, including through the
                // early return.
                using (_uidPanel2.SuppressLayouting())
                {
                    _singleLayoutItemView = _viewModel.CreateLayoutItemView();
                    // If no view is created, a warning is traced and the constructor returns. This
                    // happens before the size hints are set and before LayoutUpdated is
                    // subscribed, so no later update reaches this view.
                    if (_singleLayoutItemView == null)
                    {
                        _viewModel.Trace(TraceEventTypes.Warning, "Failed to create view for menu item " + _viewModel.NodePath);
                        return;
                    }
                    _uidPanel2.Children.Add(_singleLayoutItemView);
                }
                // Size hints are applied after the suppression scope has ended.
                SetUidSizes(_singleLayoutItemView, _viewModel.LayoutItem);
            }
            else
            {
                _uidPanel = new UidPanel(layoutSettings)
                {
                    ColumnWidth = layoutSettings.MinimumColumnWidth +
                              layoutSettings.HorizontalSpaceOfGroupFrame * layoutSettings.MaximumGroupNesting,
                    ShowGutterOnEdges = true
                };
                _uidPanel.HorizontalAlignment = layoutSettings.CanvasAlignment;
                Content = _uidPanel;
                ClipToBounds = true;
                using (_uidPanel.SuppressLayouting())
                {
                    _singleLayoutItemView = _viewModel.CreateLayoutItemView();
                    if (_singleLayoutItemView == null)
                    {
                        _viewModel.Trace(TraceEventTypes.Warning, "Failed to create view for menu item " + _viewModel.NodePath);
                        return;
                    }
                    _uidPanel.Children.Add(_singleLayoutItemView);
                }

                SetUidSizes(_singleLayoutItemView, _viewModel.LayoutItem);

           }
            // Subscribed only once the view has been created and sized.
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;
        }

        public void Dispose()
        {
            // Repeated calls return at once. The item view is removed from the panel here but not
            // disposed.
            if (_disposed)
            {
                return;
            }

            if (_layoutUpdatedEventHandler != null)
            {
                _viewModel.LayoutUpdated -= _layoutUpdatedEventHandler;
                _layoutUpdatedEventHandler = null;
            }

            _disposed = true;
            if (_uidPanel == null)
            {
                _uidPanel2.Children.Clear();
            }
            else
            {
                _uidPanel.Children.Clear();
            }
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            // A scroll change remeasures the active panel only when the canvas stretches
            // horizontally.
            if (_viewModel.LayoutSettings.CanvasAlignment == HorizontalAlignment.Stretch)
            if (_uidPanel == null)
            {
                _uidPanel2.InvalidateMeasure();
            }
            else 
            {
                _uidPanel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Reapplies the size hints for the current LayoutItem to the existing view, with the
        /// panel's layouting suppressed during the change.
        /// </summary>
        private void ProcessLayoutUpdate()
        {
            if (_uidPanel == null)
            {
                using (_uidPanel2.SuppressLayouting())
                {
                    SetUidSizes(_singleLayoutItemView, _viewModel.LayoutItem);
                }
            }
            else
            {
                using (_uidPanel.SuppressLayouting())
                {
                    SetUidSizes(_singleLayoutItemView, _viewModel.LayoutItem);
                }
            }
        }

        /// <summary>
        /// Sets the UidPanel width and height attached properties from the item's type, checked in
        /// order. An ImageT gets XXX_SMALLL width when inline and no width otherwise, with no
        /// height. ActionT, PluginT or string get XX_SMALL width and no height. Anything that is
        /// not a UiElementSizeableT gets neither.
        /// </summary>
        private static void SetUidSizes(UIElement view, object newLayoutItem)
        {
            var image = newLayoutItem as ImageT;
            if (image != null)
            {
                UidPanel.SetUidWidth(view, image.Inline ? UidSize.XXX_SMALLL : (UidSize?)null);
                UidPanel.SetUidHeight(view, (UidSize?)null);
                return;
            }
            if (newLayoutItem is ActionT || newLayoutItem is PluginT || newLayoutItem is string)
            {
                UidPanel.SetUidWidth(view, UidSize.XX_SMALL);
                UidPanel.SetUidHeight(view, (UidSize?)null);
                return;
            }
            var item = newLayoutItem as UiElementSizeableT;
            if (item == null)
            {
                UidPanel.SetUidWidth(view, (UidSize?)null);
                UidPanel.SetUidHeight(view, (UidSize?)null);
                return;
            }

            var parameter = item as ParameterT;
            // A parameter showing a bit enumeration list gets XXX_SMALLL height only when the list
            // has exactly one bit item and the label is hidden; otherwise it gets no height. Its
            // width comes from the shared width helper.
            if (parameter != null && parameter.UITemplate != null && parameter.UITemplate.Item is BitEnumerationItemListT)
            {
                UidPanel.SetUidHeight(view,
                    (((BitEnumerationItemListT)parameter.UITemplate.Item).BitEnumerationItem != null &&
                    ((BitEnumerationItemListT)parameter.UITemplate.Item).BitEnumerationItem.Length == 1 &&
                     (!parameter.DisplayLabel) ? UidSize.XXX_SMALLL : (UidSize?)null));
                UidPanel.SetUidWidth(view, LayoutUpdateHandler.UidWidthForSizeableElement(item));
                return;
            }

            // All other sizeable elements take both sizes from the helpers on LayoutUpdateHandler.
            UidPanel.SetUidWidth(view, LayoutUpdateHandler.UidWidthForSizeableElement(item));
            UidPanel.SetUidHeight(view, LayoutUpdateHandler.UidHeightForSizeableElement(item));
        }
    }
}
