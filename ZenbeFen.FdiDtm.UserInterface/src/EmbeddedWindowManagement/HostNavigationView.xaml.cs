/*
 * Defines a navigation view control and an attached CloseOnClick behavior for grids. The view's
 * alignment, menu open state, menu items and selected item are dependency properties, so they can
 * be set or bound from XAML. When CloseOnClick becomes true on a grid, a mouse press on that grid
 * walks up the logical tree to the nearest enclosing HostNavigationView. It then asks that view's
 * data context to close the menu.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    public partial class HostNavigationView : UserControl
    {
        [Obfuscation(Exclude = true)]
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register("Alignment", typeof(HorizontalAlignment), typeof(HostNavigationView),
                new UIPropertyMetadata(HorizontalAlignment.Left));

        [Obfuscation(Exclude = true)]
        public static readonly DependencyProperty IsMenuOpenProperty =
            DependencyProperty.Register("IsMenuOpen", typeof(bool), typeof(HostNavigationView), new UIPropertyMetadata(false));

        /// <summary>
        /// No default metadata is given, so MenuItems and SelectedItem read as null until they are
        /// set or bound.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static readonly DependencyProperty MenuItemsProperty =
            DependencyProperty.Register("MenuItems", typeof(IEnumerable), typeof(HostNavigationView));

        [Obfuscation(Exclude = true)]
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(HostNavigationView));

        /// <summary>
        /// Equals int.MaxValue, the largest value Panel.ZIndex can hold, so an element given it
        /// sorts above every sibling with a lower value.
        /// </summary>
        public const int ZIndex = 2147483647;

        public HostNavigationView()
        {
            InitializeComponent();
        }

        [Obfuscation(Exclude = true)]
        public HorizontalAlignment Alignment
        {
            get { return (HorizontalAlignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        [Obfuscation(Exclude = true)]
        public bool IsMenuOpen
        {
            get { return (bool)GetValue(IsMenuOpenProperty); }
            set { SetValue(IsMenuOpenProperty, value); }
        }

        [Obfuscation(Exclude = true)]
        public IEnumerable MenuItems
        {
            get { return (IEnumerable)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        [Obfuscation(Exclude = true)]
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
    }

    public static class EmbeddedFunctionMenuBehavior
    {
        [Obfuscation(Exclude = true)]
        public static readonly DependencyProperty CloseOnClickProperty =
            DependencyProperty.RegisterAttached("CloseOnClick", typeof(bool), typeof(EmbeddedFunctionMenuBehavior),
                new UIPropertyMetadata(false, OnCloseOnClickChanged));

        /// <summary>
        /// The accessors take a Grid, so XAML can attach CloseOnClick only to grids, and the
        /// changed callback ignores any other target as well.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static bool GetCloseOnClick(Grid grid)
        {
            return (bool)grid.GetValue(CloseOnClickProperty);
        }

        [Obfuscation(Exclude = true)]
        public static void SetCloseOnClick(Grid grid, bool value)
        {
            grid.SetValue(CloseOnClickProperty, value);
        }

        private static void OnCloseOnClickChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            if (!(depObj is Grid grid))
                return;

            if (!(e.NewValue is bool))
                return;

            // WPF raises this callback only when the effective value changes, so setting true
            // twice does not add the handler twice.
            if ((bool)e.NewValue)
            {
                grid.MouseDown += OnMouseDown;
            }
            else
            {
                grid.MouseDown -= OnMouseDown;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The search starts at the grid's logical parent. The loop stops when it finds a
            // HostNavigationView, reaches the root, or meets a parent that is not a
            // FrameworkElement.
            var parent = ((FrameworkElement)sender).Parent as FrameworkElement;

            var navigationView = parent as HostNavigationView;

            // If no view is found, navigationView stays null and the null-conditional call below
            // does nothing. The same happens when the view's DataContext is null.
            while (navigationView == null && parent != null)
            {
                parent = parent.Parent as FrameworkElement;
                navigationView = parent as HostNavigationView;
            }

            ((HostFunctionViewModel)navigationView?.DataContext)?.SetIsMenuOpen(false);
            
            Debug.WriteLine("OnMouseDown");
        }
    }
}
