/*
 * Gives every toolbar an always-enabled ShowCommand and leaves what it does to each subclass
 * through the abstract OnShowCommand.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal abstract class BaseToolbarViewModel : BaseNavigationViewModel
    {
        public ICommand ShowCommand { get; }

        protected BaseToolbarViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            ShowCommand = new Command(OnShowCommand)
            {
                IsEnabled = true
            };
        }

        protected abstract void OnShowCommand();
    }
}
