/*
 * Runs a two-step wizard that restores a session backup chosen in the location step and shows its
 * progress and outcome in the import step. DoWorkAsync hands the backup service a Notificator to
 * which this view model is subscribed, so a PasswordRequiredNotification raised during the restore
 * reaches HandleNotification. That handler blocks its thread on _PwdWait until the import step's
 * confirm or cancel event, or CancelCurrentImportAsync, completes the notification and sets the
 * event. After the restore, the result goes to the import step, and a success code also publishes
 * content-changed events and a status message.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession
{
    using ZenbeFen.DtmManager.Environment;
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Infrastructure;
    using ZenbeFen.DtmManager.Infrastructure.Notifications;
    using ZenbeFen.DtmManager.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession.Steps;
    using System;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;

    internal class ImportSessionViewModel : BaseStepsViewModel, ISubscription<PasswordRequiredNotification>
    {
        /// <summary>
        /// Starts unsignaled; it is the gate that HandleNotification waits on and that the password
        /// handlers and CancelCurrentImportAsync open.
        /// </summary>
        private readonly ManualResetEvent _PwdWait = new ManualResetEvent(false);

        private readonly IBackupService _BackupService;
        private readonly INotificationService _NotificationService;
        private readonly LocationStepViewModel _LocationStep;
        private readonly ImportStepViewModel _ImportStep;

        /// <summary>
        /// Holds the pending request between HandleNotification and the confirm or cancel handler
        /// that completes it.
        /// </summary>
        private PasswordRequiredNotification _PasswordRequiredNotification;

        private readonly Notificator _Notificator;

        public ImportSessionViewModel(IBackupService backupService, INotificationService notificationService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _BackupService = backupService;
            _NotificationService = notificationService;

            _LocationStep = new LocationStepViewModel(LoggerFacade, base.EventAggregator);
            _ImportStep = new ImportStepViewModel(LoggerFacade, base.EventAggregator);

            this.Steps.Add(_LocationStep);
            this.Steps.Add(_ImportStep);

            // These two events are the only route by which the user's answer to a password prompt
            // reaches the waiting restore.
            _ImportStep.PasswordConfirmed += this.OnPasswordConfirmed;
            _ImportStep.PasswordCanceled += this.OnPasswordCanceled;

            _Notificator = new Notificator();
            // The same Notificator instance is passed to RestoreAsync, which is how password
            // requests from the restore get to HandleNotification.
            _Notificator.Subscribe<PasswordRequiredNotification>(this, SubsriptionType.PassForward);
        }

        private void OnPasswordCanceled(object sender, EventArgs e)
        {
            // A cancel clears any password before cancelling, then releases the waiting thread.
            _PasswordRequiredNotification.Password = null;
            _PasswordRequiredNotification.Cancel();

            _PwdWait.Set();
        }

        private void OnPasswordConfirmed(object sender, EventArgs e)
        {
            // Copies the SecureString the import step holds, marks the request handled, then
            // releases the waiting thread.
            _PasswordRequiredNotification.Password = _ImportStep.Password;
            _PasswordRequiredNotification.Handle();

            _PwdWait.Set();
        }

        public override string Title => "Import Session";

        protected override async Task DoWorkAsync()
        {
            // Uses the first import source; the location step keeps at most the single file the
            // user picked.
            string path = _LocationStep.ImportSources.First().Path;
            // Progress<T> captures the current synchronization context, so OnProgressChanged runs
            // on that context rather than on the restore's thread.
            var progress = new Progress<BackupProgressItem>(this._ImportStep.OnProgressChanged);

            // ConfigureAwait(true) resumes on the captured context, so setting BackupResult, which
            // updates bound properties, happens there.
            var importResult = await _BackupService.RestoreAsync(path, _Notificator, progress).ConfigureAwait(true);
            _ImportStep.BackupResult = importResult;

            // success code
            if (importResult.Code.HasFlag(BackupResultCodes.Success))
            {
                EventAggregator.Publish("PackagesContentChanged", this);
                EventAggregator.Publish("LicensesContentChanged", Enumerable.Empty<long>());

                var table = new StatusMessage
                {
                    Caption = LocalizationHelper.L("Session imported"),
                    Messages = new System.Collections.Generic.List<string> { "The database is overwritten" },
                    MessageType = StatusMessageType.Success,
                };

                _NotificationService.SendStatusMessage(table);
            }

            // Runs for every result code, including failure and cancel, after the result has been
            // shown.
            CompleteImport();
        }

        public void HandleNotification(PasswordRequiredNotification arg)
        {
            // The prompt is shown before the request is stored and the gate is reset; WaitOne then
            // blocks this thread until a handler calls Set.
            _ImportStep.AskPassword();

            _PasswordRequiredNotification = arg;

            // Reset clears a signal left over from an earlier Set, for example from a cancel when
            // nothing was waiting, so the wait really blocks.
            _PwdWait.Reset();
            _PwdWait.WaitOne();
        }

        protected override Task CancelCurrentImportAsync()
        {
            // Cancels a pending password request if there is one and sets the gate, so a blocked
            // HandleNotification returns instead of waiting forever.
            _PasswordRequiredNotification?.Cancel();
            _PwdWait.Set();

            return Task.FromResult(true);
        }

        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();

            base.EventAggregator.Publish("CloseImportSessionView", this);
        }

        protected override void OnDoneCommand()
        {
            base.OnDoneCommand();

            base.EventAggregator.Publish("CloseImportSessionView", this);
        }
    }
}
