/*
 * Reuses ImportStepView unchanged for the export step. The empty constructor adds nothing to the
 * base constructor.
 */
using ZenbeFen.DtmManager.View.Views.Options.ImportSession.Steps;
using System.Windows;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Views.Options.ExportSession.Steps
{
    internal class ExportStepView : ImportStepView
    {
        public ExportStepView()
        {
        }
    }
}
