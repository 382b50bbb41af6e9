/*
 * Runs the jobs of the command-line program through `DataFolder`, which gives each test a data
 * folder of its own and returns the exit code, error text and parsed JSON output of a run. The
 * tests then check that output and read back the database through `DbEngine` connections and the
 * catalog and UIP folders on disk. Adding packages goes through `AddBehindLicenceCheck`, while
 * plain `-add` and `-package-info` runs are expected to stop at the licence check. A few tests
 * call non-public methods through reflection to reach cases the command line does not expose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.Database;
using ZenbeFen.iDtm.PackageManagement;

namespace ZenbeFen.iDtm.Tests
{
    /// <summary>The jobs of ZenbeFen.iDtm.exe, run through Program on a data folder of their own.</summary>
    public class ProgramTests
    {
        [Fact]
        public void Help_PrintsUsageAndSucceeds()
        {
            // The console writer is swapped for a `StringWriter` to capture the usage text, and
            // the `finally` restores it so later output is not left in the capture.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, DataFolder.Run("-?").ExitCode);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Usage: ", output.ToString());
            Assert.Contains("-set-uip-data-path", output.ToString());
        }

        [Fact]
        public void UnknownArgument_FailsWithErrorText()
        {
            // No data folder is given, since the argument is rejected before any folder is used.
            var result = DataFolder.Run("-bogus");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("Unknown argument: -bogus", result.Error);
        }

        [Fact]
        public void List_OnEmptyCatalog_ListsNoPackages()
        {
            using (var folder = new DataFolder())
            {
                // `--d` points the command at the test's own data folder.
                var result = DataFolder.Run("-list", "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
                Assert.Empty(result.Json["packages"]);
            }
        }

        [Fact]
        public void ListDetailed_ShowsAddedDeviceTypeWithItsDocument()
        {
            using (var folder = new DataFolder())
            {
                // Adds a generated package and returns the GUID of its device type, which the
                // listing is then matched against.
                string guid = folder.AddBehindLicenceCheck(folder.WritePackage());

                var result = DataFolder.Run("-list-detailed", "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
                var package = Assert.Single(result.Json["packages"]);
                // GUIDs are compared ignoring case, since the listing may print them in a
                // different case.
                Assert.Equal(guid, (string)package["deviceTypeGuid"], StringComparer.OrdinalIgnoreCase);
                Assert.Equal("Test Transmitter", (string)package["deviceTypeName"]);
                Assert.Equal("HART", (string)package["deviceTypeCommunicationProtocols"]);
                Assert.Equal("SENSOR", (string)package["deviceTypeClassification"]);
                Assert.Contains("manual.pdf", (string)Assert.Single(package["documentList"])["filePath"]);
            }
        }

        [Fact]
        public void Add_BehindLicenceCheck_UnpacksPackageAndStoresDeviceType()
        {
            using (var folder = new DataFolder())
            {
                string guid = folder.AddBehindLicenceCheck(folder.WritePackage());

                // `NewConnection` reports success as its return value and hands out the
                // connection; the `using` below disposes it.
                Assert.True(DbEngine.NewConnection(folder.DtmData.DbEngineSettings, out var connection, out _));
                using (connection)
                {
                    Assert.True(new DbEngine(new ParserLogger()).GetDeviceType(connection, Guid.Parse(guid), out var deviceType, out _));
                    Assert.Equal(0x26, deviceType.ManufacturerCode);
                    Assert.Equal(0x1234, deviceType.DeviceTypeCode);
                    Assert.Equal("1.0.0", Assert.Single(deviceType.DeviceRevisions).DeviceRevision);
                    // The deployment location stored in the database is relative to the catalog
                    // folder.
                    string location = Path.Combine(folder.DtmData.Catalog, deviceType.DeploymentLocation);
                    Assert.True(File.Exists(Path.Combine(location, "fdiPackage", "edd", "device.fm8")));
                    Assert.True(File.Exists(Path.Combine(location, "Package.md5")));
                    Assert.True(new DbEngine(new ParserLogger()).GetUipsForDeviceType(connection, guid, out var uips, out _));
                    Assert.Equal(DataFolder.UipId, Assert.Single(uips).UipGuid);
                    // UIPs are unpacked under a folder named from the UIP id and its version.
                    Assert.True(File.Exists(Path.Combine(folder.DtmData.UiPs, DataFolder.UipId + "_v1.0.0", "index.html")));
                }
            }
        }

        [Fact]
        public void Add_UnknownClassification_IsStoredAsUniversal()
        {
            using (var folder = new DataFolder())
            {
                // The package is written with a classification name that is not recognised; the
                // test expects it to be stored as UNIVERSAL.
                string guid = folder.AddBehindLicenceCheck(folder.WritePackage("NOT_A_CLASSIFICATION"));

                Assert.True(DbEngine.NewConnection(folder.DtmData.DbEngineSettings, out var connection, out _));
                using (connection)
                {
                    Assert.True(new DbEngine(new ParserLogger()).GetDeviceType(connection, Guid.Parse(guid), out var deviceType, out _));
                    Assert.Equal("UNIVERSAL", deviceType.DeviceClassificationName);
                }
            }
        }

        [Fact]
        public void AddPackage_WithoutDevicePackageType_Fails()
        {
            using (var folder = new DataFolder())
            {
                Assert.True(DbEngine.NewConnection(folder.DtmData.DbEngineSettings, out var connection, out _));
                using (connection)
                {
                    // Removing the Device row from the PackageType table leaves `AddPackage` no
                    // package type to refer to.
                    new System.Data.SQLite.SQLiteCommand("DELETE FROM PackageType WHERE PackageTypeName = 'Device'", connection).ExecuteNonQuery();
                    var args = new object[] { connection, new ZenbeFen.iDtm.Database.DbTypes.DbPackage { PackageGuid = "P", PackageVersion = "1.0.0", PackageMajorVersion = "1" }, null };

                    // `AddPackage` is not public, so it is reached through reflection; if the
                    // method is renamed, `GetMethod` returns null and the call throws.
                    Assert.False((bool)typeof(DbEngine).GetMethod("AddPackage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(new DbEngine(new ParserLogger()), args));
                }
            }
        }

        [Theory]
        [InlineData("-add")]
        [InlineData("-package-info")]
        public void AddAndPackageInfo_AreRefusedAtTheLicenceCheck(string command)
        {
            using (var folder = new DataFolder())
            {
                // Without the licence bypass the same generated package must be refused by both
                // commands.
                var result = DataFolder.Run(command, folder.WritePackage(), "--d", folder.Path);

                Assert.Equal(1, result.ExitCode);
                // The refusal is reported as the last message, at Error level, naming the licence
                // reader.
                var message = result.Json["messages"].Last();
                Assert.Equal("Error", (string)message["level"]);
                Assert.Contains("DtmLicenseReaderBase", (string)message["text"]);
                // Passes if the catalog folder was never created or has no subfolders, so nothing
                // was unpacked.
                Assert.False(Directory.Exists(folder.DtmData.Catalog) && Directory.EnumerateDirectories(folder.DtmData.Catalog).Any());
            }
        }

        [Fact]
        public void PackageInfo_BehindLicenceCheck_ReadsThePackage()
        {
            using (var folder = new DataFolder())
            {
                string file = folder.WritePackage();

                // The parser is used directly with the EDD GUID version, so the package is read
                // without going through the licence check.
                var info = new PackageParser(file, DataFolder.EddGuidVersion, new ParserLogger()).ReadPackageContent();

                Assert.Equal(PackageState.Valid, info.PackageState);
                Assert.Equal("3F2504E0-4F89-11D3-9A0C-0305E82C3301", info.Catalog.PackageId);
                Assert.Equal(CommunicationProtocol.HART, PackageParser.FindSupportedCommunicationProtocol(info.Catalog.DeviceTypes[0].Interfaces));
                var supportedUip = Assert.Single(info.Devices[0].SupportedUips);
                Assert.True(supportedUip.Optional);
                Assert.Equal("fdiPackage/edd/device.fm8", info.Devices[0].EddFilePath);
            }
        }

        [Fact]
        public void PackageParser_PackageWithoutCatalog_HasInvalidStructure()
        {
            using (var folder = new DataFolder())
            {
                string file = Path.Combine(folder.Path, "Empty.fdix");
                // Creating and closing an OPC package with nothing in it gives a valid container
                // that has no catalog part.
                System.IO.Packaging.Package.Open(file, FileMode.Create).Close();

                var info = new PackageParser(file, DataFolder.EddGuidVersion, new ParserLogger()).ReadPackageContent();

                Assert.Equal(PackageState.InvalidStructure, info.PackageState);
            }
        }

        [Fact]
        public void Remove_DeletesAddedDeviceTypeAndItsCatalogFolder()
        {
            using (var folder = new DataFolder())
            {
                string guid = folder.AddBehindLicenceCheck(folder.WritePackage());

                var result = DataFolder.Run("-remove", guid, "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
                // The removed device type is reported back by its EDD GUID.
                Assert.Equal(guid, (string)Assert.Single(result.Json["removed"])["EddGuid"], StringComparer.OrdinalIgnoreCase);
                Assert.Empty(DataFolder.Run("-list", "--d", folder.Path).Json["packages"]);
                // Folders ending in -backup are ignored, so removal passes as long as no other
                // catalog folder remains.
                Assert.Empty(Directory.EnumerateDirectories(folder.DtmData.Catalog).Where(d => !d.EndsWith("-backup")));
            }
        }

        [Fact]
        public void Remove_UnknownEddGuid_Fails()
        {
            using (var folder = new DataFolder())
            {
                // This GUID was never added, so the removal must fail.
                var result = DataFolder.Run("-remove", "00000026-1234-5001-8000-010100000001", "--d", folder.Path);

                Assert.Equal(1, result.ExitCode);
                Assert.Contains(result.Json["messages"], m => ((string)m["text"]).Contains("Not any device types found"));
            }
        }

        [Fact]
        public void SetUipDataPath_WritesTheOption()
        {
            using (var folder = new DataFolder())
            {
                var result = DataFolder.Run("-set-uip-data-path", "/tmp/uip-data", "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
                Assert.True(DbEngine.NewConnection(folder.DtmData.DbEngineSettings, out var connection, out _));
                using (connection)
                {
                    // The option is read back from the database to show the command stored it.
                    Assert.True(new DbEngine(new ParserLogger()).GetOption(connection, DatabaseConstants.Options.UipTempDataPath, out string value, out _));
                    Assert.Equal("/tmp/uip-data", value);
                }
            }
        }

        [Fact]
        public void Quiet_RunsCommandsButPrintsNothingAndSucceeds()
        {
            using (var folder = new DataFolder())
            {
                // The quiet run prints nothing, so the parsed JSON is null, yet the option is
                // still written.
                var result = DataFolder.Run("-quiet", "-set-uip-data-path", "/tmp/uip-data", "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
                Assert.Null(result.Json);
                Assert.True(DbEngine.NewConnection(folder.DtmData.DbEngineSettings, out var connection, out _));
                using (connection)
                {
                    Assert.True(new DbEngine(new ParserLogger()).GetOption(connection, DatabaseConstants.Options.UipTempDataPath, out string value, out _));
                    Assert.Equal("/tmp/uip-data", value);
                }
            }
        }

        [Fact]
        public void SeveralCommands_TheLastCommandsExitCodeWins()
        {
            using (var folder = new DataFolder())
            {
                // The removal fails for an unknown GUID and the option write then succeeds; exit
                // code 0 shows the last command decides.
                var result = DataFolder.Run("-remove", "00000026-1234-5001-8000-010100000001", "--d", folder.Path,
                    "-set-uip-data-path", "/tmp/uip-data", "--d", folder.Path);

                Assert.Equal(0, result.ExitCode);
            }
        }

        [Fact]
        public void LogMessage_InfoWithoutText_HasNoText()
        {
            // An Info message created without text keeps its text null.
            var message = new ZenbeFen.iDtm.JsonTypes.LogMessage(ZenbeFen.iDtm.JsonTypes.LogLevel.Info, ZenbeFen.iDtm.JsonTypes.IDtmError.Info);

            Assert.Null(message.text);
        }

        [Fact]
        public void Add_UipStartElementInItsNamedSubfolder_IsStoredWithThatSubfolder()
        {
            using (var folder = new DataFolder())
            {
                string uipFolder = System.IO.Path.Combine(folder.Path, "uip");
                // The start page is placed in an index subfolder, while the UIP entry names only
                // index.html.
                Directory.CreateDirectory(System.IO.Path.Combine(uipFolder, "index"));
                File.WriteAllText(System.IO.Path.Combine(uipFolder, "index", "index.html"), "<html></html>");
                var uip = new DeviceTypeSet.Uip { Assembly = new DeviceTypeSet.Assembly { RelativePath = "index.html" } };

                var args = new object[] { uip, new LocationInfo { LocationPath = uipFolder, LocationName = "UIP_v1" }, null };
                // `ApplyDeployment` is not public and is reached through reflection; it returns
                // true and rewrites the entry's path.
                Assert.True((bool)typeof(ZenbeFen.iDtm.Commands.CommandAdd).GetMethod("ApplyDeployment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(new ZenbeFen.iDtm.Commands.CommandAdd(), args));

                // The rewritten path is relative to the location name and includes the subfolder
                // where index.html was found.
                Assert.Equal(System.IO.Path.Combine("UIP_v1", "index", "index.html"), uip.Assembly.RelativePath);
                Assert.True(File.Exists(uip.Assembly.AbsolutePath));
            }
        }
    }
}
