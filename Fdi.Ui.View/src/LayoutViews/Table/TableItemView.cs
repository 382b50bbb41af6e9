/*
 * Tree item that shows one table-menu view model and, for parameter groups, loads its children
 * only while expanded. Expanding asks the view model to activate the menu. On success, the
 * completion callback marks the item active and renders the current layout through
 * TableUpdateHandler; the returned items are kept for reuse. Later LayoutUpdated events re-render
 * while the menu is active. Collapsing or Dispose clears the children and disposes their views and
 * view models through this item's view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fdi.Ui.View.LayoutViews.Table
{
    public class TableItemView : TreeViewItem, IDisposable
    {
        #region Constructors

        static TableItemView()
        {
            // Points the default style key at this type, so the theme's TableItemView style
            // applies instead of the TreeViewItem one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TableItemView), new FrameworkPropertyMetadata(typeof(TableItemView)));
        }

        /// <summary>
        /// Container created by GetContainerForItemOverride; _viewModel stays null and no handlers
        /// are attached.
        /// </summary>
        internal TableItemView() { }

        public TableItemView(ViewModel.IViewModelBase viewModel)
        {
            // A null view model yields an item with no header, handlers or bindings.
            if (viewModel == null)
            {
                return;
            }
            _viewModel = viewModel;
            // Each layout update re-renders first, then may expand the item on the first pass,
            // which in turn starts menu activation.
            viewModel.LayoutUpdated += (sender, args) =>
            {
                ProcessLayoutUpdate();
                ExpandTableItemViewIfRequired();
            };

            _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];

            // Header holds the view model itself, leaving its appearance to the header template.
            Header = viewModel;

            var visibilityBinding = new Binding
            {
                Source = viewModel,
                Path = new PropertyPath($"{nameof(ViewModel.ILayoutViewModelBase.Visibility)}"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged // direct update helps resolving painting issue for visibility in 'DATA' menu
            };
            SetBinding(VisibilityProperty, visibilityBinding);
            UpdateUiOnMenuItemKindChange();
        }

        #endregion

        private void ExpandTableItemViewIfRequired()
        {
            // Expands at most once, on the first layout update, and only for table view models
            // that ask for it; later updates leave IsExpanded alone.
            if (_viewModel is ViewModel.ITableViewModel tableViewModel && tableViewModel.ActivateMenuOnInitialLayoutUpdateProcess && !_initialLayoutUpdateProcessed)
            {
                IsExpanded = true;
                _initialLayoutUpdateProcessed = true;
            }
        }

        private void UpdateUiOnMenuItemKindChange()
        {
            var table = _viewModel as ViewModel.IMenuItemViewModel;
            if (table != null)
            {
                table.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(table.MenuItemKind))
                    {
                        // Assigning the same object would not count as a property change, so
                        // clearing it first forces the header to be rebuilt for the new kind.
                        Header = null;
                        Header = table;
                    }
                };
            }
        }

        int _level = -1;
        public int Level
        {
            get
            {
                // -1 marks the level as not yet computed. A top-level item gets 0 and each nested
                // item its parent's level plus one, e.g. 2 for a grandchild. The value is cached
                // after the first read.
                if (_level == -1)
                {
                    var parent = ItemsControl.ItemsControlFromItemContainer(this) as TableItemView;
                    _level = (parent != null) ? parent.Level + 1 : 0;
                }
                return _level;
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TableItemView);
        }

        private void ProcessLayoutUpdate()
        {
            var tableViewModel = _viewModel as ViewModel.ITableViewModel;
            // Parameter groups render only after menu activation succeeded and while a layout
            // exists; any other kind of item shows no children.
            if (tableViewModel != null && tableViewModel.MenuItemKind == ViewModel.MenuItemKind.ParameterGroup)
            {
                if (_isMenuActivated)
                {
                    if (tableViewModel.CurrentLayout == null) return;
                    // Collapse sets the field to null, so a re-expanded group starts from an empty
                    // prior list.
                    _renderedItems ??= new LayoutUpdateHandlerBase.RenderedItem[0];
                    var layoutUpdateHandler = new TableUpdateHandler(this, tableViewModel, _renderedItems);
                    _renderedItems = layoutUpdateHandler.Execute();
                }
            }
            else
            {
                Items.Clear();
                _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TableItemView();
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            var tableViewModel = _viewModel as ViewModel.ITableViewModel;
            if (tableViewModel is not null && tableViewModel.MenuItemKind == ViewModel.MenuItemKind.ParameterGroup)
            {
                // Children are not rendered here; they appear only once the activation callback
                // reports success.
                tableViewModel.ActivateMenu(OnMenuActivationCompletion);
            }
        }

        private void OnMenuActivationCompletion(bool succeded)
        {
            if (succeded)
            {
                _isMenuActivated = true;
                ProcessLayoutUpdate();
            }
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            if (_viewModel is ViewModel.ITableViewModel tableViewModel && tableViewModel.MenuItemKind == ViewModel.MenuItemKind.ParameterGroup)
            {
                // Cleared before deactivating, so layout updates arriving afterwards do not render
                // into the collapsed group.
                _isMenuActivated = false;
                tableViewModel.DeactivateMenu();
            }
            // Children are dropped and disposed on every collapse, so each expansion builds them
            // again.
            DisposeChildren();
            _renderedItems = null;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            DisposeChildren();
            _renderedItems = null;
        }

        private void DisposeChildren()
        {
            Items.Clear();
            // Null after an earlier collapse or Dispose, in which case only Items is cleared.
            if (_renderedItems?.Any() == true)
            {
                foreach (var item in _renderedItems)
                {
                    _viewModel.DisposeObject(item.View);
                    _viewModel.DisposeObject(item.ViewModel);
                }
            }
        }

        #region Private fields

        private readonly ViewModel.IViewModelBase _viewModel;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;
        private bool _isMenuActivated;
        private bool _disposed;
        private bool _initialLayoutUpdateProcessed;

        #endregion Private fields
    }
}
