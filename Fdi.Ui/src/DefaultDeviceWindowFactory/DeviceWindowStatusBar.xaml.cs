/*
 * A status bar that acts as its own binding source. ProgressBarVisibility hides the progress bar
 * while its value is zero and it is not indeterminate, and shows it in every other case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    /// <summary>
    /// Interaction logic for DeviceWindowStatusBar.xaml
    /// </summary>
    internal partial class DeviceWindowStatusBar : StatusBar
    {
        public DeviceWindowStatusBar()
        {
            // DataContext is set to the control itself before InitializeComponent, so bindings in
            // the markup resolve against this status bar's own properties.
            DataContext = this;
            InitializeComponent();
        }

        public Visibility ProgressBarVisibility
        {
            get
            {
                if (ProgressBar.Value == 0 && !ProgressBar.IsIndeterminate)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }
    }
}
