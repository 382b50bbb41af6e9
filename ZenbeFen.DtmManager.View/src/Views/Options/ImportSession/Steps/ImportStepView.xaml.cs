using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options.ImportSession.Steps
{
    /// <summary>
    /// Session import (and export), step 2: counts, the password when asked for, the result.
    /// </summary>
    internal partial class ImportStepView : UserControl
    {
        public ImportStepView()
        {
            InitializeComponent();
        }
    }
}
