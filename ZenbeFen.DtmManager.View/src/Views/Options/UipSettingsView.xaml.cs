using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options
{
    /// <summary>
    /// UIP settings tab: the user UIPs run as and their data folder.
    /// </summary>
    internal partial class UipSettingsView : UserControl
    {
        public UipSettingsView()
        {
            InitializeComponent();
        }
    }
}
