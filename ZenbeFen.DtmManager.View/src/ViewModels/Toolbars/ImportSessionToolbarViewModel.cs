/*
 * Toolbar entry for importing a session: it passes its services to the authorized toolbar base,
 * and its show command publishes "ShowImportSessionView" with this view model as the payload.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    using Environment.Interfaces;
    using ZenbeFen.DtmManager.Interfaces.Services;


    internal class ImportSessionToolbarViewModel : BaseAuthorizedToolbarViewModel
    {

        #region ctor

        public ImportSessionToolbarViewModel(IAuthorizationService authorizationService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(authorizationService, loggerFacade, eventAggregator)
        {
        }

        #endregion // ctor


        #region private methods

        /// <summary>
        /// Subscribers get this toolbar view model as the payload, not any session data.
        /// </summary>
        protected override void OnShowCommand()
        {
            EventAggregator.Publish("ShowImportSessionView", this);
        }

        #endregion // private methods
    }
}
