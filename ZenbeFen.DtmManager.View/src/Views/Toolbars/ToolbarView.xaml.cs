using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Modularity;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// The top bar; its options menu is the region of the option entries (export/import session, protection, settings, About).
    /// </summary>
    internal partial class ToolbarView : UserControl
    {
        public ToolbarView()
        {
            InitializeComponent();
            RegionManager.SetRegionName(OptionsMenu, OptionsMenuRegionNames.MainRegion);
        }
    }
}
