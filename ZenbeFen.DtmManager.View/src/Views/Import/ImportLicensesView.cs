using ZenbeFen.DtmManager.View.ViewModels.Import;

namespace ZenbeFen.DtmManager.View.Views.Import
{
    /// <summary>
    /// The library licence import wizard (location, import).
    /// </summary>
    internal class ImportLicensesView : StepsView
    {
        public ImportLicensesView(ImportLicensesViewModel viewModel) : base(viewModel)
        {
        }
    }
}
