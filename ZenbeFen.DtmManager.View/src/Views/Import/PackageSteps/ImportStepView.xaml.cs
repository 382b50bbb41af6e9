using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Import.PackageSteps
{
    /// <summary>
    /// Package import, step 3: the import of each package and its result.
    /// </summary>
    internal partial class ImportStepView : UserControl
    {
        public ImportStepView()
        {
            InitializeComponent();
        }
    }
}
