/*
 * Builds the filter groups for the device type list each time that list loads and publishes them
 * as FilterPackagesChanged, which DeviceTypesViewModel applies to its view. Groups are rebuilt
 * from the loaded items in the order License, Manufacturer, Protocol, Classification. Each filter
 * item's SelectionChanged is wired to publish the groups again. The search text is kept as a
 * separate one-item group that is added to a copy of the groups only when publishing, so Filters
 * itself never contains it.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.Filters;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class FilterPackagesViewModel : FilterViewModel<DeviceTypeViewModel>
    {
        /// <summary>
        /// Null when the search text is empty; otherwise a group holding a single search item.
        /// </summary>
        private FilterItemGroup<DeviceTypeViewModel> SearchFilter { get; set; }

        public FilterPackagesViewModel(ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            EventAggregator.Subscribe("PackagesContentLoaded", OnPackagesContentLoaded);
        }

        private void OnPackagesContentLoaded(object obj)
        {
            ICollection<DeviceTypeViewModel> deviceTypes = obj as ICollection<DeviceTypeViewModel>;
            LoadBralaTiasFilters(deviceTypes);

            // Publishes the rebuilt groups without SearchFilter; only Filter_SelectionChanged adds
            // the search group.
            EventAggregator.Publish("FilterPackagesChanged",
                new FilterPackagesChangedArg(Filters));
        }

        private void LoadBralaTiasFilters(ICollection<DeviceTypeViewModel> deviceTypes)
        {
            // Old handlers are removed before the groups are replaced, so items from a previous
            // load no longer trigger a publish.
            ClearFilters();

            LoadLicenseFilters(deviceTypes);
            LoadManufacturerFilters(deviceTypes);
            LoadProtocolFilters(deviceTypes);
            LoadClassificationFilters(deviceTypes);

            // Attached after all four groups are built, so every item in them is covered.
            SubscribeFilterChanged();
        }

        private void UnSubscribeFilterChanged()
        {
            foreach (var filter in Filters.SelectMany(x => x.Items))
            {
                filter.SelectionChanged -= Filter_SelectionChanged;
            }
        }

        private void SubscribeFilterChanged()
        {
            foreach (var filter in Filters.SelectMany(x => x.Items))
            {
                filter.SelectionChanged += Filter_SelectionChanged;
            }
        }

        private void Filter_SelectionChanged()
        {
            //add filter from search text
            List<FilterItemGroup<DeviceTypeViewModel>> allFilters = new List<FilterItemGroup<DeviceTypeViewModel>>(Filters);

            if (SearchFilter != null)
            {
                allFilters.Add(SearchFilter);
            }

            EventAggregator.Publish("FilterPackagesChanged",
                new FilterPackagesChangedArg(allFilters));
        }

        private void ClearFilters()
        {
            UnSubscribeFilterChanged();
            // Unsubscribing has to come before Clear, because afterwards the old items are no
            // longer reachable through Filters.
            Filters.Clear();
        }

        private void LoadLicenseFilters(ICollection<DeviceTypeViewModel> deviceTypes)
        {
            var filterGroup = new FilterItemGroup<DeviceTypeViewModel>(LocalizationHelper.L("License"));
            Filters.Add(filterGroup);

            // Only options that match at least one device type are offered. If every device type
            // is licensed and none uses the wildcard, the group holds only the licensed item; an
            // empty list leaves the group empty.
            if (deviceTypes.Any(x => x.IsLicenseUsed))
            {
                filterGroup.Items.Add(new LicensedFilterItem(LocalizationHelper.L("licensed")));
            }

            if (deviceTypes.Any(x => !x.IsLicenseUsed))
            {
                filterGroup.Items.Add(new NotLicensedFilterItem(LocalizationHelper.L("not licensed")));
            }

            if (deviceTypes.Any(x => x.IsWildcardUsed))
            {
                filterGroup.Items.Add(new WildcardFilterItem(LocalizationHelper.L("wildcard")));
            }
        }

        private void LoadProtocolFilters(IEnumerable<DeviceTypeViewModel> deviceTypes)
        {
            var filterGroup = new FilterItemGroup<DeviceTypeViewModel>(LocalizationHelper.L("Protocol"));
            Filters.Add(filterGroup);

            // One filter item is added for each device type, built from that device type.
            foreach (var deviceType in deviceTypes)
            {
                filterGroup.Items.Add(new DeviceTypeProtocolFilterItem(deviceType));
            }
        }

        private void LoadManufacturerFilters(IEnumerable<DeviceTypeViewModel> deviceTypes)
        {
            var filterGroup = new FilterItemGroup<DeviceTypeViewModel>(LocalizationHelper.L("Manufacturer"));
            Filters.Add(filterGroup);

            foreach (var deviceType in deviceTypes)
            {
                filterGroup.Items.Add(new ManufacturerFilterItem(deviceType));
            }
        }

        private void LoadClassificationFilters(IEnumerable<DeviceTypeViewModel> deviceTypes)
        {
            var filterGroup = new FilterItemGroup<DeviceTypeViewModel>(LocalizationHelper.L("Classification"));
            Filters.Add(filterGroup);

            foreach (var deviceType in deviceTypes)
            {
                filterGroup.Items.Add(new ClassificationFilterItem(deviceType));
            }
        }

        protected override void OnSearchTextChanged()
        {
            // Null or empty text drops the search group; any other text replaces it with a fresh
            // group.
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchFilter = null;
            }
            else
            {
                SearchFilter = new FilterItemGroup<DeviceTypeViewModel>(LocalizationHelper.L("Search"));
                SearchFilter.Items.Add(new DeviceTypeSearchFilterItem(SearchText));
            }

            // Publishes through the same path as a selection change, so the search group joins the
            // other groups and an item must pass it too.
            Filter_SelectionChanged();
        }
    }
}
