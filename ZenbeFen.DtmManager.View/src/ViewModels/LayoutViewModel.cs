/*
 * Holds the dialog service for the layout and republishes a mouse-up on the layout as a
 * LayoutMouseUp event carrying this view model.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class LayoutViewModel : BaseCompositeViewModel
    {
        public IDialogService DialogService { get; }

        public LayoutViewModel(IDialogService dialogService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            DialogService = dialogService;
        }

        public void OnLayoutMouseUp()
        {
            EventAggregator.Publish("LayoutMouseUp", this);
        }
    }
}
