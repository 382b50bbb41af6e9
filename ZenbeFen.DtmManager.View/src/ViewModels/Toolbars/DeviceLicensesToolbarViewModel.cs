/*
 * Keeps the toolbar's DataCount in step with the licenses content. The loaded and filtered events
 * both feed their payload's item count into it, so the count shown follows whichever collection
 * was published last.
 */
using System.Collections;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal class DeviceLicensesToolbarViewModel : BaseContentToolbarViewModel
    {
        public DeviceLicensesToolbarViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
        }
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Added after the base subscriptions, so the base class keeps its own handlers.
            EventAggregator.Subscribe("LicensesContentLoaded", OnLicensesContentLoaded, false);
            EventAggregator.Subscribe("LicensesContentFiltered", OnLicensesContentFiltered, false);
        }
        private void OnLicensesContentFiltered(object obj)
        {
            var arg = obj as ICollection;
            LoadDataCount(arg);
        }
        private void OnLicensesContentLoaded(object obj)
        {
            var arg = obj as ICollection;
            LoadDataCount(arg);
        }
        private void LoadDataCount(ICollection arg)
        {
            // A null or non-ICollection payload gives 0. For example, an array of 3 licenses gives
            // 3, and a plain IEnumerable gives 0.
            DataCount = arg?.Count ?? 0;
        }
    }
}
