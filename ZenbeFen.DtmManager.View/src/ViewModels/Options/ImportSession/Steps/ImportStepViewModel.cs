/*
 * Presents the import step of the session wizard: live counts of restored entries, the final
 * result, and an inline password prompt. The restore's progress reports reach OnProgressChanged,
 * which fills one counter per entry type and marks it active. Setting BackupResult derives the
 * failure, warning or cancel flag, the file name and a user message from the result code. The
 * confirm and cancel commands hide the prompt and raise PasswordConfirmed or PasswordCanceled for
 * the owning wizard. Navigating to the step resets every shown value through Initialize.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession.Steps
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Environment.Mvvm;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System;
    using System.Security;
    using System.Windows.Input;

    internal class ImportStepViewModel : BaseStepViewModel
    {
        /// <summary>
        /// Starts as BackupResult.Empty rather than null, so reading its Code before any restore
        /// finishes has a value to test.
        /// </summary>
        private BackupResult _BackupResult = BackupResult.Empty;

        private int _BralaTiasCount;
        private bool _BralaTiasCountActive;

        private int _UipsCount;
        private bool _UipsCountActive;

        private int _LicensesCount;
        private bool _LicensesCountActive;

        private bool _AskPasswordActive;

        /// <summary>
        /// Filled by the password box binding; the owning wizard reads it when PasswordConfirmed is
        /// raised.
        /// </summary>
        private SecureString _Password;

        private bool _IsFailed;
        private string _FileName;
        private string _Message;
        private bool _HasWarning;

        private bool _IsCanceled;

        public ImportStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Import");

            ConfirmCommand = new Command(new Action(this.OnConfirmCommand)) { IsEnabled = true };
            CancelCommand = new Command(new Action(this.OnCancelCommand)) { IsEnabled = true };
        }

        public override int OrderHint => 2;

        public int BralaTiasCount
        {
            get => _BralaTiasCount;
            set => SetProperty(ref _BralaTiasCount, value);
        }

        public bool BralaTiasCountActive
        {
            get => _BralaTiasCountActive;
            set => SetProperty(ref _BralaTiasCountActive, value);
        }

        public int UipsCount
        {
            get => _UipsCount;
            set => SetProperty(ref _UipsCount, value);
        }

        public bool UipsCountActive
        {
            get => _UipsCountActive;
            set => SetProperty(ref _UipsCountActive, value);
        }

        public int LicensesCount
        {
            get => _LicensesCount;
            set => SetProperty(ref _LicensesCount, value);
        }

        public bool LicensesCountActive
        {
            get => _LicensesCountActive;
            set => SetProperty(ref _LicensesCountActive, value);
        }

        public bool AskPasswordActive
        {
            get => _AskPasswordActive;
            set => SetProperty(ref _AskPasswordActive, value);
        }

        public SecureString Password
        {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }

        public bool IsFailed
        {
            get => _IsFailed;
            set => SetProperty(ref _IsFailed, value);
        }

        public BackupResult BackupResult
        {
            get => _BackupResult;
            set
            {
                // Update runs only when SetProperty reports a change, so assigning the same result
                // object again does not recompute the flags or message.
                if (SetProperty(ref _BackupResult, value))
                {
                    Update();
                }
            }
        }

        public string FileName
        {
            get => _FileName;
            set => SetProperty(ref _FileName, value);
        }

        public string Message
        {
            get => _Message;
            set => SetProperty(ref _Message, value);
        }

        public bool HasWarning
        {
            get => _HasWarning;
            set => SetProperty(ref _HasWarning, value);
        }

        public bool IsCanceled
        {
            get => _IsCanceled;
            set => SetProperty(ref _IsCanceled, value);
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public event EventHandler PasswordConfirmed;

        public event EventHandler PasswordCanceled;

        private void OnCancelCommand()
        {
            // The prompt is hidden before the event is raised, so it is already closed when the
            // waiting restore thread is released.
            AskPasswordActive = false;

            this.OnPasswordCanceled();
        }

        private void OnConfirmCommand()
        {
            AskPasswordActive = false;

            this.OnPasswordConfirmed();
        }

        public void OnProgressChanged(BackupProgressItem backupProgressItem)
        {
            // Entry types other than these three are ignored; each report replaces the count for
            // its type instead of adding to it.
            switch (backupProgressItem.BackupEntryType)
            {
                case BackupEntryType.DevicePkgs:
                    {
                        this.BralaTiasCount = backupProgressItem.Count;
                        this.BralaTiasCountActive = true;

                        break;
                    }

                case BackupEntryType.Package:
                    {
                        this.UipsCount = backupProgressItem.Count;
                        this.UipsCountActive = true;

                        break;
                    }

                case BackupEntryType.LicenseInfo:
                    {
                        this.LicensesCount = backupProgressItem.Count;
                        this.LicensesCountActive = true;

                        break;
                    }
            }
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // Resets counters, flags, message and password each time the step is shown, because
            // Update only ever sets its flags to true.
            Initialize();
        }

        private void Update()
        {
            // At most one flag is set, in priority order Failure, then Message, then Cancel; a
            // code carrying both Failure and Cancel, for example, sets only IsFailed.
            if (this.BackupResult.Code.HasFlag(BackupResultCodes.Failure))
            {
                this.IsFailed = true;
            }
            else if (this.BackupResult.Code.HasFlag(BackupResultCodes.Message))
            {
                this.HasWarning = true;
            }
            else if (this.BackupResult.Code.HasFlag(BackupResultCodes.Cancel))
            {
                this.IsCanceled = true;
            }

            // File name and message are refreshed for every result, whichever flag was set.
            this.FileName = this.BackupResult.FileName;
            this.Message = this.GetMessageForBackupResult();
        }

        private string GetMessageForBackupResult()
        {
            // Flags are checked in a fixed order and the first match wins; for example a code with
            // FileIsLocked and RestoreFileIsLocked returns the result's own ErrorDetails text,
            // while FileIsLocked alone returns the generic locked message.
            if (this.BackupResult.Code.HasFlag(BackupResultCodes.ConfigurationIsInvalid))
            {
                return LocalizationHelper.L("Invalid UIP's settings specified in the database. Don't forget to enter correct values.");
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.FileIsLocked))
            {
                if (this.BackupResult.Code.HasFlag(BackupResultCodes.RestoreFileIsLocked))
                {
                    return this.BackupResult.ErrorDetails;
                }
                else
                {
                    return "File, directory or a package is locked, try again later.";
                }
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.InvalidBackupVersion))
            {
                return LocalizationHelper.L("Invalid backup version.");
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.InvalidBackupStructure))
            {
                return LocalizationHelper.L("Invalid backup structure.");
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.DatabaseError))
            {
                return LocalizationHelper.L("Sorry but an internal Database error occurred. Please try again.");
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.Cancel))
            {
                return LocalizationHelper.L("Import was cancelled.");
            }

            if (this.BackupResult.Code.HasFlag(BackupResultCodes.ImportFailed))
            {
                return LocalizationHelper.L("Sorry but the database could not be updated.");
            }

            // With no listed flag present, the enum's ToString is shown, for example the flag
            // names of a plain success code.
            return this.BackupResult.Code.ToString();
        }

        /// <summary>
        /// Clears the password reference as well, so a SecureString from an earlier run is not
        /// reused for a new prompt.
        /// </summary>
        private void Initialize()
        {
            this.BralaTiasCount = 0;
            this.BralaTiasCountActive = false;

            this.UipsCount = 0;
            this.UipsCountActive = false;

            this.LicensesCount = 0;
            this.LicensesCountActive = false;

            this.IsFailed = false;
            this.HasWarning = false;
            this.IsCanceled = false;

            this.Message = null;
            this.FileName = null;

            this.AskPasswordActive = false;
            this.Password = null;
        }

        /// <summary>
        /// Only shows the prompt; the answer comes back through the confirm or cancel command.
        /// </summary>
        public void AskPassword()
        {
            this.AskPasswordActive = true;
        }

        protected virtual void OnPasswordConfirmed()
        {
            PasswordConfirmed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPasswordCanceled()
        {
            PasswordCanceled?.Invoke(this, EventArgs.Empty);
        }
    }
}
