/*
 * Backs the read-only-mode notice, whose one always-enabled ConfirmCommand ends the application
 * when the user confirms.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class ReadOnlyModeViewModel : BaseCompositeViewModel
    {
        public ICommand ConfirmCommand { get; }

        public ReadOnlyModeViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            ConfirmCommand = new Command(OnConfirmCommand)
            {
                IsEnabled = true
            };
        }

        private void OnConfirmCommand()
        {
            // Shuts down the whole WPF application and not just this view.
            Application.Current.Shutdown();
        }
    }
}
