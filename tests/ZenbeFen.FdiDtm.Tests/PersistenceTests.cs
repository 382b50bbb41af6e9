/*
 * Builds a frame dataset holding only an entry under the old "…Persistency" key, then opens an
 * instance on it as Reopened and reads the tag offline. The test passes only if the loaded value
 * comes from the old entry and the dataset then holds the new "…Persistence" key in its place.
 */
using System.Text;
using Fdi;
using Fdi.DeviceAccess;
using Fdt.Dtm.CommonComponent.Contract;
using Xunit;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>Loading a dataset written by the DTM's first persistence format (key "…Persistency").</summary>
    public sealed class PersistenceTests
    {
        [Fact]
        public void Dataset_of_the_first_format_is_migrated_on_load()
        {
            using (var dtm = new Dtm())
            {
                var dataset = new FrameHost.Frame.Dataset();
                // Data contract XML with the old type's namespace, holding one
                // DeviceParameterPersistence whose path, raw value and data type describe the tag.
                const string legacy = "<ArrayOfDeviceParameterPersistence xmlns=\"http://schemas.datacontract.org/2004/07/ZenbeFen.FdiDtm.DatasetManagement\">"
                    + "<DeviceParameterPersistence><Path>/ParameterSet/tag</Path><Data>LEGACY</Data><DataType>String</DataType></DeviceParameterPersistence>"
                    + "</ArrayOfDeviceParameterPersistence>";
                // Stored as UTF-8 bytes, the form InstanceData keeps its entries in.
                dataset.InstanceData.Add("iDTM.FDI.DeviceSettings.Persistency", Encoding.UTF8.GetBytes(legacy));

                var component = dtm.NewComponent(dataset: dataset);
                // Reopened makes the DTM load the dataset; as New it would skip the old entry.
                var deviceModel = dtm.NewInstance(component, DatasetState.Reopened);
                var read = new FdiList<ReadSpecifier>(new[] { new ReadSpecifier(new NodeSpecifier("/ParameterSet/tag", false), AttributeType.Value, null) });
                var result = Dtm.Send<FdiList<ReadResult>>(deviceModel, new FdiDeviceModelReadRequestMessage(EditContextReference.OfflineParameters, read, false, 0));

                Assert.Equal("LEGACY", Assert.Single(result).Value.Value);
                // The old key is gone after loading, so the migration rewrites the dataset rather
                // than reading the old entry alongside the new one.
                Assert.False(dataset.InstanceData.ContainsKey("iDTM.FDI.DeviceSettings.Persistency"));
                Assert.True(dataset.InstanceData.ContainsKey("iDTM.FDI.DeviceSettings.Persistence"));
                Dtm.Release(deviceModel);
            }
        }
    }
}
