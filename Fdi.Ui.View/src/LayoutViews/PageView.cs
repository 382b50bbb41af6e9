/*
 * Hosts one page view model as a tab. The tab's body is one of two column panels, chosen by layout
 * type. The view model's LayoutUpdated event drives ProcessLayoutUpdate, which passes the items
 * rendered last time to a layout update handler and keeps what it returns for the next round.
 * Changes to Visibility or Access show or hide the tab, hide the whole tab control when no page is
 * visible, and move the selection away from a page that became hidden. After Dispose, selection
 * changes and layout updates no longer reach the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// Tab page for one page view model; content is a UidPanel or, for LayoutType.COLUMNWIDTH_OPTIMIZED, a
    /// UidPanel2, never both, so exactly one of the two panel fields is non-null.
    /// </summary>
    internal sealed class PageView : TabItem, IDisposable
    {
        #region Private fileds

        /// <summary>
        /// Also set as DataContext, so the header, tooltip and IsEnabled bindings resolve against
        /// it.
        /// </summary>
        private readonly IPageViewModel _viewModel;
        private readonly UidPanel _uidPanel;
        private readonly UidPanel2 _uidPanel2;
        /// <summary>
        /// Items produced by the last layout update. It starts empty and is handed to each new
        /// handler so existing views can be reused. It becomes null on dispose.
        /// </summary>
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        /// <summary>
        /// Kept so the very same delegate can be removed from LayoutUpdated in Dispose; a new
        /// lambda would not match it.
        /// </summary>
        private EventHandler _layoutUpdatedEventHandler;
        private bool _disposed;

        #endregion

        #region Constructor

        public PageView(IPageViewModel viewModel)
        {
            // Implicit styles only match the exact type, so the resource keyed by TabItem is
            // pulled in explicitly for this subclass.
            SetResourceReference(StyleProperty, typeof(TabItem));
            _viewModel = viewModel;
            _layoutUpdatedEventHandler = (sender, args) => ProcessLayoutUpdate();
            viewModel.LayoutUpdated += _layoutUpdatedEventHandler;
            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            DataContext = viewModel;

            var headerTextBlock = new TextBlock
            {
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };

            // The path is resolved on the DataContext, the page view model, so the header shows
            // its Label.
            headerTextBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(IParameterViewModelBase.Label)));

            var customToolTip = new CustomToolTip();
            // A Source with no path makes the tooltip content the page view model itself.
            customToolTip.SetBinding(ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(headerTextBlock, customToolTip);
            // Keeps the tooltip working while the tab is disabled through the IsEnabled binding
            // below.
            headerTextBlock.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            Header = headerTextBlock;

            SetBinding(IsEnabledProperty, nameof(ILayoutViewModelBase.IsEnabled));
            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            var layoutSettings = viewModel.LayoutSettings;
            // Only COLUMNWIDTH_OPTIMIZED selects UidPanel2; every other layout type falls through
            // to UidPanel.
            if (LayoutType.COLUMNWIDTH_OPTIMIZED == layoutSettings.LayoutType)
            {
                // The width is the minimum column width plus one group-frame margin per unused
                // nesting level. For example, minimum 200, frame space 10, maximum nesting 3 and
                // page nesting 1 give 200 + 10 * 2 = 220.
                _uidPanel2 = new UidPanel2(layoutSettings)
                {
                    ColumnWidth2 = layoutSettings.MinimumColumnWidth + layoutSettings.HorizontalSpaceOfGroupFrame * (layoutSettings.MaximumGroupNesting - viewModel.LayoutContext.GroupNesting)
                };
                Content = _uidPanel2;

                // Returning here leaves _uidPanel null, which the column members and
                // ProcessLayoutUpdate use to tell which panel is active.
                return;
            }
            // Same width formula as the UidPanel2 branch, applied to ColumnWidth instead.
            _uidPanel = new UidPanel(layoutSettings)
            {
                ColumnWidth = layoutSettings.MinimumColumnWidth + layoutSettings.HorizontalSpaceOfGroupFrame * (layoutSettings.MaximumGroupNesting - viewModel.LayoutContext.GroupNesting)
            };
            Content = _uidPanel;
        }

        #endregion

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            // Selection can still change after Dispose; the view model is no longer told about it
            // then.
            if (_disposed)
            {
                return;
            }
            _viewModel.PageSelected();
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            if (_disposed)
            {
                return;
            }
            _viewModel.PageUnselected();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // Set first, so a second call and any later layout update or selection change do
            // nothing.
            _disposed = true;
            
            _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            if (_layoutUpdatedEventHandler != null)
            {
                _viewModel.LayoutUpdated -= _layoutUpdatedEventHandler;
                _layoutUpdatedEventHandler = null;
            }

            // Only one panel exists, so one of these two lines does nothing.
            _uidPanel?.Children.Clear();
            _uidPanel2?.Children.Clear();

            // The field is cleared before the loop. ProcessLayoutUpdate returns early once
            // _disposed is set, so it never sees the null.
            var renderedItems = _renderedItems;
            _renderedItems = null;
            if (renderedItems == null)
            {
                return;
            }

            foreach (var item in renderedItems)
            {
                // Each rendered view and view model is disposed through the page view model rather
                // than directly.
                _viewModel.DisposeObject(item.View);
                _viewModel.DisposeObject(item.ViewModel);
            }
        }

        #region Columns

        /// <summary>
        /// UidPanel.IColumnCount implementation.
        /// </summary>
        internal int ColumnCount => _uidPanel?.ColumnCount ?? _uidPanel2.ColumnCount2;

        /// <summary>
        /// UidPanel.IColumnCount implementation.
        /// </summary>
        internal event EventHandler ColumnCountChanged
        {
            // Both accessors forward to whichever panel was created, so subscribers attach to the
            // live panel's event.
            add
            {
                if (_uidPanel == null)
                {
                    _uidPanel2.ColumnCountChanged += value;
                    return;
                }
                _uidPanel.ColumnCountChanged += value;
            }
            remove
            {
                if (_uidPanel2 == null)
                {
                    _uidPanel.ColumnCountChanged -= value;
                    return;
                }
                _uidPanel2.ColumnCountChanged -= value;
            }
        }

        #endregion

        private void ProcessLayoutUpdate()
        {
            // Nothing is rendered while there is no current layout; the previously rendered items
            // stay as they are.
            if (_viewModel.CurrentLayout == null || _disposed)
            {
                return;
            }
            // Each handler gets the active panel, the view model and the prior items. Its result
            // replaces _renderedItems so the next update can match against it.
            if (_uidPanel == null)
            {
                var layoutUpdateHandler = new LayoutUpdateHandler2(_uidPanel2, _viewModel, _renderedItems);
                _renderedItems = layoutUpdateHandler.Execute();
                return;
            }
            var layoutUpdateHandler2 = new LayoutUpdateHandler(_uidPanel, _viewModel, _renderedItems);
            _renderedItems = layoutUpdateHandler2.Execute();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Visibility and Access changes matter here; Access is compared as a literal
            // string.
            if (e.PropertyName != nameof(ILayoutViewModelBase.Visibility) && e.PropertyName != "Access")
            {
                return;
            }
            // The tab and its panel both follow the view model's Visibility.
            Visibility = _viewModel.Visibility;

            if (_uidPanel == null)
            {
                _uidPanel2.Visibility = _viewModel.Visibility;
            }
            else
            {
                _uidPanel.Visibility = _viewModel.Visibility;
            }

            // if parent is not tab control, return
            if (!(Parent is TabControl tabControl))
            {
                return;
            }

            // Runs before any selection change, so the tab control is hidden as soon as no page is
            // left visible.
            UpdateTabVisibility(tabControl);

            // if this page is selected and it becomes invisible, try to move to 'next' tab page
            if (tabControl.SelectedItem == this && _viewModel.Visibility == Visibility.Hidden && tabControl.Items.Count > 1)
            {
                // Only Hidden triggers this, and only when there is another tab to move to. If no
                // other page is visible, the selection stays where it is.
                var pageToBeSelected = FindNextPageToSelect(tabControl);
                if (pageToBeSelected != null)
                {
                    tabControl.SelectedItem = pageToBeSelected;
                }
            }

            // if this page is visible and current selected page is not, select this page
            if (_viewModel.Visibility == Visibility.Visible)
            {
                // Also taken when this is the only tab, so a single page becomes selected as soon
                // as it turns visible.
                if (!IsSelectedPageVisible(tabControl) || tabControl.Items.Count == 1)
                {
                    tabControl.SelectedItem = this;
                }
            }
        }

        private void UpdateTabVisibility(TabControl tabControl)
        {
            // Any one visible PageView keeps the tab control visible; only PageView items are
            // checked.
            foreach (var pageView in tabControl.Items.OfType<PageView>())
            {
                if (pageView.DataContext is IPageViewModel pageViewModel && pageViewModel.Visibility == Visibility.Visible)
                {
                    tabControl.Visibility = Visibility.Visible;
                    return;
                }
            }
            tabControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Tab page that becomes invisible, should be selected to a "next"     
        /// tab page. "Next" is calculated as followed:
        /// - The following items 'wrap' around. It starts after this page and
        ///   end before this page in the items collections. 
        ///   Example: given, 3 pages, 0, 1 and 2	-> then "next" of 1 is 2
        ///                                          and "next" of 2 is 0 and
        ///                                          "next" of 0 is 1.
        /// - "Next" page is always visible.
        /// </summary>
        private PageView FindNextPageToSelect(TabControl tabControl)
        {
            // With four pages and this page at index 1, the candidates are pages 2 and 3 followed
            // by page 0, and the first visible one wins. The result is null when none is visible.
            var myIndex = tabControl.Items.IndexOf(this);

            var before = tabControl.Items.OfType<PageView>()
                .Take(myIndex);

            return // [3..count] + [1..2]
                (tabControl.Items.OfType<PageView>().Skip(myIndex + 1).Concat(before))
                .FirstOrDefault(x =>
                {
                    return x.DataContext is IPageViewModel pvm && pvm.Visibility == Visibility.Visible;
                });
        }

        /// <summary>
        /// Determines whether the selected page is visible or not.
        /// </summary>
        private bool IsSelectedPageVisible(TabControl tabControl)
        {
            // False when nothing is selected, when the selection is not a PageView, or when its
            // DataContext is not a page view model.
            var selected = tabControl.SelectedItem as PageView;
            if(selected is null)
            {
                return false;
            }
            if(selected.DataContext is IPageViewModel pvm)
            {
                return pvm.Visibility == Visibility.Visible;
            }
            return false;
        }
    }
}
