/*
 * Keeps the list of license entries for device types and applies the filters chosen elsewhere.
 * Data loads on first navigation and reloads on every LicensesContentChanged event. After each
 * load the full list is published as LicensesContentLoaded. Filter groups arrive through
 * FilterLicensesChanged; the view is refreshed so ItemsSource_Filter runs again for each item, and
 * the items that pass are published as LicensesContentFiltered. The UI reads the filtered view
 * from ItemsSource, while Items holds every loaded entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.Filters;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class DeviceLicensesViewModel : BaseNavigationViewModel
    {
        /// <summary>
        /// Wraps Items, and filtering acts only on its view, so Items itself is never reduced by a
        /// filter.
        /// </summary>
        public CollectionViewSource ItemsSource { get; }
        public ObservableCollection<LicenseDeviceTypeViewModel> Items { get; } = new ObservableCollection<LicenseDeviceTypeViewModel>();

        private IEnumerable<FilterItemGroup<LicenseDeviceTypeViewModel>> _Filters;
        /// <summary>
        /// Set after the first load, so later navigations skip loading and reloads come only from
        /// LicensesContentChanged.
        /// </summary>
        private bool _IsDataLoaded;

        private readonly ILicenseDeviceTypeService _LicenseDeviceTypeService;

        public DeviceLicensesViewModel(ILicenseDeviceTypeService licenseDeviceTypeService,
            ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _LicenseDeviceTypeService = licenseDeviceTypeService;

            ItemsSource = new CollectionViewSource { Source = Items };
            ItemsSource.Filter += ItemsSource_Filter;
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            LoadDataIfNecessary();
        }

        private void LoadDataIfNecessary()
        {
            if (_IsDataLoaded)
            {
                return;
            }

            LoadData();
        }

        private void LoadData(IEnumerable<long> newIds = null)
        {
            // Each reload rebuilds the list from the service, so earlier New marks are dropped
            // unless their ids are passed again.
            Items.Clear();
            var newIdsCollection = newIds ?? Enumerable.Empty<long>();

            foreach (LicenseDeviceTypeObject licenseDeviceTypeObject in _LicenseDeviceTypeService.GetLicenseDeviceTypes())
            {
                // Entries whose manufacturer protocol is unknown are left out of the list
                // entirely.
                if (!licenseDeviceTypeObject.LicenseManufacturer.Protocol.IsUnknown)
                {
                    LicenseDeviceTypeViewModel licenseDeviceTypeViewModel = new LicenseDeviceTypeViewModel(licenseDeviceTypeObject);
                    Items.Add(licenseDeviceTypeViewModel);
                }
            }

            // Marks the reloaded entries whose id is in newIds and skips ids with no matching
            // entry. For example, newIds {5, 9} with only id 5 loaded marks just that entry as
            // New.
            foreach (LicenseDeviceTypeViewModel viewModel in newIdsCollection.Select(id => Items.FirstOrDefault(x => x.LicenseDeviceType.LicenseDeviceTypeId == id)).Where(x=>x!=null))
            {
                viewModel.LicenseEntryState = LicenseEntryState.New;
            }

            // Publishes the live Items collection, not a copy.
            EventAggregator.Publish("LicensesContentLoaded", Items);

            _IsDataLoaded = true;
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            EventAggregator.Subscribe("LicensesContentChanged", OnLicensesContentChanged);
            EventAggregator.Subscribe("FilterLicensesChanged", OnFilterChanged);
        }

        private void OnLicensesContentChanged(object obj)
        {
            // A null payload reaches LoadData as no new ids; a payload of another type throws
            // InvalidCastException.
            IEnumerable<long> newIds = (IEnumerable<long>)obj;
            LoadData(newIds);
        }

        private void OnFilterChanged(object obj)
        {
            FilterLicensesChangedArg filterArgs = obj as FilterLicensesChangedArg;

            if (filterArgs == null)
            {
                return;
            }

            // Refresh runs ItemsSource_Filter again for each item, so the new filters must be
            // stored first.
            _Filters = filterArgs.Filters;
            ItemsSource.View.Refresh();

            // Sends a snapshot list of the items that passed, in the order the view shows them.
            EventAggregator.Publish("LicensesContentFiltered", ItemsSource.View.Cast<LicenseDeviceTypeViewModel>().ToList());
        }

        private void ItemsSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            if (_Filters == null)
            {
                e.Accepted = true;
                return;
            }

            // An item passes a group when at least one selected filter item in it accepts the
            // item, and it is shown only if it passes every group. A group with no selected item
            // rejects every item, while an empty filter list accepts all.
            var isAcceptedByAllFilters = _Filters.Select(filterGroup =>
                filterGroup.Items.Where(x => x.IsSelected).Select(filter =>
                    filter.TryAccept(e.Item as LicenseDeviceTypeViewModel)).Any(isAccepted => isAccepted)).All(
                isAcceptedInThisFilter => isAcceptedInThisFilter);

            if (!isAcceptedByAllFilters)
            {
                e.Accepted = false;
                return;
            }

            e.Accepted = true;
        }

        public void ShowDraggingLicensesControl(System.Collections.Generic.List<string> draggedFiles)
        {
            EventAggregator.Publish("LicensesDragged", draggedFiles);
        }

        public void SetPackageView()
        {
            EventAggregator.Publish("DisplayContentModeChanged",
                new DisplayContentModeChangedArg { ContentType = DisplayContentType.Packages });
        }
    }
}
