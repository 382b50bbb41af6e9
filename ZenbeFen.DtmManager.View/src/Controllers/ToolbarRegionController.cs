/*
 * Sets up the application toolbar once, during initialization, with no event subscriptions. After
 * base initialization it puts ToolbarView in the main toolbar region and requests five entries
 * into the options-menu region: export, import, protection, main settings and about.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.UserControls;
using ZenbeFen.DtmManager.View.Views;
using ZenbeFen.DtmManager.View.Views.Toolbars;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmManager.View.Controllers
{
    internal class ToolbarRegionController : BaseRegionController
    {
        public override int OrderHint { get { return 5; } }

        public ToolbarRegionController(IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager) : base(eventAggregator, serviceContainer, regionManager)
        {
        }

        public override void Initialize()
        {
            // Base initialization runs before any navigation request here.
            base.Initialize();
            RegionManager.RequestNavigate(ToolbarRegionNames.MainRegion, typeof(ToolbarView));
            // All five option views go into the same options-menu region, requested in the
            // sequence shown.
            RegionManager.RequestNavigate(OptionsMenuRegionNames.MainRegion, typeof(ExportSessionToolbarView));
            RegionManager.RequestNavigate(OptionsMenuRegionNames.MainRegion, typeof(ImportSessionToolbarView));
            RegionManager.RequestNavigate(OptionsMenuRegionNames.MainRegion, typeof(ProtectionToolbarView));
            RegionManager.RequestNavigate(OptionsMenuRegionNames.MainRegion, typeof(MainSettingsToolbarView));
            RegionManager.RequestNavigate(OptionsMenuRegionNames.MainRegion, typeof(AboutToolbarView));
        }
    }
}
