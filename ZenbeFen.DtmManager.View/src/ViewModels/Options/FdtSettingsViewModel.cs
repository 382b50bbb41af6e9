/*
 * Settings tab with a localized caption and OrderHint 1. It marks itself unavailable at
 * construction by setting IsAvailable to false.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;

namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    internal class FdtSettingsViewModel : SettingsTabViewModel
    {
        public override int OrderHint => 1;

        public FdtSettingsViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("FDT settings");
            IsAvailable = false;
        }
    }
}
