using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Import.PackageSteps
{
    /// <summary>
    /// Package import, step 2: the packages read, their conflicts and the user's choice per package.
    /// </summary>
    internal partial class PreparationsStepView : UserControl
    {
        public PreparationsStepView()
        {
            InitializeComponent();
        }
    }
}
