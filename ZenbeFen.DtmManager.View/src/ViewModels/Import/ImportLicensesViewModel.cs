/*
 * Runs a two-step wizard for importing a device-library license: a location step that holds the
 * license and an import step that receives it. When the user moves to the import step, the license
 * object is copied over from the location step. DoWorkAsync imports the license only if its
 * pre-import status is Valid. It then counts the inserted device types whose manufacturer protocol
 * is known, publishes "LicensesContentChanged" with the inserted ids and sends a status message.
 * Close and Done both publish "CloseImportLicensesView", and a file name passed to OnNavigateTo is
 * queued on the location step.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting.Services;
    using System.Threading.Tasks;
    using ZenbeFen.DtmManager.Environment;
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.DataObjects;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using ZenbeFen.DtmManager.View.ViewModels.Import.LicenseSteps;

    internal class ImportLicensesViewModel : BaseStepsViewModel
    {
        private readonly LocationStepViewModel _LocationStep;
        private readonly ImportStepViewModel _ImportStep;
        private readonly INotificationService _NotificationService;
        private readonly ILicenseService _LicenseService;
        private readonly ILicenseDeviceTypeService _LicenseDeviceTypeService;

        public ImportLicensesViewModel(
            ILicenseService licenseService,
            ILicenseDeviceTypeService licenseDeviceTypeService,
            INotificationService notificationService,
            ILoggerFacade loggerFacade,
            IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _LicenseService = licenseService;
            _LicenseDeviceTypeService = licenseDeviceTypeService;
            _NotificationService = notificationService;
            // Both step view models are created here and share this view model's logger and event
            // aggregator. Adding them to Steps in this order makes the location step come first.
            _LocationStep = new LocationStepViewModel(_LicenseService, LoggerFacade, EventAggregator);
            _ImportStep = new ImportStepViewModel(LoggerFacade, EventAggregator);

            Steps.Add(_LocationStep);
            Steps.Add(_ImportStep);
        }

        public override string Title => LocalizationHelper.L("Device Library License Import");

        protected override async Task DoWorkAsync()
        {
            // A license that is not Valid skips the import and the notification, but
            // CompleteImport below still runs, so the wizard finishes either way.
            if (_ImportStep.License.PreImportStatus == LicensePreImportStatus.Valid)
            {
                var inserted = await _LicenseService.ImportLicensesAsync(_ImportStep.License);
                // Example: inserted ids {5, 7, 9}, where id 7's manufacturer protocol is unknown,
                // gives 2. The message below then reads "2 listed device types".
                var knownProtocols = GetDeviceTypesCountWithKnownProtocol(inserted);

                EventAggregator.Publish("LicensesContentChanged", inserted);

                // A count of 1 takes the singular text and more than 1 the plural. A count of 0
                // falls through to "No new device types added", which also covers an empty
                // inserted list.
                var msg1 = knownProtocols == 1 ? string.Format("{0} {1}", knownProtocols, LocalizationHelper.L("listed device type")) :
                    knownProtocols > 1 ? string.Format("{0} {1}", knownProtocols, LocalizationHelper.L("listed device types")) :
                    LocalizationHelper.L("No new device types added");

                _NotificationService.SendStatusMessage(
                     new StatusMessage
                     {
                         Caption = LocalizationHelper.L("Device Library License imported"),
                         Messages = new List<string>
                                {
                                    msg1,
                                    LocalizationHelper.L("Please do not miss to update the device catalog in your FDT frame(s).")
                                },
                        MessageType = StatusMessageType.LicenseImported
                     });
            }

            CompleteImport();
        }

        /// <summary>
        /// Looks up each inserted id one at a time through the license device-type service. Only
        /// ids whose LicenseManufacturer.Protocol is not unknown are counted, so an empty sequence
        /// yields 0.
        /// </summary>
        private int GetDeviceTypesCountWithKnownProtocol(IEnumerable<long> inserted)
        {
            var count = 0;
            foreach (var id in inserted)
            {
                var dt = _LicenseDeviceTypeService.GetLicenseDeviceType(id);
                if (!dt.LicenseManufacturer.Protocol.IsUnknown)
                {
                    count++;
                }
            }

            return count;
        }

        protected override void OnNavigateToStep(BaseStepViewModel stepViewModel)
        {
            // The base handling runs first, then the step is dispatched by its concrete type.
            base.OnNavigateToStep(stepViewModel);

            var locationStepViewModel = stepViewModel as LocationStepViewModel;
            if (locationStepViewModel != null)
            {
                // Because the argument's static type is LocationStepViewModel, this resolves to
                // the private overload below rather than calling this override again.
                OnNavigateToStep(locationStepViewModel);
                return;
            }

            var importStepViewModel = stepViewModel as ImportStepViewModel;
            if (importStepViewModel != null)
            {
                OnNavigateToStep(importStepViewModel);
            }
        }

        private void OnNavigateToStep(LocationStepViewModel step)
        {
        }

        private void OnNavigateToStep(ImportStepViewModel step)
        {
            // DoWorkAsync reads the license from the import step, so this hand-over has to happen
            // on entering that step, before the import starts.
            step.License = _LocationStep.License;
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // Only a string argument is treated as a file name to queue. Null or any other type
            // leaves the location step unchanged after the base navigation.
            var fileName = arg as string;
            if (fileName == null)
            {
                return;
            }


            _LocationStep.AddFileForImport(fileName);
        }

        protected override Task CancelCurrentImportAsync()
        {
            // Returns an already completed task, so cancelling does no extra work here.
            return Task.FromResult(true);
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            // Published after the base close handling, with this view model as payload so
            // listeners know which view to close.
            EventAggregator.Publish("CloseImportLicensesView", this);
        }

        protected override void OnDoneCommand()
        {
            base.OnDoneCommand();
            EventAggregator.Publish("CloseImportLicensesView", this);
        }
    }
}
