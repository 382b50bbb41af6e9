/*
 * Controls the protection toolbar entry. Its show command publishes "ShowProtectionView", and
 * IsAvailable mirrors the authorization service's IsAuthorized flag. The flag is refreshed on each
 * "UserAuthenticated" event. On navigation it is refreshed only when already authorized, so
 * navigation alone can turn availability on but never off.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal class ProtectionToolbarViewModel : BaseToolbarViewModel
    {
        private readonly IAuthorizationService _AuthorizationService;
        
        private bool _IsAvailable;
        public bool IsAvailable
        {
            get { return _IsAvailable; }
            set { SetProperty(ref _IsAvailable, value); }
        }
        
        public ProtectionToolbarViewModel(IAuthorizationService authorizationService,
                                          ILoggerFacade loggerFacade,
                                          IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _AuthorizationService = authorizationService;
        }

        protected override void OnShowCommand()
        {
            EventAggregator.Publish("ShowProtectionView", this);
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            EventAggregator.Subscribe("UserAuthenticated", OnUserAuthenticated, false);
        }

        private void OnUserAuthenticated(object obj)
        {
            // The event payload is ignored; the current state is read from the service, so the
            // value is right even if the event fires for a failed login.
            IsAvailable = _AuthorizationService.IsAuthorized;
        }


        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);

            // This picks up an authorization reached without this instance receiving
            // "UserAuthenticated", so the entry still appears when shown later.
            if (_AuthorizationService.IsAuthorized)
            {
                OnUserAuthenticated(this);
            }
        }
    }
}
