/*
 * Shows a view model as a menu item whose header is the bound label, cut off with an ellipsis at
 * 150 pixels, and whose tooltip shows the view model itself. When the view model is also an
 * IInLayoutMenuViewModel, each LayoutUpdated event rebuilds the submenu through an
 * InLayoutMenuUpdateHandler, and the returned items are kept for the next run. Otherwise the item
 * never rebuilds, and only click notification applies.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;

using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// Implements the tree item view for items visible in the menu's layout.
    /// </summary>
    internal sealed class InLayoutMenuItemView : MenuItem
    {
        private readonly IMenuItemViewModel _viewModel;
        private readonly IInLayoutMenuViewModel _inLayoutMenuItemViewModel;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;

        public InLayoutMenuItemView(IMenuItemViewModel viewModel)
        {
            SetResourceReference(StyleProperty, typeof(MenuItem));
            _viewModel = viewModel;
            // This is null when the view model lacks the in-layout interface. ProcessLayoutUpdate
            // is reached only through the subscription below, so it never sees the null.
            _inLayoutMenuItemViewModel = viewModel as IInLayoutMenuViewModel;

            if (_inLayoutMenuItemViewModel != null)
            {
                _inLayoutMenuItemViewModel.LayoutUpdated += (sender, args) => ProcessLayoutUpdate();
                _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            }

            DataContext = viewModel;
            var header = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.NoWrap,
                MaxWidth = 150,
            };
            header.SetBinding(TextBlock.TextProperty, "Label");
            this.SetBinding(VisibilityProperty, "Visibility");
            this.SetBinding(IsEnabledProperty, "IsEnabled");
            Header = header;

            var toolTip = new CustomToolTip();
            toolTip.SetBinding(System.Windows.Controls.ToolTip.ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(this, toolTip);
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        private void ProcessLayoutUpdate()
        {
            if (_inLayoutMenuItemViewModel.CurrentLayout == null)
            {
                // A null layout ends the call without touching the existing items.
                return; // Roll back redundant layout updates in case of remaining asynchronous UI notifications.
            }

            // Only the Menu kind gets child items; any other kind drops all items and resets the
            // rendered set to empty.
            if (_inLayoutMenuItemViewModel.MenuItemKind == MenuItemKind.Menu)
            {
                var layoutUpdateHandler = new InLayoutMenuUpdateHandler(
                    this,
                    _inLayoutMenuItemViewModel,
                    _renderedItems);
                _renderedItems = layoutUpdateHandler.Execute();
            }
            else
            {
                Items.Clear();
                _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            }
        }

        protected override void OnClick()
        {
            // The view model is told of the selection before the base click raises Click and runs
            // any attached command.
            _viewModel.ItemSelected();
            base.OnClick();
        }
    }
}
