/*
 * Fills the packages-and-licenses screen by sending region navigation requests when aggregator
 * events arrive. A user sign-in or a successful reset requests the content, status bar,
 * right-hand, and toolbar views, then publishes the content-mode event twice. The controller
 * subscribes to that same event, so its own handler receives each publish and swaps the left
 * filter view and the central content view to match the mode.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.View.Events;
using ZenbeFen.DtmManager.View.Views;
using ZenbeFen.DtmManager.View.Views.Toolbars;
using ZenbeFen.DtmManager.View.Controllers;
using System;

namespace ZenbeFen.DtmManager.View.Controllers
{
    internal class ManagePackagesController : BaseRegionController
    {
        public override int OrderHint { get { return 2; } }

        public ManagePackagesController(IEventAggregator eventAggregator, IServiceContainer serviceContainer, IRegionManager regionManager) : base(eventAggregator, serviceContainer, regionManager)
        {
        }

        protected override void SubscribeToEvents()
        {
            // This controller both publishes and handles DisplayContentModeChanged, so mode
            // changes from here or from other publishers go through OnDisplayDevicesModeChanged.
            base.EventAggregator.Subscribe("DisplayContentModeChanged", OnDisplayDevicesModeChanged, true);
            EventAggregator.Subscribe("ResetWithSuccess", OnResetWithSuccess, true);
            EventAggregator.Subscribe("UserAuthenticated", OnUserAuthenticated, true);
        }

        private void OnUserAuthenticated(object obj)
        {
            DisplayManagePackagesContent();
        }

        private void DisplayManagePackagesContent()
        {
            // The main content and status bar views are requested before the views placed inside
            // them.
            ShowContentView();
            ShowStatusbarView();
            RegionManager.RequestNavigate(ContentRegionNames.RightRegion, typeof(ManagePackagesView));
            // Two toolbar views are requested into the same toolbar region.
            RegionManager.RequestNavigate(DisplayDataRegionNames.ToolbarRegion, typeof(BralaTiasToolbarView));
            RegionManager.RequestNavigate(DisplayDataRegionNames.ToolbarRegion, typeof(DeviceLicensesToolbarView));
            // Licenses is published before Packages, and the handler acts on each one, so the
            // Packages filter and device-types views are the last requests sent for the left and
            // content regions.
            base.EventAggregator.Publish("DisplayContentModeChanged", new DisplayContentModeChangedArg() { ContentType = DisplayContentType.Licenses });
            base.EventAggregator.Publish("DisplayContentModeChanged", new DisplayContentModeChangedArg() { ContentType = DisplayContentType.Packages });
        }

        private void OnResetWithSuccess(object obj)
        {
            DisplayManagePackagesContent();
        }

        private void OnDisplayDevicesModeChanged(object obj)
        {
            // The direct cast throws if the payload is not a DisplayContentModeChangedArg. Content
            // types other than Packages or Licenses request no navigation.
            DisplayContentModeChangedArg arg = (DisplayContentModeChangedArg)obj;
            if (arg.ContentType == DisplayContentType.Packages)
            {
                RegionManager.RequestNavigate(ContentRegionNames.LeftRegion, typeof(FilterPackagesView));
                RegionManager.RequestNavigate(DisplayDataRegionNames.ContentRegion, typeof(DeviceTypesView));
            }
            else if (arg.ContentType == DisplayContentType.Licenses)
            {
                RegionManager.RequestNavigate(ContentRegionNames.LeftRegion, typeof(FilterLicensesView));
                RegionManager.RequestNavigate(DisplayDataRegionNames.ContentRegion, typeof(DeviceLicensesView));
            }
        }

        private void ShowStatusbarView()
        {
            RegionManager.RequestNavigate(ContentRegionNames.BottomRegion, typeof(StatusbarView));
        }
        private void ShowContentView()
        {
            RegionManager.RequestNavigate(ContentRegionNames.MainRegion, typeof(ContentView));
        }

    }
}
