using ZenbeFen.DtmManager.View.ViewModels.Import;

namespace ZenbeFen.DtmManager.View.Views.Import
{
    /// <summary>
    /// The FDI package import wizard (location, preparations, import).
    /// </summary>
    internal class ImportPackagesView : StepsView
    {
        public ImportPackagesView(ImportPackagesViewModel viewModel) : base(viewModel)
        {
        }
    }
}
