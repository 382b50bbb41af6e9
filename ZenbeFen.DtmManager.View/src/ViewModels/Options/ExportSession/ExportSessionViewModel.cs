/*
 * Runs the session export wizard, which has two steps: a location step where the file is chosen
 * and an export step that shows progress and the result. DoWorkAsync passes the chosen path to the
 * backup service, sends its progress to the export step and stores the result there. On success it
 * also sends a status message, and in every case it then completes. Closing the wizard and
 * finishing it both publish the same event so that the view can be removed.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession.Steps;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Wizard for saving the session (catalog database, UIPs, catalog files) into one file: pick the file, then
    /// export.
    /// </summary>
    internal class ExportSessionViewModel : BaseStepsViewModel
    {
        private readonly IBackupService _BackupService;
        private readonly INotificationService _NotificationService;
        private readonly LocationStepViewModel _LocationStep;
        private readonly ExportStepViewModel _ExportStep;

        public ExportSessionViewModel(IBackupService backupService, INotificationService notificationService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _BackupService = backupService;
            _NotificationService = notificationService;

            _LocationStep = new LocationStepViewModel(LoggerFacade, base.EventAggregator);
            _ExportStep = new ExportStepViewModel(LoggerFacade, base.EventAggregator);

            this.Steps.Add(_LocationStep);
            this.Steps.Add(_ExportStep);
        }

        public override string Title => "Export Session";

        protected override async Task DoWorkAsync()
        {
            // Progress<T> posts each report to the synchronization context that was current when
            // it was created, so the export step's handler runs where DoWorkAsync started.
            var progress = new Progress<BackupProgressItem>(this._ExportStep.OnProgressChanged);

            // ConfigureAwait(true) resumes on the captured context, so the result is stored and
            // the message is sent there as well.
            var exportResult = await _BackupService.SaveAsync(_LocationStep.FilePath, progress).ConfigureAwait(true);
            _ExportStep.BackupResult = exportResult;

            // HasFlag tests only the Success bit, so a code that combines Success with other flags
            // still counts as exported.
            if (exportResult.Code.HasFlag(BackupResultCodes.Success))
            {
                // The message names the file the service reports and falls back to the chosen path
                // when that name is null.
                _NotificationService.SendStatusMessage(new StatusMessage
                {
                    Caption = LocalizationHelper.L("Session exported"),
                    Messages = new System.Collections.Generic.List<string> { exportResult.FileName ?? _LocationStep.FilePath },
                    MessageType = StatusMessageType.Success,
                });
            }

            CompleteImport();
        }

        /// <summary>
        /// An export has nothing to undo here, so this returns a task that is already complete.
        /// </summary>
        protected override Task CancelCurrentImportAsync()
        {
            return Task.FromResult(true);
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();

            base.EventAggregator.Publish("CloseExportSessionView", this);
        }

        protected override void OnDoneCommand()
        {
            base.OnDoneCommand();

            // This uses the same event as closing, so a view that listens for it handles both ways
            // out.
            base.EventAggregator.Publish("CloseExportSessionView", this);
        }
    }
}
