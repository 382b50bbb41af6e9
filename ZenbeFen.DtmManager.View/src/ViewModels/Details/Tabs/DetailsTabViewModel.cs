/*
 * Tab with only a localized caption and a bindable ItemsInfo string; it loads no data of its own.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;

namespace ZenbeFen.DtmManager.View.ViewModels.Details.Tabs
{
    internal class DetailsTabViewModel : DeviceTypeTabViewModel
    {
        private string _ItemsInfo;

        public string ItemsInfo
        {
            get => _ItemsInfo;
            set
            {
                SetProperty(ref _ItemsInfo, value, "ItemsInfo");
            }
        }

        /// <summary>
        /// Highest hint of the device-type tabs shown here: Attachments uses 1, UIPs 2 and this tab
        /// 3.
        /// </summary>
        public override int OrderHint => 3;

        public DetailsTabViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Details");
        }
    }
}
