/*
 * Base for toolbars that switch the main content between devices and licenses. Pressing
 * ShowContentCommand publishes "DisplayContentModeChanged", choosing Devices for
 * BralaTiasToolbarViewModel and Licenses for any other subclass. Every instance also subscribes to
 * that same event and sets IsActive from it, so all content toolbars, including the sender, update
 * together.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Events;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.View.ViewModels.Toolbars
{
    internal abstract class BaseContentToolbarViewModel : BaseNavigationViewModel
    {
        private bool _IsActive;
        /// <summary>
        /// Plain bindable count with no logic here; subclasses or owners set it.
        /// </summary>
        private int _DataCount;

        public bool IsActive
        {
            get { return _IsActive; }
            set { SetProperty(ref _IsActive, value, nameof(IsActive)); }
        }

        public int DataCount
        {
            get { return _DataCount; }
            set { SetProperty(ref _DataCount, value, nameof(DataCount)); }
        }

        public ICommand ShowContentCommand { get; }

        protected BaseContentToolbarViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            ShowContentCommand = new Command(OnShowContentCommand)
            {
                IsEnabled = true
            };
        }

        private void OnShowContentCommand()
        {
            // Every subclass except BralaTiasToolbarViewModel requests Licenses, including
            // subclasses other than DeviceLicensesToolbarViewModel.
            EventAggregator.Publish("DisplayContentModeChanged", new DisplayContentModeChangedArg
            {
                ContentType = this is BralaTiasToolbarViewModel ? DisplayContentType.Devices : DisplayContentType.Licenses
            });
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            EventAggregator.Subscribe("DisplayContentModeChanged", OnDisplayDevicesModeChanged, false);
        }

        /// <summary>
        /// Payloads that are not DisplayContentModeChangedArg are ignored.
        /// </summary>
        private void OnDisplayDevicesModeChanged(object obj)
        {
            var displayContentModeChangedArg = obj as DisplayContentModeChangedArg;
            if (displayContentModeChangedArg == null)
            {
                return;
            }
            // && binds tighter than ||, so this is true only for BralaTiasToolbarViewModel with
            // Devices or for DeviceLicensesToolbarViewModel with Licenses; any other subclass
            // always becomes inactive.
            IsActive = this is BralaTiasToolbarViewModel &&
                       displayContentModeChangedArg.ContentType == DisplayContentType.Devices ||
                       this is DeviceLicensesToolbarViewModel &&
                       displayContentModeChangedArg.ContentType == DisplayContentType.Licenses;
        }
    }
}
