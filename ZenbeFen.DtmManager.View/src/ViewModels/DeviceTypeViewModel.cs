/*
 * Wraps one DeviceTypeObject for display, turning its manufacturer, package, license,
 * classification, revision and communication data into bindable strings and flags. The constructor
 * calls Update first, because TextPresentation and every pass-through getter read DeviceType.
 * Update can be called again later to swap in a new object and re-raise change notifications for
 * the stored properties. Expression-bodied details such as DeviceDetails or AttachmentsDetails are
 * recomputed on every read but raise no change notification of their own. OpenUrlCommand opens a
 * manufacturer link and switches itself off for good after an empty URL or a failed start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Infrastructure.CustomProcessingLogic;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using JetBrains.Annotations;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    public class DeviceTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed with DeviceType to DeviceTypeLogic on every Update to choose ImageSource.
        /// </summary>
        private readonly ICatalogLocator _CatalogLocator;

        private bool _IsWildcardUsed;
        private bool _IsLicenseUsed;
        private TriState _RemoveState;
        /// <summary>
        /// Nullable: stays null when the device type has no license, so "not maintained" only has
        /// meaning for licensed types.
        /// </summary>
        private bool? _IsNotMaintained;
        private string _ImageSource;
        private TriState _WildcardState;
        private SignatureStatus _SignatureStatus;
        private CertificateStatus _CertificateStatus;
        //device details/info
        private string _ManufacturerUrl;
        /// <summary>
        /// Filled from the manufacturer in Update, or set to empty when the manufacturer is null.
        /// </summary>
        private string _ManufacturerContact;
        private string _Classification;
        private string _SupportedDeviceRevisions;
        private string _Communication;
        private string _CommunicationManufacturerId;
        private string _CommunicationModelId;
        private string _CommunicationProtocolVersion;
        /// <summary>
        /// Receives the exception when starting the URL process fails.
        /// </summary>
        private readonly ILoggerFacade _Logger;

        public DeviceTypeObject DeviceType { get; private set; }
        public string ManufacturerName => DeviceType.Manufacturer.ManufacturerName;
        public string DeviceTypeName => DeviceType.DeviceTypeName;
        public string Protocol => DeviceType.Manufacturer.Protocol.ProtocolName;
        public string PackageGuid => DeviceType.Package.PackageGuid;
        public Version PackageFdiTechVersion => DeviceType.Package.FdiTechVersion;
        public DateTime PackageImported => DeviceType.Package.Imported;

        public TriState RemoveState
        {
            get { return TriState.False; }
            set { SetProperty(ref _RemoveState, TriState.False, nameof(RemoveState)); }
        }

        public TriState WildcardState
        {
            get { return TriState.False; }
            set { SetProperty(ref _WildcardState, TriState.False, nameof(WildcardState)); }
        }
        public bool IsWildcardUsed
        {
            get
            {
                return _IsWildcardUsed;
            }
            private set
            {
                SetProperty(ref _IsWildcardUsed, value, nameof(IsWildcardUsed));
            }
        }
        public bool IsLicenseUsed
        {
            get
            {
                return _IsLicenseUsed;
            }
            private set
            {
                SetProperty(ref _IsLicenseUsed, value, nameof(IsLicenseUsed));
            }
        }
        public bool? IsNotMaintained
        {
            get
            {
                return _IsNotMaintained;
            }
            private set
            {
                SetProperty(ref _IsNotMaintained, value, nameof(IsNotMaintained));
            }
        }
        public string ImageSource
        {
            get { return _ImageSource; }
            set { SetProperty(ref _ImageSource, value, nameof(ImageSource)); }
        }
        public SignatureStatus SignatureStatus
        {
            get { return _SignatureStatus; }
            set { SetProperty(ref _SignatureStatus, value, nameof(SignatureStatus)); }
        }
        public CertificateStatus CertificateStatus
        {
            get { return _CertificateStatus; }
            set { SetProperty(ref _CertificateStatus, value, nameof(CertificateStatus)); }
        }
        /// <summary>
        /// The type code goes through ToHexX4 and is shown next to the classification name, all
        /// inside square brackets.
        /// </summary>
        public string DeviceDetails => $"[{DeviceType.DeviceTypeCode.ToHexX4()}, {DeviceType.Classification.DeviceClassificationName}]";
        /// <summary>
        /// Shows localized labels with the package's document count and UIP count.
        /// </summary>
        public string AttachmentsDetails => $"[{LocalizationHelper.L("Attachments")} {DeviceType.Package.Documents.Count}, {LocalizationHelper.L("UIPs")} {DeviceType.Package.Uips.Count}]";
        public string VersionDetails => $"{DeviceType.Package.Version}";
        public string FdiVersionDetails => $"{DeviceType.Package.FdiTechVersion}";
        public string ManufacturerUrl
        {
            get { return _ManufacturerUrl; }
            protected set { SetProperty(ref _ManufacturerUrl, value, nameof(ManufacturerUrl)); }
        }
        public string ManufacturerContact
        {
            get { return _ManufacturerContact; }
            protected set { SetProperty(ref _ManufacturerContact, value, nameof(ManufacturerContact)); }
        }
        public string Classification
        {
            get { return _Classification; }
            protected set { SetProperty(ref _Classification, value, nameof(Classification)); }
        }
        public string SupportedDeviceRevisions
        {
            get { return _SupportedDeviceRevisions; }
            protected set { SetProperty(ref _SupportedDeviceRevisions, value, nameof(SupportedDeviceRevisions)); }
        }
        public string Communication
        {
            get { return _Communication; }
            protected set { SetProperty(ref _Communication, value, nameof(Communication)); }
        }
        public string CommunicationManufacturerID
        {
            get { return _CommunicationManufacturerId; }
            protected set { SetProperty(ref _CommunicationManufacturerId, value, nameof(CommunicationManufacturerID)); }
        }
        public string CommunicationModelID
        {
            get { return _CommunicationModelId; }
            protected set { SetProperty(ref _CommunicationModelId, value, nameof(CommunicationModelID)); }
        }
        public string CommunicationProtocolVersion
        {
            get { return _CommunicationProtocolVersion; }
            protected set { SetProperty(ref _CommunicationProtocolVersion, value, nameof(CommunicationProtocolVersion)); }
        }

        /// <summary>
        /// Takes the URL as its parameter; it starts enabled, and only OnOpenUrlCommand turns it
        /// off.
        /// </summary>
        public Command<string> OpenUrlCommand { get; private set; }

        [NotNull]
        public string TextPresentation { get; private set; }

        /// <summary>
        /// Update must run before TextPresentation is built, because the builder reads DeviceType
        /// through ManufacturerName, DeviceTypeName and Classification.
        /// </summary>
        public DeviceTypeViewModel(ILoggerFacade loggerFacade,ICatalogLocator catalogLocator, DeviceTypeObject deviceType)
        {
            _Logger = loggerFacade;
            _CatalogLocator = catalogLocator;
            Update(deviceType);

            var builder = new StringBuilder();
            // Format items 0 and 1 each appear twice, once in decimal and once in hex; for
            // example, manufacturer code 26 and type code 255 give "26 255 0x1A 0xFF" after the
            // names and classification.
            TextPresentation = builder.Append(ManufacturerName).Append(' ').Append(DeviceTypeName).Append(' ')
                   .Append(DeviceType.Classification.DeviceClassificationName).Append(' ')
                   .AppendFormat("{0:D} {1:D} 0x{0:X} 0x{1:X}", DeviceType.Manufacturer.ManufacturerCode,
                                 DeviceType.DeviceTypeCode).ToString();

            OpenUrlCommand = new Command<string>(OnOpenUrlCommand)
            {
                IsEnabled = true
            };
        }

        /// <summary>
        /// A blank or whitespace URL, or an exception while starting the process, disables the
        /// command, and nothing in this class enables it again.
        /// </summary>
        private void OnOpenUrlCommand(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                OpenUrlCommand.IsEnabled = false;
                return;
            }

            string normalizedUrl = NormalizeUrl(url);
            try
            {
#pragma warning disable S4036 // Executables should be started securely
                Process.Start(new ProcessStartInfo(normalizedUrl)); // nosec
#pragma warning restore S4036 // Executables should be started securely
            }
            catch (Exception e)
            {
                // The error is logged with its message and is not rethrown, so a bad link cannot
                // break the view.
                _Logger.Error(e.Message, e);
                OpenUrlCommand.IsEnabled = false;
            }
        }

        private string NormalizeUrl(string url)
        {
            string normalizedUrl = url.Trim();
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                return normalizedUrl;
            }
            normalizedUrl = "http://" + normalizedUrl;
            return normalizedUrl;
        }

        /// <summary>
        /// Replaces the wrapped object and refreshes every stored property through SetProperty,
        /// which raises change notifications for the bindings.
        /// </summary>
        public void Update(DeviceTypeObject deviceType)
        {
            DeviceType = deviceType;

            IsWildcardUsed = deviceType.WildcardLicense != null;
            IsLicenseUsed = deviceType.LicenseDeviceType != null;
            // Must follow the IsLicenseUsed assignment, because IsDeviceMaintained reads it. The
            // lifted negation keeps null as null and turns true into false.
            IsNotMaintained = !IsDeviceMaintained();

            DeviceTypeLogic catalogLogic = new DeviceTypeLogic(_CatalogLocator, DeviceType);
            // Builds a new DeviceTypeLogic on each Update so the image matches the object just
            // assigned.
            ImageSource = catalogLogic.AppropriateImageSource;

            SignatureStatus = deviceType.Package.SignatureStatus;
            CertificateStatus = deviceType.Package.CertificateStatus;

            if (deviceType.Manufacturer == null)
            {
                ManufacturerUrl = string.Empty;
                ManufacturerContact = string.Empty;
            }
            else
            {
                ManufacturerUrl = deviceType.Manufacturer.ManufacturerUrl;
                ManufacturerContact = deviceType.Manufacturer.ManufacturerContact;
            }

            if (deviceType.Classification == null)
            {
                Classification = string.Empty;
            }
            else
            {
                Classification = deviceType.Classification.DeviceClassificationName;
            }

            if (deviceType.DeviceTypeRevisions == null)
            {
                SupportedDeviceRevisions = string.Empty;
            }
            else
            {
                // Revisions with a null value are skipped; values 1, null and 3 give "1 / 3".
                SupportedDeviceRevisions = string
                    .Join(" / ", deviceType.DeviceTypeRevisions.Where(x => x.DeviceTypeRevision != null)
                                           .Select(x => x.DeviceTypeRevision));
            }

            if (deviceType.CommunicationInterfaces == null)
            {
                Communication = string.Empty;
                CommunicationProtocolVersion = string.Empty;
            }
            else
            {
                // Profiles from every interface that has any are flattened into one list, and
                // entries with empty names are left out before joining with ", ".
                Communication = string.Join(", ",
                                            deviceType.CommunicationInterfaces.Where(x => x.Profiles != null)
                                                      .SelectMany(x => x.Profiles)
                                                      .Where(x => !string.IsNullOrEmpty(x.CommunicationProfileName))
                                                      .Select(x => x.CommunicationProfileName));
                // Joins one version per interface, with no filtering, so the order follows
                // CommunicationInterfaces.
                CommunicationProtocolVersion =
                    string.Join(", ", deviceType.CommunicationInterfaces.Select(x => x.Version));
            }
            // "X2" pads to at least two uppercase hex digits: 5 becomes "0x05" and 300 becomes
            // "0x12C".
            CommunicationManufacturerID = "0x" + deviceType.Manufacturer.ManufacturerCode.ToString("X2");
            CommunicationModelID = "0x" + deviceType.DeviceTypeCode.ToString("X2");
        }

        /// <summary>
        /// Returns null when no license is used. With a NotMaintained date it returns true while
        /// that date is still after the current UTC time, and with no date it returns true.
        /// </summary>
        private bool? IsDeviceMaintained()
        {
            if (!IsLicenseUsed)
            {
                return null;
            }
            
            if (DeviceType.LicenseDeviceType.NotMaintained != null)
            {
                return DeviceType.LicenseDeviceType.NotMaintained.Value > DateTime.UtcNow;
            }

            return true;
        }
    }
}
