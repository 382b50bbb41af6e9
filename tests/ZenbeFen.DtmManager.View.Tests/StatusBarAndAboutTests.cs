/*
 * Two tests over view models built from a Catalog's services. The status bar test sends two
 * messages through the notification service and reads them back from the bar's items. The About
 * test imports one package, navigates to the about view, and publishes a layout click on the event
 * aggregator while counting CloseAboutView publications.
 */
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels;
using ZenbeFen.DtmManager.View.ViewModels.Options;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The status bar shows the services' messages, newest first, with their details; About shows the catalog's
    /// last imports and closes on a click anywhere in the layout.
    /// </summary>
    public class StatusBarAndAboutTests
    {
        [Fact]
        public void TheStatusBarShowsTheNewestMessageFirst()
        {
            using (var catalog = new Catalog())
            {
                var statusBar = new StatusBarViewModel(catalog.Get<INotificationService>());
                var detailsShown = false;

                // Sent first, so it must end up second in Items.
                catalog.Get<INotificationService>().SendStatusMessage(new StatusMessage { Caption = "Package imported", MessageType = StatusMessageType.Success });
                catalog.Get<INotificationService>().SendStatusMessage(new StatusMessage
                {
                    Caption = "Not maintained device types", MessageType = StatusMessageType.Error, CanShowDetails = true, ShowDetailsAction = () => detailsShown = true
                });

                // Header carries the message Caption, and the later message comes first.
                Assert.Equal(new[] { "Not maintained device types", "Package imported" }, statusBar.Items.Select(i => i.Header));
                Assert.Equal(StatusMessageType.Error, statusBar.Items[0].MessageType);
                statusBar.Items[0].ShowDetailsCommand.Execute(null);
                Assert.True(detailsShown);
            }
        }

        [Fact]
        public void AboutShowsTheLastImportAndClosesOnAClickInTheLayout()
        {
            using (var catalog = new Catalog())
            {
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"))).IsSuccess);
                var events = catalog.Get<IEventAggregator>();
                var closed = 0;
                events.Subscribe("CloseAboutView", _ => closed++, true);
                var about = new AboutViewModel(catalog.Get<ISupportedInfoService>(), catalog.Get<IDeviceTypeService>(), catalog.Get<ILicenseService>(),
                    catalog.Get<ILoggerFacade>(), events);

                about.OnNavigateTo(null);
                Assert.False(string.IsNullOrEmpty(about.LastPackageImportDescription));
                // No licence has been imported into this catalog, so the licence description stays
                // null.
                Assert.Null(about.LastLicenseDescription);
                // The version text must be exactly three dot-separated number groups, e.g. 1.2.3.
                Assert.Matches(@"^\d+\.\d+\.\d+$", about.ManagerVersionDescription);

                events.Publish("LayoutMouseUp", null);
                // One layout click publishes exactly one close event.
                Assert.Equal(1, closed);
            }
        }
    }
}
