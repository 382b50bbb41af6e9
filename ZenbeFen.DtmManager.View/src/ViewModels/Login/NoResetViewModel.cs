/*
 * Holds an error text for display and a single close command, enabled from construction, which
 * publishes "ShowEnterPasswordView" with this instance as the payload. Nothing in the class
 * assigns ErrorText, so its value can only come from outside the class.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Login
{
    public class NoResetViewModel : BaseNavigationViewModel
    {
        private string _ErrorText;
        public string ErrorText
        {
            get { return _ErrorText; }
            set { SetProperty(ref _ErrorText, value); }
        }

        public Command CloseCommand { get; }

        //======================================================================
        public NoResetViewModel(IResetService resetService,
                                ILoggerFacade loggerFacade,
                                IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            CloseCommand = new Command(OnCloseCommand) { IsEnabled = true };
        }

        private void OnCloseCommand()
        {
            EventAggregator.Publish("ShowEnterPasswordView", this);
        }
    }
}
