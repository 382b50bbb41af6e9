/*
 * Shows a view model as a tree view item whose header is the view model itself, drawn by one of
 * three data templates chosen from its menu item kind. When the view model is an
 * IRootMenuViewModel, the item binds its visibility and reselects the template whenever
 * MenuItemKind changes. It also rebuilds its child items through a RootMenuUpdateHandler on each
 * LayoutUpdated event. Otherwise it always uses the non-focusable template and only reports
 * selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

using Fdi.Ui.ViewModel;
using Fdi.Frame;
using System.Windows.Media;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// Interaction logic for RootMenuItemView.xaml
    /// </summary>
    public partial class RootMenuItemView : TreeViewItem
    {
        /// <summary>
        /// Identifies the OpenInNewWindowIconImageSource dependency property
        /// </summary>
        public static readonly DependencyProperty OpenInNewWindowIconImageSourceProperty;

        /// <summary>
        /// Gets or sets the image to use for the new window icon.
        /// </summary>
        public System.Windows.Media.ImageSource OpenInNewWindowIconImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(OpenInNewWindowIconImageSourceProperty); }
            set { SetValue(OpenInNewWindowIconImageSourceProperty, value); }
        }

        private readonly IMenuItemViewModel _viewModel;
        private readonly IRootMenuViewModel _rootMenuViewModel;
        private IEnumerable<LayoutUpdateHandlerBase.RenderedItem> _renderedItems;

        /// <summary>
        /// Registers the icon property with a null default. It also points the default style key at
        /// this type, so a theme style keyed by RootMenuItemView is the one applied.
        /// </summary>
        static RootMenuItemView()
        {
            OpenInNewWindowIconImageSourceProperty = DependencyProperty.Register(
                "OpenInNewWindowIconImageSource", typeof(System.Windows.Media.ImageSource),
                typeof(RootMenuItemView), new UIPropertyMetadata(null));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RootMenuItemView), new FrameworkPropertyMetadata(typeof(RootMenuItemView)));
        }

        public RootMenuItemView(IMenuItemViewModel viewModel)
        {
            _viewModel = viewModel;

            _rootMenuViewModel = viewModel as IRootMenuViewModel;
            if (_rootMenuViewModel != null)
            {
                // These handlers are attached only for root menu view models. ProcessLayoutUpdate
                // is reached only through this subscription, so _rootMenuViewModel is never null
                // there.
                _rootMenuViewModel.LayoutUpdated += (sender, args) => ProcessLayoutUpdate();
                _rootMenuViewModel.PropertyChanged += OnViewModelPropertyChanged;
                _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
                this.SetBinding(VisibilityProperty, "Visibility");
            }

            InitializeComponent();

            var menuItemViewModel = _viewModel;
            // Header and DataContext are both the view model, so the chosen template binds
            // directly to its properties.
            Header = menuItemViewModel;
            DataContext = menuItemViewModel;

            HeaderTemplate = SelectTemplate();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of MenuItemKind can change which template SelectTemplate returns.
            if (args.PropertyName == "MenuItemKind")
            {
                HeaderTemplate = SelectTemplate();
            }
        }

        /// <summary>
        /// The Window kind maps to DataTemplateForSubMenusOfStyleWindow and the Menu kind to
        /// DataTemplateForSubMenusOfStyleMenu. Every other kind, or a view model without the root
        /// menu interface, maps to DataTemplateForNonFocusableMenuItems. FindResource throws when a
        /// key is not found, and the as cast yields null for a resource that is not a DataTemplate.
        /// </summary>
        private DataTemplate SelectTemplate()
        {
            if (_rootMenuViewModel != null)
            {
                if (_rootMenuViewModel.MenuItemKind == MenuItemKind.Window)
                {
                    return FindResource("DataTemplateForSubMenusOfStyleWindow") as DataTemplate;
                }
                if (_rootMenuViewModel.MenuItemKind == MenuItemKind.Menu)
                {
                    return FindResource("DataTemplateForSubMenusOfStyleMenu") as DataTemplate;
                }
            }
            return FindResource("DataTemplateForNonFocusableMenuItems") as DataTemplate;
        }

        private void ProcessLayoutUpdate()
        {
            if (_rootMenuViewModel.CurrentLayout == null)
            {
                return; // Roll back redundant layout updates in case of remaining asynchronous UI notifications.
            }

            // Child items exist only for the Menu kind; switching to any other kind clears them
            // and resets the rendered set to empty.
            if (_rootMenuViewModel.MenuItemKind == MenuItemKind.Menu)
            {
                var layoutUpdateHandler = new RootMenuUpdateHandler(
                    this,
                    _rootMenuViewModel,
                    _renderedItems);
                _renderedItems = layoutUpdateHandler.Execute();
            }
            else
            {
                Items.Clear();
                _renderedItems = new LayoutUpdateHandlerBase.RenderedItem[0];
            }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            // Selection is forwarded to the view model, and the base TreeViewItem handling is not
            // invoked.
            _viewModel.ItemSelected();
        }
    }
}
