/*
 * Abstract tab view model that passes its logger and event aggregator to BaseTabViewModel and adds
 * no members of its own.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    abstract class SettingsTabViewModel : BaseTabViewModel
    {
        protected SettingsTabViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        { }

    }
}
