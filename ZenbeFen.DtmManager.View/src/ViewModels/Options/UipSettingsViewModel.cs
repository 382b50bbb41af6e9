/*
 * Shows and edits the UIP settings: the data storage folder and the account that reaches it,
 * either the current user or a named user with a password. On navigation the settings are fetched
 * from IUipService and copied into the bound properties under _IsInnerUpdate, so loading does not
 * count as an edit. A real edit raises the shared save-changes prompt; confirming it runs the save
 * command, cancelling it reloads the stored settings. Saving builds a UipSettingsLogic, disables
 * the commands while the service applies it, then closes the page or, on an exception or critical
 * conflict, shows an error conflict.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    using ZenbeFen.DtmManager.Environment;
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Environment.Mvvm;
    using ZenbeFen.DtmManager.Infrastructure.CustomProcessingLogic;
    using ZenbeFen.DtmManager.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using ZenbeFen.DtmManager.View.Helpers;
    using ZenbeFen.DtmManager.View.ViewModels.Import;
    using System;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    internal class UipSettingsViewModel : SettingsTabViewModel
    {
        /// <summary>
        /// Static, so every instance shares one message and one conflict object; DetermineChanges
        /// resets its ResolveState before showing it again.
        /// </summary>
        private static readonly string SaveChangesMessage =
            LocalizationHelper.L("There are unsaved changes.") + System.Environment.NewLine + LocalizationHelper.L("Do you want to apply changes?");

        private static readonly FixableConflict SaveChangesConflict =
            new FixableConflict(SaveChangesMessage, FixableConflictType.SaveChangesConflict, null) { ResolveState = TriState.None };

        private readonly IUipService _UipService;
        private IUipSettingsLogic _Settings;

        /// <summary>
        /// True only while TryUpdate copies loaded settings into the properties, which keeps
        /// DetermineChanges from treating that copy as an edit.
        /// </summary>
        private bool _IsInnerUpdate;
        private bool _IsWaiting;

        private string _UserName;
        private SecureString _Password;
        private bool _UseCurrentUser;
        private bool _IsUserNameBoxEnabled;
        private bool _IsPasswordBoxEnabled;
        private string _DataStorage;
        private Conflict _Conflict;
        private ResolveStateType _ResolveStateType;

        public UipSettingsViewModel(IUipService uipService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _UipService = uipService;

            CloseCommand = new Command(new System.Action(this.OnClose)) { IsEnabled = true };
            SaveCommand = new Command(new System.Action(this.OnSave)) { IsEnabled = true };
            SelectFolderCommand = new Command(new System.Action(this.OnSelectFolder)) { IsEnabled = true };

            Text = LocalizationHelper.L("UIP's settings");

            ConfirmConflictCommand = new Command(new System.Action(this.OnConfirmConflictCommand)) { IsEnabled = true };

            CancelConflictCommand = new Command(new System.Action(this.OnCancelConflictCommand)) { IsEnabled = true };

            SubscribeToEvents();
        }

        private void OnConfirmConflictCommand()
        {
            // Only the save-changes prompt leads to a save; another conflict, such as the critical
            // error, is left as it is, and the save is skipped when CanExecute reports false.
            if (ReferenceEquals(SaveChangesConflict, Conflict))
            {
                if (SaveCommand.CanExecute(null))
                {
                    SaveCommand.Execute(null);
                }
            }
        }

        private void OnCancelConflictCommand()
        {
            // The returned task is not awaited, so this call returns at the first await inside
            // LoadSettings; the reload replaces the user's edits, and Update clears the prompt.
            LoadSettings().ConfigureAwait(false);
        }

        public Command SelectFolderCommand { get; }

        public Command CloseCommand { get; }

        public Command SaveCommand { get; }

        public Command ConfirmConflictCommand { get; }

        public Command CancelConflictCommand { get; }

        public override int OrderHint => 2;

        public string UserName
        {
            get => _UserName;
            set
            {
                if (SetProperty(ref _UserName, value))
                {
                    DetermineChanges();
                }
            }
        }

        public SecureString Password
        {
            get => _Password;
            set
            {
                if (SetProperty(ref _Password, value))
                {
                    DetermineChanges();
                }
            }
        }

        public bool UseCurrentUser
        {
            get => _UseCurrentUser;
            set
            {
                if (SetProperty(ref _UseCurrentUser, value))
                {
                    DetermineChanges();
                }

                // Recomputed on every assignment, even an unchanged one, so loading always syncs
                // the boxes; for example UseCurrentUser true disables both the name and password
                // boxes.
                IsUserNameBoxEnabled = IsPasswordBoxEnabled = !UseCurrentUser;
            }
        }

        public bool IsUserNameBoxEnabled
        {
            get => _IsUserNameBoxEnabled;
            private set => SetProperty(ref _IsUserNameBoxEnabled, value);
        }

        public bool IsPasswordBoxEnabled
        {
            get => _IsPasswordBoxEnabled;
            private set => SetProperty(ref _IsPasswordBoxEnabled, value);
        }

        public bool IsWaiting
        {
            get => _IsWaiting;
            set => SetProperty(ref _IsWaiting, value);
        }

        public string DataStorage
        {
            get => _DataStorage;
            set
            {
                if (SetProperty(ref _DataStorage, value))
                {
                    DetermineChanges();
                }
            }
        }

        public ResolveStateType ResolveStateType
        {
            get => _ResolveStateType;
            set => SetProperty(ref _ResolveStateType, value);
        }

        public Conflict Conflict
        {
            get => _Conflict;
            private set => SetProperty(ref _Conflict, value);
        }

        private void DetermineChanges()
        {
            // Skipped while loaded values are being applied; otherwise any real change shows the
            // save prompt in Confirm mode.
            if (_IsInnerUpdate)
            {
                return;
            }

            SaveChangesConflict.ResolveState = TriState.None;

            Conflict = SaveChangesConflict;
            ResolveStateType = ResolveStateType.Confirm;
        }

        private void SubscribeToEvents()
        {
            EventAggregator.Subscribe("ShowUipSettingsView", new Action<object>(this.OnShowUipSettingsView), true);
        }

        private void OnShowUipSettingsView(object obj)
        {
            Activate();
        }

        private void OnSelectFolder()
        {
            FolderBrowserDialog openFileDialog = new FolderBrowserDialog
            {
                SelectedPath = DataStorage
            };

            // Only Cancel leaves the folder unchanged; picking the folder already set is no change
            // for SetProperty, so no prompt appears.
            if (FolderBrowserHelper.ShowDialog(openFileDialog) == DialogResult.Cancel)
            {
                return;
            }

            DataStorage = openFileDialog.SelectedPath;
        }

        private void OnClose()
        {
            EventAggregator.Publish("CloseUipSettingsView", this);
        }

        private async void OnSave()
        {
            // The prompt is cleared first, so it is gone while the save runs.
            ResolveStateType = ResolveStateType.None;
            Conflict = null;

            UipSettingsLogic newSettings = new UipSettingsLogic { DataStorageLocation = DataStorage };
            if (UseCurrentUser)
            {
                newSettings.UseCurrentUser();
            }
            else
            {
                newSettings.UseCustomUser(UserName, Password);
            }

            // All three commands stay disabled until the service call ends; the finally block
            // re-enables them on success and on exception alike.
            IsWaiting = true;
            SetCommandsEnabling(false);

            var conflicts = new Conflicts();
            bool saveFailed = false;
            try
            {
                // Any exception from the service is caught and turned into saveFailed, so it shows
                // up as the critical conflict below.
                await _UipService.SetSettingsAsync(newSettings, conflicts).ConfigureAwait(true);
            }
            catch (Exception)
            {
                saveFailed = true;
            }
            finally
            {
                IsWaiting = false;
                SetCommandsEnabling(true);
            }

            // On a critical conflict or a failed save the page stays open with an error, and the
            // user's entries are kept for correction.
            if (saveFailed || conflicts.IsCriticalExists)
            {
                string capture = LocalizationHelper.L("Specified user can't access selected location") + System.Environment.NewLine
                    + LocalizationHelper.L("Please check user's domain, name and password are correct and check if location specified exists");
                Conflict = new CriticalConflict(capture);

                return;
            }

            EventAggregator.Publish("CloseUipSettingsView", this);
        }

        private void SetCommandsEnabling(bool enabled)
        {
            SaveCommand.IsEnabled = enabled;
            CloseCommand.IsEnabled = enabled;
            SelectFolderCommand.IsEnabled = enabled;
        }

        private void TryUpdate()
        {
            // The flag is reset in finally, so an exception during Update cannot leave later user
            // edits without a save prompt.
            _IsInnerUpdate = true;

            try
            {
                Update();
            }
            finally
            {
                _IsInnerUpdate = false;
            }
        }

        private void Update()
        {
            // Each assignment would normally call DetermineChanges; under _IsInnerUpdate they do
            // not, and the last two lines then clear any prompt that was showing.
            UserName = _Settings.FullUserName;
            Password = _Settings.UserPassword;
            UseCurrentUser = _Settings.IsCurrentUserUsed;
            DataStorage = _Settings.DataStorageLocation;
            Conflict = null;
            ResolveStateType = ResolveStateType.None;
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // Each visit reloads from the service, which discards any unsaved edits from an
            // earlier visit.
            LoadSettings().ConfigureAwait(false);
        }

        private async Task LoadSettings()
        {
            IsWaiting = true;

            try
            {
                // ConfigureAwait(true) brings TryUpdate back to the captured context, where the
                // bound properties are set; IsWaiting is cleared in finally even if the fetch
                // throws.
                var settings = await _UipService.GetSettingsAsync().ConfigureAwait(true);

                _Settings = settings;

                TryUpdate();
            }
            finally
            {
                IsWaiting = false;
            }
        }
    }
}
