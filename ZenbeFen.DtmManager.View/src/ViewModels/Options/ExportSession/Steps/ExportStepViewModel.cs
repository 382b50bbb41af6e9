namespace ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession.Steps
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;

    /// <summary>
    /// Export page: the same counts and result as the import page of a session (its view is the import step's view).
    /// </summary>
    internal class ExportStepViewModel : ImportSession.Steps.ImportStepViewModel
    {
        public ExportStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Export");
        }
    }
}
