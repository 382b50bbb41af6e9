using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Modularity;

namespace ZenbeFen.DtmManager.View.Views.Login
{
    /// <summary>
    /// The window's content while the catalog is locked: the login dialog in its middle.
    /// </summary>
    internal partial class LoginLayoutView : UserControl
    {
        public LoginLayoutView()
        {
            InitializeComponent();
            RegionManager.SetRegionName(MainRegion, LoginRegionNames.MainRegion);
        }
    }
}
