/*
 * Toolbar entry for the main settings: it passes its services to the authorized toolbar base, and
 * its show command publishes "ShowMainSettingsView" with this view model as the payload.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    using Environment.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;


    internal class MainSettingsToolbarViewModel : BaseAuthorizedToolbarViewModel
    {

        #region ctor

        public MainSettingsToolbarViewModel(IAuthorizationService authorizationService, 
            ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(authorizationService, loggerFacade, eventAggregator)
        {
        }

        #endregion // ctor


        #region private methods

        /// <summary>
        /// Subscribers get this toolbar view model as the payload, not any settings data.
        /// </summary>
        protected override void OnShowCommand()
        {
            EventAggregator.Publish("ShowMainSettingsView", this);
        }

        #endregion // private methods
    }
}
