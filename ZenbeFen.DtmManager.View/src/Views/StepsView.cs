/*
 * Loads its markup, then sets a steps view model as the data context of a draggable user control.
 */
namespace ZenbeFen.DtmManager.View.Views
{
    using ZenbeFen.DtmManager.Environment.Controls;
    using ViewModels;

    internal partial class StepsView : DraggableUserControl
    {
        public StepsView(BaseStepsViewModel viewModel)
        {
            this.InitializeComponent();

            this.DataContext = viewModel;
        }

    }
}
