/*
 * Checks an edit context made by the GUI service container's factory. Values written through it
 * stay in the context, raise Changed and set HasChanges, and are held apart from the device model
 * under it (DeviceAccess.DeviceModel) until commit pushes them there; revert drops them. Read and
 * Write go through the FDI device-model Begin/End calls on one tag and assert a Good status, so
 * each test can compare the context's view with the underlying data.
 */
using System;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Xunit;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// Parametrization: the edit context a parametrization function works in (made by GuiServiceContainer's edit-context
    /// factory, as the function makes it) reads and writes the device model's parameters through the DTM's UI messages,
    /// and Apply (commit) hands the changes to the DTM's data.
    /// </summary>
    public sealed class ParametrizationTests
    {
        /// <summary>
        /// The one node both tests read and write; the same path is used on the edit context and on
        /// the underlying model so their values can be compared.
        /// </summary>
        private const string Tag = "/ParameterSet/tag";

        private static object Read(IDeviceModel deviceModel)
        {
            var read = new FdiList<ReadSpecifier>(new[] { new ReadSpecifier(new NodeSpecifier(Tag, false), AttributeType.Value, null) });
            // BeginRead is ended at once with EndRead, so the read finishes before the method goes
            // on; Assert.Single demands exactly one result for the one specifier.
            var result = Assert.Single(deviceModel.EndRead(deviceModel.BeginRead(read, false, 0, null, null)));
            Assert.Equal(StatusCode.Good, result.StatusCode);
            // Unwraps the value held inside the result's Value so callers compare plain objects
            // such as strings.
            return result.Value.Value;
        }

        /// <summary>Opens a function and makes its edit context as a parametrization function does.</summary>
        private static EditContext NewEditContext(DtmHost host)
        {
            IServiceContainer ioc = null;
            // The hook captures the container the opened function builds, so that same instance
            // can be asked for the factory afterwards; ioc stays null if the hook never runs.
            GuiTestEnvironment.GetIoC = function => ioc = GuiServiceContainer.CreateNew();
            var viewModel = UiFunctionTests.OpenAndInitialize(host, 1, Guid.NewGuid(), out _);
            // The factory registered under the name "Factory" is called with the opened function's
            // instance and null as its edit-context argument.
            return ioc.GetInstance<Func<DtmFunctionInstanceInfo, EditContext, EditContext>>("Factory")(viewModel.Instance, null);
        }

        private static void Write(IDeviceModel deviceModel, string value)
        {
            var write = new FdiList<WriteSpecifier>(new[] { new WriteSpecifier(new NodeSpecifier(Tag, false), new StringValue(value), null) });
            // EndWrite is called at once on the write; its single result must report Good through
            // ResultCode.
            var written = Assert.Single(deviceModel.EndWrite(deviceModel.BeginWrite(write, false, null, null)));
            Assert.Equal(StatusCode.Good, written.ResultCode);
        }

        [Fact]
        public void ParameterWrittenInTheEditContextReachesTheDtmOnApply()
        {
            using (var host = new DtmHost())
            {
                var editContext = NewEditContext(host);
                // Counts Changed raisings so the test can check that one write raises exactly one
                // event.
                var changes = 0;
                editContext.Changed += (sender, args) => changes++;
                // The edit context itself serves as a device model; writes through it are kept
                // apart from editContext.DeviceAccess.DeviceModel.
                IDeviceModel deviceModel = editContext;
                var before = Read(editContext.DeviceAccess.DeviceModel);

                Write(deviceModel, "TT-201");

                Assert.True(editContext.HasChanges);
                Assert.Equal(1, changes);
                Assert.Equal("TT-201", Read(deviceModel));
                // Not applied yet: the DTM's data still holds the former value.
                Assert.Equal(before, Read(editContext.DeviceAccess.DeviceModel));
                // Guards the test's premise: if the stored tag already held TT-201, the
                // comparisons above could not tell pending from applied data.
                Assert.NotEqual("TT-201", before);

                // Commit runs to completion through Begin/End with no callback or state;
                // afterwards HasChanges must be cleared and the underlying model must hold the
                // written value.
                editContext.EndCommit(editContext.BeginCommit(null, null));

                Assert.False(editContext.HasChanges);
                Assert.Equal("TT-201", Read(editContext.DeviceAccess.DeviceModel));
            }
        }

        [Fact]
        public void RevertDropsTheEditContextsChanges()
        {
            using (var host = new DtmHost())
            {
                var editContext = NewEditContext(host);
                IDeviceModel deviceModel = editContext;
                var before = Read(deviceModel);
                Write(deviceModel, "TT-202");

                // Revert must restore both views: the context reads the earlier value again, and
                // the underlying model never received the write.
                editContext.EndRevert(editContext.BeginRevert(null, null));

                Assert.False(editContext.HasChanges);
                Assert.Equal(before, Read(deviceModel));
                Assert.Equal(before, Read(editContext.DeviceAccess.DeviceModel));
            }
        }
    }
}
