using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Import.LicenseSteps
{
    /// <summary>
    /// Licence import, step 2: what the licence file lists and its import.
    /// </summary>
    internal partial class ImportStepView : UserControl
    {
        public ImportStepView()
        {
            InitializeComponent();
        }
    }
}
