using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Import.PackageSteps
{
    /// <summary>
    /// Package import, step 1: the package files and folders to import.
    /// </summary>
    internal partial class LocationStepView : UserControl
    {
        public LocationStepView()
        {
            InitializeComponent();
        }
    }
}
