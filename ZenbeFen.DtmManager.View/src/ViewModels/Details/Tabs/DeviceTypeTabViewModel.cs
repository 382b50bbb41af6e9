/*
 * Abstract base for device-type tabs that fixes their subject to DeviceTypeViewModel, so
 * DeviceTypeDetailsViewModel can take them as one collection.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels.Details.Tabs
{
    internal abstract class DeviceTypeTabViewModel : BaseTabViewModel<DeviceTypeViewModel>
    {
        protected DeviceTypeTabViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
        }
    }
}
