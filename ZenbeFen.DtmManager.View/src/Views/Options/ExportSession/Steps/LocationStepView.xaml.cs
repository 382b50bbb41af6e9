using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options.ExportSession.Steps
{
    /// <summary>
    /// Session export, step 1: the session file to write.
    /// </summary>
    internal partial class LocationStepView : UserControl
    {
        public LocationStepView()
        {
            InitializeComponent();
        }
    }
}
