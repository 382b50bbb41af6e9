using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Storing the UIP settings runs the UIP-settings check: it starts Fdi.Ui.UipHost.MSIL.exe (built
    /// beside the DtmManager's assemblies) with VALIDATE_WORKING_FOLDER_ACCESS in the data storage
    /// location and reads the outcome from its exit code. On Linux a process's exit code keeps only
    /// its low byte, so the host's "all right" (100200) arrives as 104, a code the check does not
    /// know: it answers that the host exited unexpectedly, and the settings are not stored.
    /// </summary>
    public class UipHostCheckTests
    {
        [Fact]
        public void TheCheckRunsTheUipHostInTheDataStorageLocation()
        {
            using (var catalog = new Catalog())
            {
                var uips = catalog.Get<IUipService>();
                var settings = uips.GetSettingsAsync().Result;
                var dataStorageLocation = Path.Combine(catalog.DataPath, "UipRuntimeData");
                Directory.CreateDirectory(dataStorageLocation);
                // The host overwrites its test file, reads it back and deletes it: a file left
                // from before is gone only if the host ran its whole check.
                File.WriteAllText(Path.Combine(dataStorageLocation, "UIP123ZXY.test"), "left from before");
                settings.DataStorageLocation = dataStorageLocation;
                settings.UseCurrentUser();
                var conflicts = new Conflicts();

                uips.SetSettingsAsync(settings, conflicts).Wait();

                Assert.Contains(conflicts, c => c.Details == "The UIP Host exited unexpectedly");
                Assert.DoesNotContain(conflicts, c => c.Details == "UIP Host application cannot be located");
                Assert.Empty(Directory.GetFileSystemEntries(dataStorageLocation));
                Assert.Null(uips.GetSettingsAsync().Result.DataStorageLocation);
            }
        }
    }
}
