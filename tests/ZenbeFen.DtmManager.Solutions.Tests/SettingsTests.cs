using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The UIP settings and the About information.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ReadsTheUipSettings()
        {
            using (var catalog = new Catalog())
            {
                var facade = catalog.Get<IDataAccessService>().DataBaseFacade;
                facade.OptionRepository.Add(new Interfaces.DataBaseStructure.Tables.Option.Columns { OptionName = "UIP_TEMP_DATA_PATH", OptionValue = "/tmp/uip-data" });
                facade.OptionRepository.Add(new Interfaces.DataBaseStructure.Tables.Option.Columns { OptionName = "NO_UIP_EXECUTION_CREDENTIALS", OptionValue = "1" });

                var settings = catalog.Get<IUipService>().GetSettingsAsync().Result;

                Assert.Equal("/tmp/uip-data", settings.DataStorageLocation);
                Assert.True(settings.IsCurrentUserUsed);
            }
        }

        [Fact]
        public void TellsTheAboutInformation()
        {
            using (var catalog = new Catalog())
            {
                var info = catalog.Get<ISupportedInfoService>();

                Assert.Equal(typeof(CompositionRoot).Assembly.GetName().Version, info.GetManagerVersion());
                Assert.Equal(1, info.GetSupportedFdiTechnologyVersion().Major);
                Assert.Contains("hart_fsk", info.GetSupportedProtocols());
            }
        }
    }
}
