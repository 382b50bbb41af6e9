/*
 * Each test builds a Dtm fixture, makes a frame component for the catalog's HART device type and
 * initialises a DeviceModel on it. It then checks what the frame recorded (functions, message
 * boxes) or what the DTM answers through its UI connector, and releases the instance before the
 * fixture is disposed.
 */
using System.Linq;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.Functions;
using Xunit;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>The DTM instance (DeviceModel): lifecycle, functions, licence per device type, dataset.</summary>
    public sealed class InstanceTests
    {
        [Fact]
        public void Instance_initialise_offers_the_device_functions_and_releases()
        {
            using (var dtm = new Dtm())
            {
                // Stays null until the DTM object asks the hook for its container; after
                // NewInstance it holds that container.
                IServiceContainer ioc = null;
                // The fixture's hook is kept and still called, so the container keeps its settings
                // and test environment; the wrapper only captures the result.
                var newContainer = DtmTestEnvironment.GetIoC;
                DtmTestEnvironment.GetIoC = id => ioc = newContainer(id);
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);

                // Hidden functions are not counted. More than one visible function is what tells
                // this licensed case apart from the unlicensed one, which shows exactly one.
                var visible = component.Frame.Functions.FunctionItems.OfType<UiFunction>().Where(f => !f.Hidden).ToList();
                Assert.True(visible.Count > 1);
                Assert.Empty(component.Frame.MessageBoxes);

                // The factory is taken before Release, while the container still resolves the
                // DatasetManager. The object cast lets the factory's interface type be cast to the
                // concrete DtmService.
                var providers = (DtmService)(object)ioc.GetInstance<DatasetManager>().CommunicationProtocolProviderFactory;
                Dtm.Release(deviceModel);
                // The release reached the communication: the protocol providers (and their factory) are released.
                Assert.Null(providers.ServiceEnv);
            }
        }

        [Fact]
        public void Device_type_that_is_not_licensed_gets_only_about()
        {
            using (var dtm = new Dtm())
            {
                // "any" stays first, and the added entry takes the catalog's HART device type back
                // out of the licence, as the assertions below show.
                dtm.Settings.DeviceTypeLicense = "any,-1-26-10";
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);

                var visible = component.Frame.Functions.FunctionItems.OfType<UiFunction>().Where(f => !f.Hidden).ToList();
                // The single visible function is the one left by the licence check; the test name
                // calls it "about".
                Assert.Single(visible);
                Assert.Contains(component.Frame.MessageBoxes, m => m.Contains("not licensed"));

                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Dataset_keeps_offline_values_for_the_next_load()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                // Writes the tag into the offline parameters only, so the value can reach the
                // second instance only through the dataset.
                var write = new FdiList<WriteSpecifier>(new[] { new WriteSpecifier(new NodeSpecifier("/ParameterSet/tag", false), new StringValue("TT-200"), null) });
                var written = Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(EditContextReference.OfflineParameters, write, false));
                Assert.Equal(StatusCode.Good, Assert.Single(written).ResultCode);
                Dtm.Release(deviceModel);

                // The second component gets the same Dataset object, which the first instance
                // wrote into when it was released.
                var reopened = dtm.NewComponent(dataset: component.Dataset);
                // Reopened makes the instance load its values from the dataset; with New the tag
                // would not carry "TT-200".
                var loaded = dtm.NewInstance(reopened, DatasetState.Reopened);
                var read = new FdiList<ReadSpecifier>(new[] { new ReadSpecifier(new NodeSpecifier("/ParameterSet/tag", false), AttributeType.Value, null) });
                var result = Dtm.Send<FdiList<ReadResult>>(loaded, new FdiDeviceModelReadRequestMessage(EditContextReference.OfflineParameters, read, false, 0));

                Assert.Equal("TT-200", Assert.Single(result).Value.Value);
                Dtm.Release(loaded);
            }
        }
    }
}
