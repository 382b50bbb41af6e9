/*
 * Base for toolbars that must follow the user's authorization. IsAvailable is set from the
 * authorization service whenever "UserAuthenticated" is published, and again on navigation if the
 * user is already authorized. This covers a login that happened before this toolbar subscribed.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal abstract class BaseAuthorizedToolbarViewModel : BaseToolbarViewModel
    {
        bool _IsAvailable;
        private readonly IAuthorizationService _AuthorizationService;

        protected BaseAuthorizedToolbarViewModel(IAuthorizationService authorizationService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            _AuthorizationService = authorizationService;
        }

        public bool IsAvailable
        {
            get
            {
                return _IsAvailable;
            }
            set
            {
                SetProperty(ref _IsAvailable, value, nameof(IsAvailable));
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // The subscription is added alongside the base class's own subscriptions, which run
            // first.
            EventAggregator.Subscribe("UserAuthenticated", OnUserAuthenticated, false);
        }

        private void OnUserAuthenticated(object obj)
        {
            // Copies the current authorization result, so a later event can turn availability off
            // as well as on.
            IsAvailable = _AuthorizationService.IsAuthorized;
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            // When the user is not authorized, IsAvailable keeps its previous value.
            if (_AuthorizationService.IsAuthorized)
            {
                OnUserAuthenticated(this);
            }
        }
    }
}
