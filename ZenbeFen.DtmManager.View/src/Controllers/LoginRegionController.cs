/*
 * Drives the login screens through event-aggregator messages. Initialize shows the password entry
 * when a password is set, the reset messages swap the view in the content region, and
 * authentication restores the main layout in the root region.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.View.ViewModels.Login;
using ZenbeFen.DtmManager.View.Views;
using ZenbeFen.DtmManager.View.Views.Login;

namespace ZenbeFen.DtmManager.View.Controllers
{
    /// <summary>
    /// When the catalog is protected by a password, the login takes the root region (password entry; reset of a
    /// forgotten password, confirmed, or its refusal with the cause) until the user is authenticated, then the main
    /// layout comes back. Without a password the user counts as authenticated at once (IsPasswordUsed).
    /// </summary>
    internal class LoginRegionController : BaseRegionController
    {
        private readonly IAuthorizationService _AuthorizationService;

        /// <summary>
        /// Initialized after RootRegionController (hint 1), so its navigation to the login layout
        /// replaces the main layout that controller has just shown.
        /// </summary>
        public override int OrderHint => 4;

        public LoginRegionController(IAuthorizationService authorizationService, IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager)
            : base(eventAggregator, serviceContainer, regionManager)
        {
            _AuthorizationService = authorizationService;
        }

        public override void Initialize()
        {
            // base.Initialize subscribes before any login view is shown, so messages from those
            // views are already handled.
            base.Initialize();
            if (_AuthorizationService.IsPasswordUsed())
            {
                // The login layout and LoginView come first, because the inner regions named next
                // belong to those views.
                RegionManager.RequestNavigate(RegionNames.RootRegion, typeof(LoginLayoutView));
                RegionManager.RequestNavigate(LoginRegionNames.MainRegion, typeof(LoginView));
                RegionManager.RequestNavigate(LoginRegionNames.ContentRegion, typeof(EnterPasswordView));
            }
        }

        protected override void SubscribeToEvents()
        {
            EventAggregator.Subscribe(LoginMessageNames.ShowEnterPasswordView, OnShowEnterPasswordView, true);
            EventAggregator.Subscribe(LoginMessageNames.ResetRequested, OnResetRequested, true);
            EventAggregator.Subscribe(LoginMessageNames.ResetFailed, OnResetFailed, true);
            EventAggregator.Subscribe("UserAuthenticated", OnUserAuthenticated, true);
        }

        private void OnShowEnterPasswordView(object obj)
        {
            RegionManager.RequestNavigate(LoginRegionNames.ContentRegion, typeof(EnterPasswordView));
        }

        private void OnResetRequested(object obj)
        {
            RegionManager.RequestNavigate(LoginRegionNames.ContentRegion, typeof(ConfirmResetView));
        }

        private void OnResetFailed(object obj)
        {
            // The failure text is set on the container's NoResetViewModel before navigating so
            // that the view shows it. A payload that is not a ConfirmResetViewModel sets it to
            // null.
            ServiceContainer.GetInstance<NoResetViewModel>().ErrorText = (obj as ConfirmResetViewModel)?.ResetFailedDetails;
            RegionManager.RequestNavigate(LoginRegionNames.ContentRegion, typeof(NoResetView));
        }

        private void OnUserAuthenticated(object obj)
        {
            // Returns the root region to LayoutView, the view RootRegionController shows at start.
            RegionManager.RequestNavigate(RegionNames.RootRegion, typeof(LayoutView));
        }
    }
}
