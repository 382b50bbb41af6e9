/*
 * Shows a view model's layout as a group box: a header with the bound label and a tooltip, and a
 * content panel that holds the child layout items. The constructor picks one of two panel kinds
 * from the layout type and stores it in either _uidPanel or _uidPanel2, leaving the other null.
 * Every later member tests _uidPanel for null to reach the active panel. Each LayoutUpdated event
 * from the view model rebuilds the panel's children through a layout update handler. The items it
 * returns are kept until the next update, or until Dispose unsubscribes and disposes them through
 * the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;

using Fdi.Ui.ViewModel;
using Fdi.Ui.View.Controls;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// A border with an optional header that contains child layout items.
    /// </summary>
    internal sealed class GroupView : GroupBox, IDisposable, IIntegratedUidLayout
    {
        private readonly IMenuLayoutViewModel _viewModel;
        private readonly UidPanel _uidPanel;
        private readonly UidPanel2 _uidPanel2;
        /// <summary>
        /// Items produced by the last layout update. The field starts as an empty array, is
        /// replaced by each handler run and is set to null by Dispose.
        /// </summary>
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private bool _disposed;
        /// <summary>
        /// Kept in a field so Dispose can remove the same delegate from LayoutUpdated.
        /// </summary>
        private EventHandler _layoutUpdatedEventHandler;

        public GroupView(IMenuLayoutViewModel viewModel)
        {
            // Applies the style keyed by GroupBox, which this subclass would not pick up by
            // default.
            SetResourceReference(StyleProperty, typeof(GroupBox));
            _viewModel = viewModel;
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;

            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];

            DataContext = viewModel;

            // Set label as header.
            var header = new TextBlock
            {
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            header.SetBinding(TextBlock.TextProperty, "Label");
            var toolTip = new CustomToolTip();
            // A Binding with only a Source and no path makes the tooltip content the view model
            // itself.
            toolTip.SetBinding(System.Windows.Controls.ToolTip.ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(header, toolTip);
            // Lets the header's tooltip show even when the IsEnabled binding below turns the group
            // off.
            header.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Header = header;

            this.SetBinding(GroupBox.VisibilityProperty, "Visibility");
            this.SetBinding(GroupBox.IsEnabledProperty, "IsEnabled");

            // Initialize content canvas.
            var layoutSettings = viewModel.LayoutSettings;
            // Deeper nesting gives a narrower column. With MinimumColumnWidth 200,
            // HorizontalSpaceOfGroupFrame 10, MaximumGroupNesting 3 and GroupNesting 1, the width
            // is 200 + 10 * 2 = 220; the same formula is used for either panel kind.
            if (viewModel.LayoutSettings.LayoutType == LayoutType.COLUMNWIDTH_OPTIMIZED)
            {
                _uidPanel2 = new UidPanel2(layoutSettings)
                {
                    ColumnWidth2 =
                        layoutSettings.MinimumColumnWidth +
                        layoutSettings.HorizontalSpaceOfGroupFrame * (layoutSettings.MaximumGroupNesting - viewModel.LayoutContext.GroupNesting)
                };
                Content = _uidPanel2;
            }
            else
            {
                _uidPanel = new UidPanel(layoutSettings)
                {
                    ColumnWidth =
                        layoutSettings.MinimumColumnWidth +
                        layoutSettings.HorizontalSpaceOfGroupFrame * (layoutSettings.MaximumGroupNesting - viewModel.LayoutContext.GroupNesting)
                };
                Content = _uidPanel;
            }

            var topPadding = 0.0;
            var bottomPadding = 0.0;
            var desiredHeight = layoutSettings.HeightUnit;
            const double standardHeight = 22.96;
            // Only a HeightUnit above the constant adds padding, split evenly: HeightUnit 30 gives
            // (30 - 22.96) / 2 = 3.52 above and below. Smaller or equal values leave both paddings
            // at 0.
            if (desiredHeight > standardHeight)
            {
                topPadding = bottomPadding = (desiredHeight - standardHeight) / 2;
            }

            Padding = new Thickness(0, topPadding, 0, bottomPadding);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // The flag is set first, so repeated calls return at once and any later LayoutUpdated
            // is ignored by ProcessLayoutUpdate.
            _disposed = true;
            
            if (_layoutUpdatedEventHandler != null)
            {
                _viewModel.LayoutUpdated -= _layoutUpdatedEventHandler;
                _layoutUpdatedEventHandler = null;
            }

            _uidPanel?.Children?.Clear();
            _uidPanel2?.Children?.Clear();

            // The field is cleared before the loop. Each rendered item's view and view model are
            // then handed back to the view model to dispose.
            var renderedItems = _renderedItems;
            _renderedItems = null;
            if (renderedItems == null)
            {
                return;
            }

            foreach (var renderedItem in renderedItems)
            {
                _viewModel.DisposeObject(renderedItem.View);
                _viewModel.DisposeObject(renderedItem.ViewModel);
            }
        }

        private void ProcessLayoutUpdate()
        {
            // Does nothing after Dispose or while the view model has no current layout.
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }
            // The previous items go into the handler and its result becomes the new set, so the
            // next update and Dispose see what the panel currently shows.
            if (_uidPanel == null)
            {
                var clientArea = new LayoutUpdateHandler2(_uidPanel2, _viewModel, _renderedItems);
                _renderedItems = clientArea.Execute();
            }
            else
            {
                var clientArea = new LayoutUpdateHandler(_uidPanel, _viewModel, _renderedItems);
                _renderedItems = clientArea.Execute();
            }
        }

        bool IIntegratedUidLayout.SpanRow => false;
        /// <summary>
        /// Both interface members read from whichever panel the constructor created.
        /// </summary>
        int? IIntegratedUidLayout.ColumnCount => _uidPanel == null ? _uidPanel2.ColumnCount2 : _uidPanel.ColumnCount;

        event EventHandler IIntegratedUidLayout.ColumnCountChanged
        {
            // Subscribers are attached directly to the active panel's event, so they receive its
            // column count changes without this view relaying them.
            add
            {
                if (_uidPanel == null)
                {
                    _uidPanel2.ColumnCountChanged += value;
                }
                else
                {
                    _uidPanel.ColumnCountChanged += value;
                }
            }
            remove
            {
                if (_uidPanel == null)
                {
                    _uidPanel2.ColumnCountChanged -= value;
                }
                else
                {
                    _uidPanel.ColumnCountChanged -= value;
                }
            }
        }

        public bool IsControlRendered { get; set; }
    }
}
