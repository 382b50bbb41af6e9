/*
 * Edits whether the application is protected by a password, and the password itself. Each change
 * to IsPasswordUsed, Password or PasswordConfirmation re-runs validation, which sets
 * ValidationText and enables or disables the save command. Saving validates once more, then sets
 * the password or clears it through the authorization service, and publishes the close event;
 * closing publishes the same event without saving. Navigating to the view reloads the current
 * protection state and starts with empty entries.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options
{
    using ZenbeFen.DtmManager.Environment;
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Environment.Mvvm;
    using ZenbeFen.DtmManager.Infrastructure;
    using ZenbeFen.DtmManager.Interfaces.Services;
    using System.Security;
    using System.Windows.Input;

    internal class ProtectionViewModel : BaseNavigationViewModel
    {
        private readonly IAuthorizationService _AuthorizationService;

        private bool _IsPasswordUsed;

        private string _ValidationText;

        /// <summary>
        /// SecureString does not override Equals, so SetProperty sees each new instance as a change
        /// and validation runs.
        /// </summary>
        private SecureString _Password = new SecureString();

        private SecureString _PasswordConfirmation = new SecureString();

        public ProtectionViewModel(IAuthorizationService authorizationService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _AuthorizationService = authorizationService;

            CloseCommand = new Command(new System.Action(this.OnCloseCommand)) { IsEnabled = true };
            SaveCommand = new Command(new System.Action(this.OnSaveCommand)) { IsEnabled = true };
        }

        public bool IsPasswordUsed
        {
            get => _IsPasswordUsed;
            set
            {
                // Turning protection on validates at once, so empty entries disable Save until
                // matching text is typed; turning it off always passes.
                if (SetProperty(ref _IsPasswordUsed, value))
                {
                    TryValidateConfirmationIfNecessary();
                }
            }
        }

        public string ValidationText
        {
            get => _ValidationText;
            set => SetProperty(ref _ValidationText, value);
        }

        public SecureString Password
        {
            get => _Password;
            set
            {
                if (SetProperty(ref _Password, value))
                {
                    TryValidateConfirmationIfNecessary();
                }
            }
        }

        public SecureString PasswordConfirmation
        {
            get => _PasswordConfirmation;
            set
            {
                if (SetProperty(ref _PasswordConfirmation, value))
                {
                    TryValidateConfirmationIfNecessary();
                }
            }
        }

        public ICommand CloseCommand { get; }

        public Command SaveCommand { get; }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // IsPasswordUsed is loaded before the fields are replaced, so the fresh empty strings
            // are validated against the stored state; with protection in use, Save ends up
            // disabled until the user fills both boxes.
            IsPasswordUsed = _AuthorizationService.IsPasswordUsed();
            Password = new SecureString();
            PasswordConfirmation = new SecureString();
        }

        private void OnSaveCommand()
        {
            // Validation is repeated here, so a save never goes through with entries that fail the
            // confirmation check.
            if (!TryValidateConfirmationIfNecessary())
            {
                return;
            }

            if (IsPasswordUsed)
            {
                _AuthorizationService.SetPassword(Password);
            }
            else
            {
                _AuthorizationService.ClearPassword();
            }

            EventAggregator.Publish("CloseProtectionView", this);
        }

        private bool TryValidateConfirmationIfNecessary()
        {
            // Failure is signalled by DtmSecurityException; with protection off nothing is checked
            // and the success path clears the text and enables Save.
            try
            {
                if (IsPasswordUsed)
                {
                    ValidateConfirmation();
                }
            }
            catch (DtmSecurityException ex)
            {
                ProcessConfirmFailure(ex);
                return false;
            }

            ProcessConfirmSuccess();
            return true;
        }

        private void ValidateConfirmation()
        {
            // Both strings must match and be non-empty; for example two identical non-empty
            // entries pass, while two empty ones fail on the length test.
            if (!SecureOperations.Equals(Password, PasswordConfirmation)
                || Password.Length == 0)
            {
                throw new DtmSecurityException("Confirm password is required");
            }
        }

        private void OnCloseCommand()
        {
            EventAggregator.Publish("CloseProtectionView", this);
        }

        private void ProcessConfirmFailure(DtmSecurityException exception)
        {
            // The exception message is passed to the localizer as its lookup text.
            ValidationText = LocalizationHelper.L(exception.Message);

            SaveCommand.IsEnabled = false;
        }

        private void ProcessConfirmSuccess()
        {
            ValidationText = string.Empty;

            SaveCommand.IsEnabled = true;
        }
    }
}
