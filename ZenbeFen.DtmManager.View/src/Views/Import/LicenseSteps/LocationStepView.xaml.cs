using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Import.LicenseSteps
{
    /// <summary>
    /// Licence import, step 1: the licence file (or where to download one).
    /// </summary>
    internal partial class LocationStepView : UserControl
    {
        public LocationStepView()
        {
            InitializeComponent();
        }
    }
}
