/*
 * Backs the password entry screen. Unlocking passes the entered SecureString to the authorization
 * service, reset publishes "ResetRequested", and exit shuts the application down. A failed
 * authorization clears the password and shows a localized message built from the exception. A deny
 * exception also disables the unlock command, and nothing in this class enables it again. A
 * successful authorization only clears the validation text; the class publishes nothing on
 * success.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;
using System.Security;
using System.Windows;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.View.ViewModels.Login
{
    internal class EnterPasswordViewModel : BaseNavigationViewModel
    {
        private readonly IAuthorizationService _AuthorizationService;

        private SecureString _Password = new SecureString();
        public SecureString Password
        {
            get { return _Password; }
            set { SetProperty(ref _Password, value); }
        }

        private string _ValidationText;
        public string ValidationText
        {
            get { return _ValidationText; }
            set { SetProperty(ref _ValidationText, value); }
        }

        public ICommand ResetCommand { get; }
        public Command UnlockCommand { get; }
        public ICommand ExitCommand { get; }

        //======================================================================
        public EnterPasswordViewModel(IAuthorizationService authorizationService,
                                      ILoggerFacade loggerFacade,
                                      IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _AuthorizationService = authorizationService;

            ResetCommand = new Command(OnResetCommand) { IsEnabled = true };
            UnlockCommand = new Command(OnUnlockCommand) { IsEnabled = true };
            ExitCommand = new Command(OnExitCommand) { IsEnabled = true };
        }

        private void OnExitCommand()
        {
            Application.Current.Shutdown();
        }

        private async void OnUnlockCommand()
        {
            try
            {
                // There is no ConfigureAwait here, so the continuation resumes on the captured
                // context. Any exception type other than the two caught below escapes this async
                // void handler.
                await _AuthorizationService.AuthorizeAsync(Password);
                ProcessLoginSuccess();
            }
            catch (DtmSecurityException e) { ProcessLoginFailure(e); }
            catch (DtmAuthorizeDenyException e) { ProcessLoginFailure(e); }
        }

        private void ProcessLoginFailure(DtmAuthorizeDenyException exception)
        {
            // A fresh empty SecureString goes through the property setter, so the entered password
            // is dropped from the view model.
            Password = new SecureString();
            // The exception message is used as the key passed to LocalizationHelper.L.
            ValidationText = LocalizationHelper.L(exception.Message);
            UnlockCommand.IsEnabled = false;
        }

        private void ProcessLoginFailure(DtmSecurityException exception)
        {
            Password = new SecureString();
            ValidationText = LocalizationHelper.L(exception.Message);
        }

        private void ProcessLoginSuccess()
        {
            ValidationText = string.Empty;
        }

        private void OnResetCommand()
        {
            EventAggregator.Publish("ResetRequested", this);
        }
    }
}
