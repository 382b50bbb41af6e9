using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.View.Interfaces;
using ZenbeFen.DtmManager.View.Views;

namespace ZenbeFen.DtmManager.View.Controllers
{
    /// <summary>
    /// Puts the main layout into the shell's root region first, and shows the read-only notice when the catalog
    /// database could only be opened for reading.
    /// </summary>
    internal class RootRegionController : BaseDialogRegionController
    {
        public override int OrderHint => 1;

        public RootRegionController(IDialogService dialogService, IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager)
            : base(dialogService, eventAggregator, serviceContainer, regionManager)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            RegionManager.RequestNavigate(RegionNames.RootRegion, typeof(LayoutView));
        }

        protected override void SubscribeToEvents()
        {
            EventAggregator.Subscribe("DatabaseInReadOnlyMode", OnDatabaseInReadOnlyMode, true);
        }

        private void OnDatabaseInReadOnlyMode(object obj)
        {
            if (obj is bool isReadOnly && isReadOnly)
            {
                DialogService.ShowDialog(ServiceContainer.GetInstance<ReadOnlyModeView>(), obj);
            }
        }
    }
}
