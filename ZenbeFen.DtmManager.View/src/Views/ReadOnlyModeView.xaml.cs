using ZenbeFen.DtmManager.Environment.Controls;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// Notice that the catalog database could only be opened for reading; confirming it ends the program.
    /// </summary>
    internal partial class ReadOnlyModeView : DraggableUserControl
    {
        public ReadOnlyModeView(ReadOnlyModeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
