/*
 * Shows the UIPs of the current device type's package and lets the user toggle each one's
 * restriction through IUipService. On navigation it copies the read-only flag from
 * IDataModeService, rebuilds Items and writes the count. It then asks asynchronously whether UIP
 * settings are configured. A "DatabaseInReadOnlyMode" event keeps IsReadOnly and the enabled state
 * of ChangeRestrictionCommand in step. ShowUipsSettingsCommand only publishes
 * "ShowUipSettingsView" for a listener to handle.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Details.Tabs
{
    internal class UipsTabViewModel : DeviceTypeTabViewModel
    {
        private ListCollectionView _ItemsSource;

        private string _ItemsInfo;

        private readonly IUipService _UipService;

        private readonly IDataModeService _DataModeService;

        /// <summary>
        /// Mirrors the database read-only mode. ChangeRestrictionCommand is enabled exactly when
        /// this is false.
        /// </summary>
        private bool _IsReadOnly;

        private bool _IsUipsSettingsConfigured;

        public override int OrderHint => 2;

        public ObservableCollection<UipViewModel> Items { get; } = new ObservableCollection<UipViewModel>();


        public ListCollectionView ItemsSource
        {
            get => _ItemsSource;
            private set
            {
                SetProperty(ref _ItemsSource, value, "ItemsSource");
            }
        }

        public bool IsUipsSettingsConfigured
        {
            get => _IsUipsSettingsConfigured;
            set
            {
                SetProperty(ref _IsUipsSettingsConfigured, value, "IsUipsSettingsConfigured");
            }
        }

        public string ItemsInfo
        {
            get => _ItemsInfo;
            set
            {
                SetProperty(ref _ItemsInfo, value, "ItemsInfo");
            }
        }

        public bool IsReadOnly
        {
            get => _IsReadOnly;
            set
            {
                SetProperty(ref _IsReadOnly, value, "IsReadOnly");
            }
        }

        public Command<UipViewModel> ChangeRestrictionCommand { get; }

        public ICommand ShowUipsSettingsCommand { get; }

        public UipsTabViewModel(IUipService uipService, IDataModeService dataModeService, ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _UipService = uipService;
            _DataModeService = dataModeService;
            Text = LocalizationHelper.L("UIPs");
            ItemsSource = new ListCollectionView(Items);
            ChangeRestrictionCommand = new Command<UipViewModel>(OnChangeRestrictionCommand)
            {
                IsEnabled = true
            };
            ShowUipsSettingsCommand = new Command(OnShowUipsSettingsCommand)
            {
                IsEnabled = true
            };
        }

        protected override void SubscribeEvents()
        {
            // Base subscriptions are made first so they are kept. The event payload must be a
            // boxed bool, since the handler casts it directly.
            base.SubscribeEvents();
            base.EventAggregator.Subscribe("DatabaseInReadOnlyMode", OnDatabaseInReadOnlyMode, false);
        }

        private void OnShowUipsSettingsCommand()
        {
            EventAggregator.Publish("ShowUipSettingsView", this);
        }

        private void OnDatabaseInReadOnlyMode(object obj)
        {
            IsReadOnly = (bool)obj;
            // Keeps the toggle command disabled while the database is read-only, the same rule
            // OnNavigateTo applies.
            ChangeRestrictionCommand.IsEnabled = !IsReadOnly;
        }

        private void OnChangeRestrictionCommand(UipViewModel uipViewModel)
        {
            // A restricted UIP is written as unrestricted and the reverse. The row's Update runs
            // only after the service call has stored the new value.
            bool isRestricted = !uipViewModel.IsRestricted;
            _UipService.SetRestriction(uipViewModel.Uip, isRestricted);
            uipViewModel.Update();
        }

        public override async void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            // The service value seeds the state on every navigation; later changes arrive through
            // the DatabaseInReadOnlyMode event.
            IsReadOnly = _DataModeService.IsReadOnly;
            ChangeRestrictionCommand.IsEnabled = !IsReadOnly;
            ClearUips();
            LoadUips();
            FormatItemsInfo();
            // Items are already loaded before this await, so the list is filled while the settings
            // query runs. Continuing on the captured context sets IsUipsSettingsConfigured on the
            // context that called OnNavigateTo.
            IUipSettingsLogic val = await _UipService.GetSettingsAsync().ConfigureAwait(continueOnCapturedContext: true);
            IsUipsSettingsConfigured = val.IsConfigured;
        }

        private void FormatItemsInfo()
        {
            ItemsInfo = $"[{Items.Count}]";
        }

        private void LoadUips()
        {
            foreach (ZenbeFen.DtmManager.Interfaces.TransferObjects.UipObject item in base.Subject.DeviceType.Package.Uips)
            {
                UipViewModel uipViewModel = new UipViewModel(item);
                Items.Add(uipViewModel);
            }
        }

        private void ClearUips()
        {
            Items.Clear();
        }
    }
}
