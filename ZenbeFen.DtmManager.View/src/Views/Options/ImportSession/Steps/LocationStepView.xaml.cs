using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options.ImportSession.Steps
{
    /// <summary>
    /// Session import, step 1: the session file.
    /// </summary>
    internal partial class LocationStepView : UserControl
    {
        public LocationStepView()
        {
            InitializeComponent();
        }
    }
}
