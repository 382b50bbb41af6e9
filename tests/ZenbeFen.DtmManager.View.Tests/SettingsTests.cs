/*
 * Stores two UIP options in the catalog's option table and builds the settings dialog with an FDT
 * tab and a UIP tab, then navigates to it. The test waits for the UIP tab to load the stored
 * values, saves them, and waits for a critical conflict while checking that no close event was
 * published.
 */
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels.Options;
using Xunit;
using Option = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Option;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// Settings of the options menu: the dialog offers its available tabs (the UIP settings; the FDT settings are
    /// not offered), shows the stored UIP settings, and stays open with the error when the new ones are refused.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void TheUipTabShowsTheStoredSettingsAndKeepsARefusedChangeOpen()
        {
            using (var catalog = new Catalog())
            {
                var options = catalog.Get<IDataAccessService>().DataBaseFacade.OptionRepository;
                options.Add(new Option.Columns { OptionName = "UIP_TEMP_DATA_PATH", OptionValue = "/tmp/uip-data" });
                // A value of 1 under this option name is expected to appear as UseCurrentUser
                // being true.
                options.Add(new Option.Columns { OptionName = "NO_UIP_EXECUTION_CREDENTIALS", OptionValue = "1" });
                var (logger, events) = (catalog.Get<ILoggerFacade>(), catalog.Get<IEventAggregator>());
                var closed = new List<object>();
                // Every CloseUipSettingsView publication lands in closed, so an empty list shows
                // the view was not asked to close.
                events.Subscribe("CloseUipSettingsView", closed.Add, true);
                var uip = new UipSettingsViewModel(catalog.Get<IUipService>(), logger, events);
                var settings = new MainSettingsViewModel(new List<SettingsTabViewModel> { new FdtSettingsViewModel(logger, events), uip }, logger, events);

                settings.OnNavigateTo(null);

                // Only the UIP tab is offered from the two passed in, and it becomes the selected
                // tab.
                Assert.Same(uip, Assert.Single(settings.Tabs));
                Assert.Same(uip, settings.SelectedTab);
                // IsWaiting must also drop, so the check cannot pass while the load is still under
                // way.
                Eventually.True(() => uip.DataStorage == "/tmp/uip-data" && !uip.IsWaiting);
                Assert.True(uip.UseCurrentUser);

                uip.SaveCommand.Execute(null);

                // Saving these values ends in a CriticalConflict on the tab rather than in closing
                // the view.
                Eventually.True(() => uip.Conflict is CriticalConflict);
                Assert.Empty(closed);
            }
        }
    }
}
