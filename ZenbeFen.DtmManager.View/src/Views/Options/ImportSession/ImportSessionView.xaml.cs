/*
 * Import-session dialog with no behavior of its own. It passes its view model to StepsView.
 */
using ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession;

namespace ZenbeFen.DtmManager.View.Views.Options.ImportSession
{
    internal class ImportSessionView : StepsView
    {
        public ImportSessionView(ImportSessionViewModel viewModel) : base(viewModel)
        {
        }
    }
}
