/*
 * Backs the package management screen. Its two commands only publish events asking for the package
 * or license import views, and it shows text about the most recently imported license. That text
 * is refreshed at construction and on each LicensesContentChanged event. Read-only mode comes from
 * the data mode service on each navigation and from DatabaseInReadOnlyMode events, and it disables
 * both commands.
 */
using System;
using System.Globalization;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class ManagePackagesViewModel : BaseNavigationViewModel
    {
        private readonly IDataModeService _DataModeService;
        private readonly ILicenseService _LicenseService;
        private const string BralaTiaSite = "bralatia.com";

        #region Properties

        public Command ImportPackagesCommand { get; }
        public Command ImportLibraryLicenseCommand { get; }

        #endregion

        #region Constructors

        public ManagePackagesViewModel(
            IDataModeService dataModeService,
            ILicenseService licenseService,
            ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _DataModeService = dataModeService;
            _LicenseService = licenseService;
            ImportPackagesCommand = new Command(OnImportPackagesCommand) { IsEnabled = true };
            ImportLibraryLicenseCommand = new Command(OnImportLibraryLicenseCommand) { IsEnabled = true };
            // Subscribed in the constructor, so refreshes happen even before the view is navigated
            // to; DatabaseInReadOnlyMode is subscribed separately in SubscribeEvents.
            EventAggregator.Subscribe("LicensesContentChanged", new Action<object>(_ => UpdateLastImportedLicenseInfo()), false);

            UpdateLastImportedLicenseInfo();
        }

        private void UpdateLastImportedLicenseInfo()
        {
            var license = _LicenseService.GetLastImportedLicense();
            // With a last imported license, the text shows its import time as day/month/two-digit
            // year, each part formatted with the invariant culture. Without one, it falls back to
            // the site constant. Either way the result passes through LocalizationHelper.L.
            LastImportedLicenseInfo = license != null
                ? LocalizationHelper.L(
                    $@"(last import {license.Imported.ToString("dd", CultureInfo.InvariantCulture)
                    }/{license.Imported.ToString("MM", CultureInfo.InvariantCulture)
                    }/{license.Imported.ToString("yy", CultureInfo.InvariantCulture)})")
                : LocalizationHelper.L(BralaTiaSite);
        }

        #endregion


        private bool _IsReadOnly;

        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set
            {
                // Commands are toggled only when the value actually changes; both start enabled,
                // matching the initial false.
                if (SetProperty(ref _IsReadOnly, value))
                {
                    ImportPackagesCommand.IsEnabled = !value;
                    ImportLibraryLicenseCommand.IsEnabled = !value;
                }
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            EventAggregator.Subscribe("DatabaseInReadOnlyMode", new Action<object>(OnDatabaseInReadOnlyMode), false);
        }

        private void OnDatabaseInReadOnlyMode(object obj)
        {
            // The event payload must be a boxed bool, or the cast throws.
            IsReadOnly = (bool)obj;
        }

        #region Methods

        private string _LastImportedLicenseInfo;

        public string LastImportedLicenseInfo
        {
            get { return _LastImportedLicenseInfo; }
            private set { SetProperty(ref _LastImportedLicenseInfo, value); }
        }


        private void OnImportLibraryLicenseCommand()
        {
            EventAggregator.Publish("ShowImportLicensesView", this);
        }

        private void OnImportPackagesCommand()
        {
            EventAggregator.Publish("ShowImportPackagesView", this);
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            IsReadOnly = _DataModeService.IsReadOnly;
        }

        #endregion
    }
}
