/*
 * Hosts the device-type tabs handed in at construction and passes them once to InitializeTabs.
 * Closing publishes "CloseDeviceDetailsView" with this instance as payload, so whoever listens
 * does the actual closing.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.ViewModels.Details.Tabs;

namespace ZenbeFen.DtmManager.View.ViewModels.Details
{
    internal class DeviceTypeDetailsViewModel : BaseTabsContainerViewModel<DeviceTypeViewModel>
    {
        public DeviceTypeDetailsViewModel(ICollection<DeviceTypeTabViewModel> tabs, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            InitializeTabs(tabs);
        }

        protected override void OnCloseCommand()
        {
            EventAggregator.Publish("CloseDeviceDetailsView", this);
        }
    }
}
