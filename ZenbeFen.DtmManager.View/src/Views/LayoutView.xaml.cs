/*
 * Code-behind of the main layout. It names the five regions so that views can be placed in them,
 * passes mouse-up to the view model and positions the dialog layer. SetDialogLocationTo looks in
 * the left, main and right regions for the first visual of a given type and lays the dialog
 * exactly over it. ResetLocation puts the dialog back in the centre at the size of its content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Modularity;
using ZenbeFen.DtmManager.View.Interfaces;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// The main window's layout: toolbar, filter (left), lists (main), import buttons (right), status bar (bottom) and the dialog layer over them.
    /// </summary>
    internal partial class LayoutView : UserControl, IDialogView
    {
        public LayoutView(LayoutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            RegionManager.SetRegionName(ToolbarRegion, ToolbarRegionNames.MainRegion);
            RegionManager.SetRegionName(LeftRegion, ContentRegionNames.LeftRegion);
            RegionManager.SetRegionName(MainRegion, ContentRegionNames.MainRegion);
            RegionManager.SetRegionName(RightRegion, ContentRegionNames.RightRegion);
            RegionManager.SetRegionName(BottomRegion, ContentRegionNames.BottomRegion);
        }

        private LayoutViewModel ViewModel => (LayoutViewModel)DataContext;

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel.OnLayoutMouseUp();
        }

        /// <summary>
        /// Puts the dialog over the region that shows a view of the given type (e.g. the device type list a file
        /// was dragged onto).
        /// </summary>
        public void SetDialogLocationTo(Type parentType)
        {
            // The regions are searched in this order and the first match wins. If no region holds
            // the type, the dialog keeps its current placement.
            foreach (var region in new[] { LeftRegion, MainRegion, RightRegion })
            {
                var target = FindContent(region, parentType);
                if (target == null) continue;
                // TranslatePoint gives the target's top-left corner in the dialog layer's
                // coordinates. With left and top alignment that point becomes the margin; for
                // example, a target at (250, 40) gives the margin 250,40,0,0.
                var origin = target.TranslatePoint(new Point(0, 0), DialogLayer);
                Dialog.HorizontalAlignment = HorizontalAlignment.Left;
                Dialog.VerticalAlignment = VerticalAlignment.Top;
                Dialog.Margin = new Thickness(origin.X, origin.Y, 0, 0);
                Dialog.Width = target.ActualWidth;
                Dialog.Height = target.ActualHeight;
                return;
            }
        }

        public void ResetLocation()
        {
            Dialog.HorizontalAlignment = HorizontalAlignment.Center;
            Dialog.VerticalAlignment = VerticalAlignment.Center;
            Dialog.Margin = new Thickness(0);
            // A width or height of NaN means Auto in WPF, so the dialog sizes itself to its
            // content again.
            Dialog.Width = double.NaN;
            Dialog.Height = double.NaN;
            (Dialog.Content as ZenbeFen.DtmManager.Environment.Controls.DraggableUserControl)?.ResetLocation();
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns the element itself when it matches,
        /// otherwise the first match among its children in child order, and null when nothing
        /// matches.
        /// </summary>
        private static FrameworkElement FindContent(DependencyObject element, Type type)
        {
            if (type.IsInstanceOfType(element)) return (FrameworkElement)element;
            for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var found = FindContent(System.Windows.Media.VisualTreeHelper.GetChild(element, i), type);
                if (found != null) return found;
            }
            return null;
        }
    }
}
