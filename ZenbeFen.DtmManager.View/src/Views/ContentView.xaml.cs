using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Modularity;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// The lists: the switches between device types and licences above, the list shown below.
    /// </summary>
    internal partial class ContentView : UserControl
    {
        public ContentView()
        {
            InitializeComponent();
            RegionManager.SetRegionName(ToolbarRegion, DisplayDataRegionNames.ToolbarRegion);
            RegionManager.SetRegionName(ContentRegion, DisplayDataRegionNames.ContentRegion);
        }
    }
}
