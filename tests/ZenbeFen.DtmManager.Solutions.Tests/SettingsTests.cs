using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The UIP settings.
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
        public void UipSettingsAreNotStoredWithoutTheUipHostCheck()
        {
            using (var catalog = new Catalog())
            {
                var uips = catalog.Get<IUipService>();
                var settings = uips.GetSettingsAsync().Result;
                settings.DataStorageLocation = Path.Combine(catalog.DataPath, "UipRuntimeData");
                settings.UseCurrentUser();
                var conflicts = new Conflicts();

                uips.SetSettingsAsync(settings, conflicts).Wait();

                Assert.Contains(conflicts, c => c.Details == "UIP Host application cannot be located");
                Assert.Null(uips.GetSettingsAsync().Result.DataStorageLocation);
            }
        }
    }
}
