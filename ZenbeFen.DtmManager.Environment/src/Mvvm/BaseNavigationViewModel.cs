using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Environment.Mvvm
{
    /// <summary>
    /// A view model shown in a region: it subscribes its events when made and is told when it is navigated to and
    /// away from.
    /// </summary>
    public abstract class BaseNavigationViewModel : BaseViewModel, INavigationAware
    {
        protected BaseNavigationViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
        {
            LoggerFacade = loggerFacade;
            EventAggregator = eventAggregator;
            SubscribeEvents();
        }

        protected ILoggerFacade LoggerFacade { get; }

        protected IEventAggregator EventAggregator { get; }

        protected virtual void SubscribeEvents()
        {
        }

        public virtual void OnNavigateTo(object arg)
        {
        }

        public virtual void OnNavigateFrom()
        {
        }
    }

    /// <summary>
    /// A view model of a view that holds regions of other views.
    /// </summary>
    public abstract class BaseCompositeViewModel : BaseNavigationViewModel
    {
        protected BaseCompositeViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
        }
    }
}
