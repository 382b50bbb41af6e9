/*
 * Runs a three-step wizard for importing FDI device packages. The location step collects files and
 * folders; the preparations step scans them, reads each package and checks it for conflicts; the
 * import step lists the packages that move on to the import. DoWorkAsync stores the device types
 * of every selected, not yet imported package through the package service. For each stored device
 * type it copies the source file into the user packages folder and updates counters for successes,
 * failures, unlisted device types, missing certificates, broken signatures and UIPs. Once no item
 * is left NotSelected, FinishImport publishes "PackagesContentChanged", sends status messages
 * built from those counters and completes the import. A snapshot of the step, counts and items can
 * be replayed later in history mode, where only Close stays available.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Environment;
    using Environment.Interfaces;
    using Environment.Localization;
    using Infrastructure;
    using ZenbeFen.DtmManager.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using ViewModels.Import.PackageSteps;

    internal class ImportPackagesViewModel : BaseStepsViewModel
    {
        /// <summary>
        /// The counters are zeroed by ResetCounters at the start of each DoWorkAsync and on each
        /// OnNavigateTo. The notification texts are built from them.
        /// </summary>
        private int _NoRegistrationCertCount;
        private int _SignatureBrokenCount;
        private int _NotLicensedCount;
        private int _FailureCount;
        private int _SuccessCount;
        private bool _IsHistoryMode;
        private int _UipCounter;

        private readonly ImportStepViewModel _ImportStep;
        private readonly LocationStepViewModel _LocationStep;
        private readonly PreparationsStepViewModel _PreparationsStep;
        private readonly IPackageService _PackageService;
        private readonly IUipService _UipService;
        private readonly IPackageConflictsService _PackageConflictsService;
        private readonly INotificationService _NotificationService;
        private readonly IPackagesLocator _ProductPackagesLocator;
        /// <summary>
        /// Read from the UIP service on every OnNavigateTo. It suppresses the UIP settings
        /// notification once settings are configured.
        /// </summary>
        private bool _IsUipsConfigured;


        public ImportPackagesViewModel(
            IPackageService packageService,
            IUipService uipService,
            IPackageConflictsService packageConflictsService,
            INotificationService notificationService,
            ILoggerFacade loggerFacade,
            IPackagesLocator productPackagesLocator,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _PackageService = packageService;
            _UipService = uipService;
            _PackageConflictsService = packageConflictsService;
            _NotificationService = notificationService;
            _ImportStep = new ImportStepViewModel(LoggerFacade, EventAggregator);
            _LocationStep = new LocationStepViewModel(LoggerFacade, EventAggregator);
            _PreparationsStep = new PreparationsStepViewModel(LoggerFacade, EventAggregator);
            _ProductPackagesLocator = productPackagesLocator;
            // Step order here is the order in which the wizard presents location, preparations and
            // import.
            Steps.Add(_LocationStep);
            Steps.Add(_PreparationsStep);
            Steps.Add(_ImportStep);
        }

        public override string Title => LocalizationHelper.L("FDI Device Packages Import");

        /// <summary>
        /// True only after a saved snapshot has been replayed. In that mode FinishImport neither
        /// publishes content changes nor sends notifications again.
        /// </summary>
        public bool IsHistoryMode
        {
            get { return _IsHistoryMode; }
            set { SetProperty(ref _IsHistoryMode, value); }
        }

        /// <summary>
        /// Private, but raised through SetProperty. The value is copied into and restored from
        /// snapshots together with FailureCount.
        /// </summary>
        private int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value); }
        }

        private int FailureCount
        {
            get { return _FailureCount; }
            set { SetProperty(ref _FailureCount, value); }
        }

        protected override async Task DoWorkAsync()
        {
            // Counters and item states are reset before the first pass, so every item in the
            // import step starts in ImportState None.
            ResetCounters();
            MarkItemsAsWaiting();

            do
            {
                await DoImportInternal();
            }
            while (_ImportStep.Items.Count(x => x.ResolveState == TriState.Selected && x.ImportState == ImportState.None) > 0);
        }

        /// <summary>
        /// Returns true when the pass stored at least one device type. IsImportRunning is true only
        /// during the pass; CancelCurrentImportAsync uses it to decide whether to finish on its
        /// own. A cancellation raised inside the pass marks items as canceled. Any other exception
        /// propagates after the flag is cleared.
        /// </summary>
        private async Task<bool> DoImportInternal()
        {
            bool result;
            try
            {
                IsImportRunning = true;
                var imported = await ImportPackagesAsync();
                SortImportItems();
                result = imported.Count > 0;
            }
            catch (OperationCanceledException)
            {
                MarkItemsAsCanceled();
                result = false;
            }
            finally
            {
                IsImportRunning = false;
            }

            // Items still NotSelected keep the import open. Only when none remain does the import
            // finish.
            if (_ImportStep.Items.Count(x => x.ResolveState == TriState.NotSelected) == 0)
            {
                FinishImport();
            }

            return result;
        }

        /// <summary>
        /// Ready to import should be placed to the top
        /// </summary>
        private void SortImportItems()
        {
            // Walks from the end, and once any non-NotSelected item has been seen, moves each
            // earlier NotSelected item to the end. Example: [N1, S, N2]: N2 is skipped, S sets the
            // flag, N1 moves to the end, giving [S, N2, N1]. Removing at idx only shifts items
            // after it, so the indexes still to visit stay valid.
            var moveDone = false;
            for (var idx = _ImportStep.Items.Count - 1; idx >= 0; idx--)
            {
                var item = _ImportStep.Items[idx];
                if (item.ResolveState != TriState.NotSelected)
                {
                    moveDone = true;
                    continue;
                }

                if (!moveDone)
                {
                    continue;
                }
                _ImportStep.Items.Remove(item);
                _ImportStep.Items.Add(item);
            }
        }

        private void MarkItemsAsCanceled()
        {
            foreach (var packageInfoViewModel in _ImportStep.Items)
            {
                packageInfoViewModel.CancelIfPossible();
            }
        }

        private void FinishImport()
        {
            // In history mode only CompleteImport runs, so replaying a snapshot does not resend
            // content-change events or notifications.
            if (IsHistoryMode == false)
            {
                EventAggregator.Publish("PackagesContentChanged", this);
                ShowNotifications();
            }

            CompleteImport();
        }

        private void MarkItemsAsWaiting()
        {
            foreach (var packageInfoViewModel in _ImportStep.Items)
            {
                // This reset is what lets the loop in DoWorkAsync and the filter in
                // ImportPackagesAsync pick every Selected item on a fresh run.
                packageInfoViewModel.ImportState = ImportState.None;
                packageInfoViewModel.ImportPackageImage = ImportPackageImage.Waiting;
            }
        }

        private void ShowNotifications()
        {
            // Up to four independent status messages are sent. Each is sent only when its
            // formatter returns a non-empty text.
            var unlistedDeviceTypesMessage = FormatUnlistedDeviceTypesMsg();
            if (string.IsNullOrEmpty(unlistedDeviceTypesMessage) == false)
            {
                _NotificationService.SendStatusMessage(
                    new StatusMessage()
                    {
                        Caption = LocalizationHelper.L("Unlisted device types"),
                        Messages = new List<string> { unlistedDeviceTypesMessage },
                        MessageType = StatusMessageType.ImportedListedOnBralaTia
                    });
            }


            var resultMessage = FormatResultMessage();
            if (string.IsNullOrEmpty(resultMessage) == false)
            {
                // The snapshot is taken now, so "show details" later replays this result even if
                // the items change afterwards. ToList makes a new list but shares the item
                // objects.
                var state = GetCurrentState();
                _NotificationService.SendStatusMessage(
                    new StatusMessage()
                    {
                        CanShowDetails = true,
                        Caption = LocalizationHelper.L("FDI Packages imported"),
                        Messages = new List<string> { resultMessage },
                        MessageType = StatusMessageType.ImportUpdateDeviceCatalog,
                        ShowDetailsAction = () => OnShowDetails(state)
                    });
            }


            var uipSettingsMessage = FormatUipSettingsMessage();
            if (string.IsNullOrEmpty(uipSettingsMessage) == false)
            {
                _NotificationService.SendStatusMessage(
                    new StatusMessage()
                    {
                        CanShowDetails = true,
                        Caption = LocalizationHelper.L("Configure UIP's settings"),
                        Messages = new List<string> { uipSettingsMessage },
                        MessageType = StatusMessageType.UIPNotAvailable,
                        ShowDetailsAction = () => EventAggregator.Publish("ShowUipSettingsView", this)
                    });
            }


            var compatibilityWithFdiMessage = FormatCompatibilityWithFdiMessage();
            if (string.IsNullOrEmpty(compatibilityWithFdiMessage) == false)
            {
                _NotificationService.SendStatusMessage(
                    new StatusMessage()
                    {
                        Caption = LocalizationHelper.L("Registration certificate missing"),
                        Messages = new List<string> { compatibilityWithFdiMessage },
                        MessageType = StatusMessageType.NoRegistrationCert
                    });
            }
        }

        private string FormatCompatibilityWithFdiMessage()
        {
            // The text does not include the count; any nonzero value produces the same warning.
            if (_NoRegistrationCertCount == 0)
            {
                return string.Empty;
            }

            return LocalizationHelper.L("The compatibility with FDI is not guaranteed");
        }

        private string FormatUipSettingsMessage()
        {
            // Example: 3 UIPs imported with settings unconfigured at the last navigation gives the
            // warning. 0 UIPs, or configured settings, gives an empty string and no notification.
            if (_UipCounter == 0)
            {
                return string.Empty;
            }

            if (_IsUipsConfigured)
            {
                return string.Empty;
            }


            return LocalizationHelper.L(
                "You imported packages with UIP. UIP access rights unconfigured. Configure UIP's settings in Options -> UIP's settings.");
        }

        private ImportPackagesViewModelState GetCurrentState()
        {
            return
                new ImportPackagesViewModelState
                {
                    CurrentStepIndex = StepsSource.CurrentPosition,
                    SuccessCount = SuccessCount,
                    FailureCount = FailureCount,
                    Items = _ImportStep.Items.ToList()
                };
        }

        /// <summary>
        /// Switches to history mode, jumps to the saved step, replaces the import items and
        /// restores the counts. It then disables every command except Close.
        /// </summary>
        private void SetViewModelState(ImportPackagesViewModelState state)
        {
            IsHistoryMode = true;
            StepsSource.MoveCurrentToPosition(state.CurrentStepIndex);
            _ImportStep.Items.Clear();

            foreach (var item in state.Items)
            {
                _ImportStep.Items.Add(item);
            }
            SuccessCount = state.SuccessCount;
            FailureCount = state.FailureCount;

            ShowPreviousScreenCommandAvailable = false;
            ShowNextScreenCommandAvailable = false;
            StartImportCommandAvailable = false;
            DoneCommandAvailable = false;
            CloseCommandAvailable = true;
            CloseCommand.IsEnabled = true;
        }

        private void OnShowDetails(ImportPackagesViewModelState state)
        {
            // OnNavigateTo recognises this snapshot argument and replays it through
            // SetViewModelState.
            EventAggregator.Publish("ShowImportPackagesView", state);
        }

        private string FormatUnlistedDeviceTypesMsg()
        {
            var msg = string.Empty;
            // _NotLicensedCount counts stored device types that came back without a
            // LicenseDeviceType.
            if (_NotLicensedCount > 0)
            {
                msg = LocalizationHelper.L(
                    "You imported packages that are not listed on bralatia.com. Use wildcard for temporary use or ask device manufacturer to list device type.");
            }
            return msg;
        }

        private void ResetCounters()
        {
            _NoRegistrationCertCount = 0;
            _SignatureBrokenCount = 0;
            _NotLicensedCount = 0;
            _UipCounter = 0;
            // success and failure counting while import running
            // and statistic acummulating
            FailureCount = 0;
            SuccessCount = 0;
        }

        /// <summary>
        /// Example: SuccessCount 3, _NoRegistrationCertCount 1 and _SignatureBrokenCount 0 give "3
        /// FDI Packages imported successfully", the catalog reminder, then "1 No registration
        /// certificate". Each part ends with AppendLine. All counts zero give an empty string, so
        /// no result notification is sent.
        /// </summary>
        private string FormatResultMessage()
        {
            var sb = new StringBuilder();
            if (SuccessCount > 0)
            {
                sb.AppendLine(
                    string.Format(
                        "{0} {1}\r\n{2}",
                        SuccessCount,
                        LocalizationHelper.L("FDI Packages imported successfully"),
                        LocalizationHelper.L(
                            "Please do not miss to update the device catalog in your FDT frame(s).")));
            }

            if (_NoRegistrationCertCount > 0)
            {
                sb.AppendLine(string.Format("{0} {1}",
                    _NoRegistrationCertCount, LocalizationHelper.L("No registration certificate")));
            }

            if (_SignatureBrokenCount > 0)
            {
                sb.AppendLine(string.Format("{0} {1}",
                    _SignatureBrokenCount, LocalizationHelper.L("Signature broken")));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Processes each Selected item still in ImportState None, one device type at a time. A
        /// failed store adds the returned conflicts to the item and skips that device without
        /// counting it. A successful store copies the package file, adds any conflicts that came
        /// back and updates the counters. Returns the names of the stored devices; DoImportInternal
        /// only checks whether the list is empty.
        /// </summary>
        private async Task<List<string>> ImportPackagesAsync()
        {
            var successfullyImportedList = new List<string>();
            foreach (var packageViewModel in _ImportStep.Items)
            {
                // Cancellation is checked once per package, before any of its devices are stored,
                // not between devices of one package.
                CancellationTokenSource.Token.ThrowIfCancellationRequested();
                // Every item becomes the current item in turn, including those skipped just below.
                _ImportStep.SetCurrentItem(packageViewModel);

                if (packageViewModel.ResolveState != TriState.Selected || packageViewModel.ImportState != ImportState.None)
                {
                    continue;
                }

                var package = packageViewModel.PackageInfo;

                // import package devices
                foreach (var packageDevice in package.Devices)
                {
                    var arg = new StoreDeviceTypeArg { Package = package, DeviceType = packageDevice };
                    // The item's answers are passed along on every store call for its devices.
                    arg.Conflicts.AddRange(packageViewModel.GetAnswers());

                    var result = await _PackageService.StoreDeviceTypeAsync(arg);
                    if (result.IsSuccess == false)
                    {
                        packageViewModel.AddConflicts(result.Conflicts);
                        continue;
                    }


                    // The copy is named after the id of the stored device type, so a package with
                    // several devices is copied once per stored device.
                    StoreInUserPackages(result.Package.PackagePath, result.DeviceTypeObject.Id);
                    if (result.Conflicts.IsEmpty == false)
                    {
                        packageViewModel.AddConflicts(result.Conflicts);
                    }

                    if (result.DeviceTypeObject.LicenseDeviceType == null)
                    {
                        _NotLicensedCount++;
                    }

                    // success package import
                    if (string.IsNullOrEmpty(packageViewModel.StateMessage))
                    {
                        packageViewModel.CompleteImport();
                    }


                    if (result.DeviceTypeObject.Package.Uips != null)
                    {
                        // Added once per stored device type, so a package with 2 devices and 3
                        // UIPs adds 6.
                        _UipCounter += result.DeviceTypeObject.Package.Uips.Count;
                    }

                    if (result.DeviceTypeObject.Package.CertificateStatus != CertificateStatus.Valid)
                    {
                        _NoRegistrationCertCount++;
                    }

                    if (result.DeviceTypeObject.Package.SignatureStatus != SignatureStatus.Valid)
                    {
                        _SignatureBrokenCount++;
                    }

                    // device import successfull
                    SuccessCount++;
                    successfullyImportedList.Add(packageDevice.Name);
                }

                // Called after all devices of the package were tried, whether or not any of them
                // failed.
                packageViewModel.Complete();
            }
            return successfullyImportedList;
        }

        /// <summary>
        /// Creates the user packages folder if it is missing, then copies the file there,
        /// overwriting any existing copy. Example: id 42 and source "C:\in\pump.pkg" give
        /// "42.pump.pkg" in that folder.
        /// </summary>
        private void StoreInUserPackages(string packageSourcePath, long packageId)
        {
            var path = _ProductPackagesLocator.GetUserPackagesLocation();
            if (path.Exists == false)
            {
                path.Create();
            }

            var packageFileName = Path.GetFileName(packageSourcePath);
            var storePath =
                Path.Combine(path.FullName, string.Format("{0}.{1}", packageId, packageFileName));
            File.Copy(packageSourcePath, storePath, true);
        }

        protected override async void OnNavigateToStep(BaseStepViewModel stepViewModel)
        {
            // The base handling runs first, then the step is dispatched by its concrete type.
            // Because this method is async void, the preparations scan is not awaited by the
            // caller.
            base.OnNavigateToStep(stepViewModel);

            var preparationsStepViewModel = stepViewModel as PreparationsStepViewModel;
            if (preparationsStepViewModel != null)
            {
                await HandlePreparationsStep(preparationsStepViewModel);
                return;
            }

            var importStepViewModel = stepViewModel as ImportStepViewModel;
            if (importStepViewModel != null)
            {
                HandleImportStep(importStepViewModel);
            }
        }

        /// <summary>
        /// Clears and rebuilds the preparation items each time the step is entered, re-scanning all
        /// sources. Each file is read, and only files that load are checked for conflicts.
        /// IsWaiting stays true for the whole scan.
        /// </summary>
        private async Task HandlePreparationsStep(PreparationsStepViewModel stepViewModel)
        {
            IsWaiting = true;
            stepViewModel.Items.Clear();

            await _LocationStep.ImportSources.ScanFilesAsync();
            var files = _LocationStep.ImportSources.ScannedFiles;

            foreach (var fileName in files)
            {
                var pkgViewModel = new PackageInfoViewModel(fileName);
                // New items go before the first NotSelected item so those stay at the bottom.
                // Example: [A Selected, B NotSelected] plus C gives [A, C, B].
                var nullItem = stepViewModel.Items.FirstOrDefault(x => x.ResolveState == TriState.NotSelected);
                if (nullItem == null)
                {
                    stepViewModel.Items.Add(pkgViewModel);
                }
                else
                {
                    var index = stepViewModel.Items.IndexOf(nullItem);
                    stepViewModel.Items.Insert(index, pkgViewModel);
                }

                stepViewModel.SetCurrentItem(pkgViewModel);

                // A file that fails to load already holds a critical conflict, so the conflict
                // search is skipped for it.
                if (await TryLoadPackage(pkgViewModel) == false)
                {
                    continue;
                }


                var conflicts = _PackageConflictsService.FindConflicts(pkgViewModel.PackageInfo);
                if (conflicts.Any())
                {
                    pkgViewModel.AddConflicts(conflicts);
                }
                else
                {
                    pkgViewModel.SetNoConflict();
                }
            }

            IsWaiting = false;
        }

        private async Task<bool> TryLoadPackage(PackageInfoViewModel pkgViewModel)
        {
            try
            {
                // Only DtmException is caught. Its message becomes a CriticalConflict on the item,
                // and false stops further handling of that file.
                var packageInfo = await _PackageService.ReadPackageAsync(pkgViewModel.PackagePath);
                pkgViewModel.LoadPackage(packageInfo);
            }
            catch (DtmException exception)
            {
                pkgViewModel.AddConflict(new CriticalConflict(exception.Message));
                return false;
            }

            return true;
        }

        private void HandleImportStep(ImportStepViewModel stepViewModel)
        {
            // The import list is rebuilt from the preparation items on every entry, leaving out
            // items whose state is Neither.
            stepViewModel.Items.Clear();
            foreach (var packageInfoViewModel in _PreparationsStep.Items)
            {
                if (packageInfoViewModel.ResolveState == TriState.Neither)
                {
                    continue;
                }


                // The handler is detached before it is attached, so returning here again keeps a
                // single subscription on the same items.
                packageInfoViewModel.ResolveStateChangedByUser -= PackageViewModel_ResolveStateChangedByUser;
                packageInfoViewModel.ResolveStateChangedByUser += PackageViewModel_ResolveStateChangedByUser;
                stepViewModel.Items.Add(packageInfoViewModel);
            }
        }


        /// <summary>
        /// Selecting an item resets it to ImportState None and runs another import pass. Choosing
        /// Neither counts as a failure and may finish the import once no NotSelected items remain.
        /// A change to NotSelected does nothing here.
        /// </summary>
        private async void PackageViewModel_ResolveStateChangedByUser(object sender, PackageInfoViewModel packageInfoViewModel)
        {
            if (packageInfoViewModel.ResolveState == TriState.Selected)
            {
                packageInfoViewModel.ImportState = ImportState.None;
                await DoImportInternal();
            }
            else if (packageInfoViewModel.ResolveState == TriState.Neither)
            {
                FailureCount++;
                if (_ImportStep.Items.Count(x => x.ResolveState == TriState.NotSelected) == 0)
                {
                    FinishImport();
                }
            }
        }

        private LocationStepViewModel GetLocationStep()
        {
            // Returns the same instance that is held in _LocationStep.
            return Steps.First(x => x is LocationStepViewModel) as LocationStepViewModel;
        }

        public async override void OnNavigateTo(object arg)
        {
            // The UIP settings are read before anything else. ConfigureAwait(true) resumes on the
            // captured context before the view-model state is touched.
            var uipSettings = await _UipService.GetSettingsAsync().ConfigureAwait(true);
            _IsUipsConfigured = uipSettings.IsConfigured;

            IsHistoryMode = false;
            ResetCounters();

            var state = arg as ImportPackagesViewModelState;
            // A snapshot argument replays history and returns without the base navigation.
            if (state != null)
            {
                SetViewModelState(state);
                return;
            }

            base.OnNavigateTo(arg);

            // A single string is an IEnumerable of char, not of string, so it is ignored here just
            // like null.
            var fileList = arg as IEnumerable<string>;
            if (fileList == null)
            {
                return;
            }

            var locationStep = GetLocationStep();
            locationStep.AddFilesForImport(fileList);
        }

        protected override Task CancelCurrentImportAsync()
        {
            // With no pass running, items are canceled and the import finished here. During a pass
            // nothing is done here; DoImportInternal marks items as canceled if the pass stops
            // with OperationCanceledException.
            if (IsImportRunning == false)
            {
                MarkItemsAsCanceled();
                FinishImport();
            }

            return Task.FromResult(true);
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            EventAggregator.Publish("CloseImportPackagesView", this);
        }

        protected override void OnDoneCommand()
        {
            base.OnDoneCommand();

            // Done publishes a license content change with an empty id list before closing the
            // view.
            EventAggregator.Publish("LicensesContentChanged", Enumerable.Empty<long>());
            EventAggregator.Publish("CloseImportPackagesView", this);
        }
    }
}
