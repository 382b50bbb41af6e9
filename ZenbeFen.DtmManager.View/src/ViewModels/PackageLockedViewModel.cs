/*
 * Backs a dialog that shows a Message about a locked package and, on Close, publishes the
 * "ClosePackageLockedView" event with no payload so that a listener elsewhere can close the view.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    public class PackageLockedViewModel : BaseCompositeViewModel
    {
        string _Message;

        public ICommand CloseCommand { get; }

        public PackageLockedViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            CloseCommand = new Command(OnCloseCommand)
            {
                IsEnabled = true
            };
        }

        private void OnCloseCommand()
        {
            EventAggregator.Publish("ClosePackageLockedView", null);
        }

        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                OnPropertyChanged(nameof(Message));
            }
        }
    }
}
