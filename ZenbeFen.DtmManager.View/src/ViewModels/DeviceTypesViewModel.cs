/*
 * Shows the device types and applies the package filters. It lets the user remove a device type,
 * move the wildcard license to one, or open its details. Data loads on first navigation and
 * reloads on PackagesContentChanged or LicensesContentChanged. Each load publishes
 * PackagesContentLoaded; FilterPackagesViewModel rebuilds its groups from that and answers with
 * FilterPackagesChanged. Filtering goes through ItemsSource, whose refreshed view is published as
 * PackagesContentFiltered. Removal runs inside a data-access transaction and reports its outcome
 * as a RemoveDeviceTypeResult.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.Filters;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class DeviceTypesViewModel : BaseNavigationViewModel
    {
        private bool _IsReadOnly;

        /// <summary>
        /// Mirrors the data store's read-only state and is set both on navigation and by the
        /// DatabaseInReadOnlyMode event.
        /// </summary>
        public bool IsReadOnly
        {
            get => _IsReadOnly;
            set => SetProperty(ref _IsReadOnly, value);
        }


        public CollectionViewSource ItemsSource { get; }
        public ObservableCollection<DeviceTypeViewModel> Items { get; } = new ObservableCollection<DeviceTypeViewModel>();

        public Command<DeviceTypeViewModel> RemoveCommand { get; }

        public ICommand UseWildcardCommand { get; }

        public ICommand ShowDetailsCommand { get; }

        private IEnumerable<FilterItemGroup<DeviceTypeViewModel>> _Filters;
        private bool _IsDataLoaded;
        /// <summary>
        /// Backing field for IsNotMaintainedExists; it is written through the property so the
        /// status message logic runs.
        /// </summary>
        private bool _IsNotMaintainedExists;

        private readonly IDeviceTypeService _DeviceTypeService;
        private readonly IWildcardService _WildcardService;
        private readonly IDataAccessService _DataAccessService;
        private readonly INotificationService _NotificationService;
        private readonly ICatalogLocator _CatalogLocator;

        public DeviceTypesViewModel(IDeviceTypeService deviceTypeService,
            IWildcardService wildcardService,
            IDataAccessService dataAccessService,
            INotificationService notificationService,
            ICatalogLocator catalogLocator,
            ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _DeviceTypeService = deviceTypeService;
            _WildcardService = wildcardService;
            _DataAccessService = dataAccessService;
            _NotificationService = notificationService;
            _CatalogLocator = catalogLocator;

            ItemsSource = new CollectionViewSource { Source = Items };
            ItemsSource.Filter += ItemsSource_Filter;

            // All three commands start enabled, and OnNavigateTo then sets RemoveCommand from
            // IsReadOnly.
            RemoveCommand = new Command<DeviceTypeViewModel>(OnRemoveCommand) { IsEnabled = true };
            ShowDetailsCommand = new Command<DeviceTypeViewModel>(OnShowDetailsCommand) { IsEnabled = true };
            UseWildcardCommand = new Command<DeviceTypeViewModel>(OnUseWildcardCommand) { IsEnabled = true };
        }

        private void OnUseWildcardCommand(DeviceTypeViewModel deviceTypeViewModel)
        {
            // Remembers the view model that holds the wildcard now, so it can be refreshed after
            // the wildcard moves away from it.
            DeviceTypeViewModel deviceTypeViewModelToReset = null;
            var wildcard = _WildcardService.GetWildcard();
            if (wildcard?.DeviceType != null)
            {
                deviceTypeViewModelToReset = Items.FirstOrDefault(x => x.DeviceType.Id == wildcard.DeviceType.Id);
                // If the current holder's device type is locked, the wildcard stays where it is.
                // The locked view is shown for the target item and nothing is assigned.
                if (_DeviceTypeService.IsDeviceTypeLocked(wildcard.DeviceType))
                {
                    EventAggregator.Publish("ShowWildcardPackageLockedView", deviceTypeViewModel);
                    return;
                }
            }

            // Reached when no wildcard is assigned yet or when its holder is not locked.
            _WildcardService.AssignWildcardLicense(deviceTypeViewModel.DeviceType.DeviceTypeGuid);


            // Refreshes the previous holder and the new one from the service instead of reloading
            // the whole list. A null previous holder is ignored by UpdateDeviceTypeViewModel.
            UpdateDeviceTypeViewModel(deviceTypeViewModelToReset);
            UpdateDeviceTypeViewModel(deviceTypeViewModel);
        }

        private void UpdateDeviceTypeViewModel(DeviceTypeViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            // Reads the device type again by id and updates the existing view model in place, so
            // its position in Items and in the view stays the same.
            var deviceType = _DeviceTypeService.GetDeviceTypeById(viewModel.DeviceType.Id);
            viewModel.Update(deviceType);
        }

        private void OnShowDetailsCommand(DeviceTypeViewModel deviceTypeViewModel)
        {
            EventAggregator.Publish("ShowDeviceDetailsView", deviceTypeViewModel);
        }

        private void OnRemoveCommand(DeviceTypeViewModel deviceTypeViewModel)
        {
            if (deviceTypeViewModel == null)
            {
                return;
            }

            RemoveDeviceTypeResult result = TryRemoveDeviceType(deviceTypeViewModel);

            switch (result)
            {
                // After a removal the list is rebuilt, and licenses are told to reload with no ids
                // marked new. This view model also subscribes to LicensesContentChanged, so it
                // handles its own event through OnDbContentChanged as well.
                case RemoveDeviceTypeResult.Ok:
                    LoadData();
                    EventAggregator.Publish("LicensesContentChanged", Enumerable.Empty<long>());
                    break;
                // DbLocked has no case here, so a removal refused because the store is read-only
                // changes nothing on screen.
                case RemoveDeviceTypeResult.DeviceLocked:
                    EventAggregator.Publish("ShowPackageLockedView", deviceTypeViewModel);
                    break;
            }
        }

        /// <summary>
        /// Outcome of TryRemoveDeviceType: Ok when the removal went through, DeviceLocked when the
        /// service raised PackageLockedException, DbLocked when the store was read-only inside the
        /// transaction.
        /// </summary>
        private enum RemoveDeviceTypeResult
        {
            Ok,
            DeviceLocked,
            DbLocked
        }


        private RemoveDeviceTypeResult TryRemoveDeviceType(DeviceTypeViewModel deviceTypeViewModel)
        {
            // Starts as Ok and is overwritten from inside the transaction lambda, which captures
            // this local.
            RemoveDeviceTypeResult result = RemoveDeviceTypeResult.Ok;

            try
            {
                _DataAccessService.DoInTransaction(() =>
                {
                    if (_DataAccessService.IsReadOnly)
                    {
                        result = RemoveDeviceTypeResult.DbLocked;
                        // The throw skips the rest of the transaction body, and the DtmException
                        // is caught below, so the caller sees only DbLocked.
                        throw new DtmException();
                    }

                    try
                    {
                        _DeviceTypeService.RemoveDeviceType(deviceTypeViewModel.DeviceType);
                    }
                    catch (PackageLockedException)
                    {
                        result = RemoveDeviceTypeResult.DeviceLocked;
                    }
                });
            }

            catch (DtmException)
            {
            }


            return result;
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // Read on every navigation, even when the data is not reloaded.
            IsReadOnly = _DataAccessService.IsReadOnly;
            RemoveCommand.IsEnabled = !IsReadOnly;
            LoadDataIfNecessary();
        }


        public void ShowDraggingPackagesControl(List<string> draggedFiles)
        {
            EventAggregator.Publish("PackagesDragged", draggedFiles);
        }

        public void SetLicenseView()
        {
            EventAggregator.Publish("DisplayContentModeChanged",
                new DisplayContentModeChangedArg { ContentType = DisplayContentType.Licenses });
        }

        private void LoadDataIfNecessary()
        {
            if (_IsDataLoaded)
            {
                return;
            }

            LoadData();
        }

        private void LoadData()
        {
            // IsNotMaintainedExists is recomputed on every reload, so it turns false once no
            // unmaintained package remains.
            var isNotMaintainedExists = false;
            Items.Clear();
            foreach (DeviceTypeObject deviceTypeObject in _DeviceTypeService.GetDeviceTypes())
            {
                var deviceTypeViewModel = new DeviceTypeViewModel(LoggerFacade, _CatalogLocator,deviceTypeObject);
                Items.Add(deviceTypeViewModel);

                // A null IsNotMaintained counts as maintained; only an explicit true sets the
                // flag.
                if (deviceTypeViewModel.IsNotMaintained != null)
                {
                    if (deviceTypeViewModel.IsNotMaintained.Value)
                    {
                        isNotMaintainedExists = true;
                    }
                }
            }

            IsNotMaintainedExists = isNotMaintainedExists;

            // Consumers get the live Items collection, and FilterPackagesViewModel rebuilds its
            // filter groups from it.
            EventAggregator.Publish("PackagesContentLoaded", Items);

            _IsDataLoaded = true;
        }

        public bool IsNotMaintainedExists
        {
            get => _IsNotMaintainedExists;
            set
            {
                // The error status message is sent only when SetProperty reports a change to true.
                // Repeated reloads that still contain unmaintained device types therefore do not
                // send it again.
                if (SetProperty(ref _IsNotMaintainedExists, value))
                {
                    if (value)
                    {
                        _NotificationService.SendStatusMessage(new StatusMessage
                        {
                            Caption = LocalizationHelper.L("Not maintained device types"),
                            MessageType = StatusMessageType.Error
                        });
                    }
                }
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // Package changes and license changes both trigger a full reload of the device type
            // list.
            EventAggregator.Subscribe("PackagesContentChanged", OnDbContentChanged);
            EventAggregator.Subscribe("LicensesContentChanged", OnDbContentChanged);
            EventAggregator.Subscribe("FilterPackagesChanged", OnFilterChanged);
            EventAggregator.Subscribe("DatabaseInReadOnlyMode", OnDatabaseInReadOnlyMode);
        }

        private void OnDatabaseInReadOnlyMode(object obj)
        {
            // The payload must be a bool; any other payload throws on the cast.
            IsReadOnly = (bool)obj;
        }

        private void OnDbContentChanged(object obj)
        {
            LoadData();
        }

        private void OnFilterChanged(object obj)
        {
            FilterPackagesChangedArg filterArgs = obj as FilterPackagesChangedArg;

            if (filterArgs == null)
            {
                return;
            }

            _Filters = filterArgs.Filters;
            // Refresh runs ItemsSource_Filter again for each item, so _Filters must be set first.
            ItemsSource.View.Refresh();

            EventAggregator.Publish("PackagesContentFiltered", ItemsSource.View.Cast<DeviceTypeViewModel>().ToList());
        }

        private void ItemsSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            if (_Filters == null)
            {
                e.Accepted = true;
                return;
            }

            // Same rule as the license list: an item passes a group if any selected filter item in
            // it accepts the item, and it must pass every group. A group with no selected item
            // rejects everything, while an empty filter list accepts all.
            var isAcceptedByAllFilters = _Filters.Select(filterGroup =>
                       filterGroup.Items.Where(x => x.IsSelected).Select(filter =>
                       filter.TryAccept(e.Item as DeviceTypeViewModel)).Any(isAccepted => isAccepted)).All(
                isAcceptedInThisFilter => isAcceptedInThisFilter);

            if (!isAcceptedByAllFilters)
            {
                e.Accepted = false;
                return;
            }

            e.Accepted = true;
        }
    }
}
