/*
 * Keeps the toolbar's DataCount in step with the packages content. The loaded and filtered events
 * both feed their payload's item count into it, so the count shown follows whichever collection
 * was published last.
 */
using System.Collections;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal class BralaTiasToolbarViewModel : BaseContentToolbarViewModel
    {
        public BralaTiasToolbarViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
        }
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Added after the base subscriptions, so the base class keeps its own handlers.
            EventAggregator.Subscribe("PackagesContentLoaded", OnPackagesContentLoaded, false);
            EventAggregator.Subscribe("PackagesContentFiltered", OnPackagesContentFiltered, false);
        }
        private void OnPackagesContentFiltered(object obj)
        {
            var arg = obj as ICollection;
            LoadDataCount(arg);
        }
        private void OnPackagesContentLoaded(object obj)
        {
            var arg = obj as ICollection;
            LoadDataCount(arg);
        }
        private void LoadDataCount(ICollection arg)
        {
            // A null or non-ICollection payload gives 0. For example, a list of 5 gives 5, and a
            // plain IEnumerable gives 0.
            DataCount = arg?.Count ?? 0;
        }
    }
}
