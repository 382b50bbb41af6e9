using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    /// <summary>
    /// A tab about one subject: the argument its container is navigated to.
    /// </summary>
    internal abstract class BaseTabViewModel<T> : BaseTabViewModel where T : class
    {
        protected BaseTabViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
        }

        public T Subject { get; private set; }

        public override void OnNavigateTo(object arg)
        {
            Subject = arg as T;
            base.OnNavigateTo(arg);
        }
    }
}
