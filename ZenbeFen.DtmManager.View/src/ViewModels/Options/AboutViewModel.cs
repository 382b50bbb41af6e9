/*
 * Fills the About view with manager and technology versions, supported protocols, and the last
 * imported license and package. It closes by publishing "CloseAboutView". Everything is reloaded
 * on each navigation, and LoadInfo also caches a plain-text summary that CopyAboutTextToClipboard
 * puts on the clipboard. Any "LayoutMouseUp" event runs the close path, since that subscription is
 * made in the constructor rather than on navigation.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    internal class AboutViewModel : BaseNavigationViewModel
    {
        private string _ManagerVersionDescription;

        private string _TechnologyVersionDescription;

        private string _SupportedProtocolsDescription;

        private string _LastLicenseDescription;

        private string _LastLicenseImportDescription;

        private string _LastPackageImportDescription;

        private readonly ILicenseService _LicenseService;

        private readonly IDeviceTypeService _DeviceTypeService;

        private readonly ISupportedInfoService _SupportedInfoService;

        /// <summary>
        /// Cached summary built at the end of LoadInfo. It stays unset until the first navigation
        /// and reflects the values of the last one.
        /// </summary>
        private string _CommonAboutText;

        public string ManagerVersionDescription
        {
            get => _ManagerVersionDescription;
            set
            {
                SetProperty(ref _ManagerVersionDescription, value, "ManagerVersionDescription");
            }
        }

        public string TechnologyVersionDescription
        {
            get => _TechnologyVersionDescription;
            set
            {
                SetProperty(ref _TechnologyVersionDescription, value, "TechnologyVersionDescription");
            }
        }

        public string SupportedProtocolsDescription
        {
            get => _SupportedProtocolsDescription;
            set
            {
                SetProperty(ref _SupportedProtocolsDescription, value, "SupportedProtocolsDescription");
            }
        }

        public string LastLicenseDescription
        {
            get => _LastLicenseDescription;
            set
            {
                SetProperty(ref _LastLicenseDescription, value, "LastLicenseDescription");
            }
        }

        public string LastLicenseImportDescription
        {
            get => _LastLicenseImportDescription;
            set
            {
                SetProperty(ref _LastLicenseImportDescription, value, "LastLicenseImportDescription");
            }
        }

        public string LastPackageImportDescription
        {
            get => _LastPackageImportDescription;
            set
            {
                SetProperty(ref _LastPackageImportDescription, value, "LastPackageImportDescription");
            }
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// The labels are static and looked up through LocalizationHelper.L on every read. They are
        /// shared by the view and GetCommonAboutText.
        /// </summary>
        public static string TitleLabel1 => LocalizationHelper.L("ZenbeFen");

        public static string TitleLabel2 => LocalizationHelper.L("iDTM Manager (BASE)");

        public static string LicenseTypeLabel => LocalizationHelper.L("License Type: Freeware / Full Version / Volume License");

        public static string ManagerVersionLabel => LocalizationHelper.L("iDTM Manager Version:");

        public static string TechnologyVersionLabel => LocalizationHelper.L("FDI Technology Version (Host):");

        public static string SupportLabel => LocalizationHelper.L("Support / Device Type Activation:");

        public static string PoweredLabel => LocalizationHelper.L("Powered by iDTM Technology - 2018");

        public static string DeviceTypeRegistrationLink => "www.catalog-site.example";

        public AboutViewModel(ISupportedInfoService supportedInfoService, IDeviceTypeService deviceTypeService, ILicenseService licenseService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _SupportedInfoService = supportedInfoService;
            _DeviceTypeService = deviceTypeService;
            _LicenseService = licenseService;
            CloseCommand = new Command(OnCloseCommand)
            {
                IsEnabled = true
            };
            // Subscribed once per instance in the constructor. The handler ignores its payload and
            // just closes.
            base.EventAggregator.Subscribe("LayoutMouseUp", OnLayoutMouseUp, false);
        }

        public void CopyAboutTextToClipboard()
        {
            // Copies the text cached by the last LoadInfo, not a fresh rendering of the current
            // properties.
            Clipboard.SetText(_CommonAboutText);
        }

        private string GetCommonAboutText()
        {
            // Only the title, license type, version, support and powered-by lines go into the
            // summary; protocol and import details are left out. Label and value are separated by
            // a tab, so a manager version line ends with a tab and then, for example, 2.1.5.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(TitleLabel1);
            stringBuilder.AppendLine(TitleLabel2);
            stringBuilder.AppendLine(LicenseTypeLabel);
            stringBuilder.AppendLine(TechnologyVersionLabel + "\t" + TechnologyVersionDescription);
            stringBuilder.AppendLine(ManagerVersionLabel + "\t" + ManagerVersionDescription);
            stringBuilder.AppendLine(SupportLabel + "\t" + DeviceTypeRegistrationLink);
            stringBuilder.AppendLine(PoweredLabel);
            return stringBuilder.ToString();
        }

        private void OnLayoutMouseUp(object o)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            // CanExecute is checked first, so a disabled CloseCommand also blocks closing from the
            // mouse-up path.
            if (CloseCommand.CanExecute(null))
            {
                CloseCommand.Execute(null);
            }
        }

        private void OnCloseCommand()
        {
            // The view model itself is the payload, so the listener can tell which instance asked
            // to close.
            EventAggregator.Publish("CloseAboutView", this);
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            // Base navigation runs first, then every description is reloaded, so each visit shows
            // current service data.
            LoadInfo();
        }

        private void LoadInfo()
        {
            // The version descriptions must be set before GetCommonAboutText runs at the end,
            // because the summary reads them from these properties.
            Version managerVersion = _SupportedInfoService.GetManagerVersion();
            ManagerVersionDescription = VersionToString(managerVersion);
            Version supportedFdiTechnologyVersion = _SupportedInfoService.GetSupportedFdiTechnologyVersion();
            TechnologyVersionDescription = VersionToString(supportedFdiTechnologyVersion);
            LoadProtocolsInfo();
            LoadLicenseInfo();
            LoadDeviceTypeInfo();
            _CommonAboutText = GetCommonAboutText();
        }

        private void LoadProtocolsInfo()
        {
            string[] supportedProtocols = _SupportedInfoService.GetSupportedProtocols();
            // Joined with comma and space: protocols A and B give "A, B", and an empty array gives
            // an empty string.
            SupportedProtocolsDescription = string.Join(", ", supportedProtocols);
        }

        private void LoadDeviceTypeInfo()
        {
            ZenbeFen.DtmManager.Interfaces.TransferObjects.DeviceTypeObject lastImportedDeviceType = _DeviceTypeService.LastImportedDeviceType;
            if (lastImportedDeviceType == null)
            {
                // A null last device type clears the description instead of leaving a value from
                // an earlier navigation.
                LastPackageImportDescription = null;
            }
            else
            {
                // The import time is formatted with CurrentUICulture rather than the formatting
                // culture.
                LastPackageImportDescription = lastImportedDeviceType.Package.Imported.ToString(CultureInfo.CurrentUICulture);
            }
        }

        private void LoadLicenseInfo()
        {
            ZenbeFen.DtmManager.Interfaces.TransferObjects.LicenseObject lastImportedLicense = _LicenseService.GetLastImportedLicense();
            if (lastImportedLicense == null)
            {
                // Both license fields are cleared together, so they do not show a mix of old and
                // new data.
                LastLicenseDescription = null;
                LastLicenseImportDescription = null;
            }
            else
            {
                // Version 3 with a Published value P produces "v3 / P".
                LastLicenseDescription = $"v{lastImportedLicense.Version} / {lastImportedLicense.Published}";
                LastLicenseImportDescription = lastImportedLicense.Imported.ToString(CultureInfo.CurrentUICulture);
            }
        }

        private static string VersionToString(Version version)
        {
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
    }
}
