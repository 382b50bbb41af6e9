using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Details.Tabs
{
    /// <summary>
    /// Device type details tab: the device type's data and its manufacturer's web site.
    /// </summary>
    internal partial class DetailsTabView : UserControl
    {
        public DetailsTabView()
        {
            InitializeComponent();
        }
    }
}
