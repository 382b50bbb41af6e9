/*
 * Export-session dialog with no behavior of its own. It hands its view model to StepsView.
 */
using ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession;
using System.Windows;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options.ExportSession
{
    internal class ExportSessionView : StepsView
    {
        public ExportSessionView(ExportSessionViewModel viewModel) : base(viewModel)
        {
        }
    }
}
