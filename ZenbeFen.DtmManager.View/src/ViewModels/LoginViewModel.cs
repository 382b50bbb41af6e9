/*
 * Supplies the title for the login screen; the title is a localization markup string handed to the
 * view unchanged.
 */
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    public class LoginViewModel : BaseCompositeViewModel
    {
        #region Fields

        private string _Title;

        #endregion

        #region Properties

        public ICommand CloseCommand { get; }

        public string Title
        {
            get { return _Title; }
            // Raises change notification on every assignment, even when the value is unchanged.
            set
            {
                _Title = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public LoginViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        { 
            Title = "{ localization: Localizer 'iDTM Manager is locked'}";
        }

        #endregion
    }
}
