/*
 * Builds the license filter groups and republishes them. When "LicensesContentLoaded" arrives with
 * the device type view models, it rebuilds the Manufacturer, Protocol and LicenseEntryState groups
 * from their distinct values and publishes "FilterLicensesChanged". After that, each selection
 * change on an item, and each change of the search text, republishes the current groups plus a
 * one-item search group when the text is non-empty. Handlers are detached from the old items
 * before the groups are cleared, and attached to the new items once they are built.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.Filters;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class FilterLicensesViewModel : FilterViewModel<LicenseDeviceTypeViewModel>
    {
        /// <summary>
        /// Null while the search text is empty. It is kept apart from Filters so that a rebuild on
        /// content load does not discard it, and it is appended only to the published lists.
        /// </summary>
        private FilterItemGroup<LicenseDeviceTypeViewModel> SearchFilter { get; set; }

        public FilterLicensesViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) 
            : base(loggerFacade, eventAggregator)
        {
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            EventAggregator.Subscribe("LicensesContentLoaded", OnLicensesContentLoaded, false);
        }

        private void OnLicensesContentLoaded(object obj)
        {
            ICollection<LicenseDeviceTypeViewModel> deviceTypeViewModels = obj as ICollection<LicenseDeviceTypeViewModel>;

            LoadDeviceLicensesFilters(deviceTypeViewModels);

            // This first publish carries only the rebuilt groups; the search group is included
            // only from the next Filter_SelectionChanged onward.
            EventAggregator.Publish("FilterLicensesChanged", new FilterLicensesChangedArg(Filters));
        }

        private void LoadDeviceLicensesFilters(ICollection<LicenseDeviceTypeViewModel> deviceTypes)
        {
            // Detaching before Clear stops the discarded items from keeping this handler. Without
            // it, they would stay subscribed and could still trigger publishes.
            UnSubscribeFilterChanged();
            ClearFilters();

            // The groups are added in this order, which sets the order of Filters: Manufacturer,
            // Protocol, then the LicenseEntryState group.
            LoadManufacturerFilters(deviceTypes);

            LoadProtocolFilters(deviceTypes);

            LoadStateFilters(deviceTypes);

            SubscribeFilterChanged();
        }

        private void UnSubscribeFilterChanged()
        {
            foreach (FilterItem<LicenseDeviceTypeViewModel> filterItem in Filters.SelectMany(x => x.Items))
            {
                filterItem.SelectionChanged -= Filter_SelectionChanged;
            }
        }

        private void SubscribeFilterChanged()
        {
            foreach (FilterItem<LicenseDeviceTypeViewModel> filterItem in Filters.SelectMany(x => x.Items))
            {
                filterItem.SelectionChanged += Filter_SelectionChanged;
            }
        }

        private void Filter_SelectionChanged()
        {
            // Copying Filters lets the search group be added to the published list without putting
            // it into Filters itself.
            var customFilters = new List<FilterItemGroup<LicenseDeviceTypeViewModel>>(Filters);

            if (SearchFilter != null)
            {
                customFilters.Add(SearchFilter);
            }

            EventAggregator.Publish("FilterLicensesChanged", new FilterLicensesChangedArg(customFilters));
        }

        private void ClearFilters()
        {
            Filters.Clear();
        }
        
        private void LoadProtocolFilters(IEnumerable<LicenseDeviceTypeViewModel> deviceTypes)
        {
            var state = new FilterItemGroup<LicenseDeviceTypeViewModel>(LocalizationHelper.L("Protocol"));
            Filters.Add(state);

            // Distinct collapses repeats, so protocols A, A, B give two items.
            foreach (string protocol in deviceTypes.Select(x => x.Protocol).Distinct())
            {
                state.Items.Add(new LicenseDeviceTypeProtocolFilterItem(protocol));
            }
        }

        private void LoadStateFilters(IEnumerable<LicenseDeviceTypeViewModel> deviceTypes)
        {
            var state = new FilterItemGroup<LicenseDeviceTypeViewModel>(LocalizationHelper.L("Device Type"));
            Filters.Add(state);

            foreach (LicenseEntryState protocol in deviceTypes.Select(x => x.LicenseEntryState).Distinct())
            {
                // The label is each state's GetTextByValue text passed through localization, while
                // the item also keeps the enum value itself.
                state.Items.Add(new LicenseDeviceTypeStateFilterItem(LocalizationHelper.L(protocol.GetTextByValue()), protocol));
            }
        }

        private void LoadManufacturerFilters(IEnumerable<LicenseDeviceTypeViewModel> deviceTypes)
        {
            var manufacturerFilters = new FilterItemGroup<LicenseDeviceTypeViewModel>(LocalizationHelper.L("Manufacturer"));
            Filters.Add(manufacturerFilters);

            foreach (string manufacturerName in deviceTypes.Select(x => x.ManufacturerName).Distinct())
            {
                manufacturerFilters.Items.Add(new LicenseManufacturerFilterItem(manufacturerName));
            }
        }

        protected override void OnSearchTextChanged()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchFilter = null;
            }
            else
            {
                SearchFilter = new FilterItemGroup<LicenseDeviceTypeViewModel>(LocalizationHelper.L("Search"));
                SearchFilter.Items.Add(new LicenseSearchFilterItem(SearchText));
            }

            Filter_SelectionChanged();
        }
    }
}
