using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.Interfaces;

namespace ZenbeFen.DtmManager.View.Controllers
{
    /// <summary>
    /// A region controller that also shows views as the layout's dialog.
    /// </summary>
    public abstract class BaseDialogRegionController : BaseRegionController
    {
        protected BaseDialogRegionController(IDialogService dialogService, IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager)
            : base(eventAggregator, serviceContainer, regionManager)
        {
            DialogService = dialogService;
        }

        protected IDialogService DialogService { get; }
    }
}
