using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.Controllers
{
    /// <summary>
    /// Decides which views the regions show; MainModule initializes the controllers in OrderHint order, and each
    /// one subscribes to the events it handles then.
    /// </summary>
    public abstract class BaseRegionController
    {
        protected BaseRegionController(IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager)
        {
            EventAggregator = eventAggregator;
            ServiceContainer = serviceContainer;
            RegionManager = regionManager;
        }

        public abstract int OrderHint { get; }

        protected IEventAggregator EventAggregator { get; }

        protected IServiceContainer ServiceContainer { get; }

        protected IRegionManager RegionManager { get; }

        public virtual void Initialize()
        {
            SubscribeToEvents();
        }

        protected virtual void SubscribeToEvents()
        {
        }
    }
}
