/*
 * Toolbar view model whose show command does not open anything itself but publishes a
 * ShowAboutView event with itself as the payload.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal class AboutToolbarViewModel : BaseToolbarViewModel
    {
        public AboutToolbarViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
        }
        protected override void OnShowCommand()
        {
            EventAggregator.Publish("ShowAboutView", this);
        }
    }
}
