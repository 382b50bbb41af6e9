using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Details.Tabs
{
    /// <summary>
    /// Device type UIPs tab: the package's UIPs and their restriction.
    /// </summary>
    internal partial class UipsTabView : UserControl
    {
        public UipsTabView()
        {
            InitializeComponent();
        }
    }
}
