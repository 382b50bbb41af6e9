/*
 * Container for the injected settings tabs, which are passed once to InitializeTabs. Closing
 * publishes "CloseMainSettingsView" with this instance as payload instead of closing anything
 * directly.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    internal class MainSettingsViewModel : BaseTabsContainerViewModel
    {
        public MainSettingsViewModel(ICollection<SettingsTabViewModel> tabs, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            InitializeTabs(tabs);
        }

        protected override void OnCloseCommand()
        {
            EventAggregator.Publish("CloseMainSettingsView", this);
        }
    }
}
