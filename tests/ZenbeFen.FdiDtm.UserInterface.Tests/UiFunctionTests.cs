using System;
using System.Linq;
using System.Threading;
using Fdt.Deployment;
using Fdt.Dtm.Functions;
using Xunit;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// The user interface functions of the DTM as a frame opens them: the FDT user-interface function object finds the
    /// class by its [DtmUserInterfaceFunction] attribute, the view model builds its services from GuiServiceContainer and
    /// initializes from the DTM's initialize event, which the DTM sends when the function registers.
    /// </summary>
    public sealed class UiFunctionTests
    {
        /// <summary>Opens a function and waits until its view model has initialized (the frame shows its control).</summary>
        internal static GuiFunctionViewModel OpenAndInitialize(DtmHost host, int functionId, Guid invokeId, out Fdt.Dtm.CommonComponent.UserInterface.UserInterfaceFunction function)
        {
            var initialized = new ManualResetEventSlim();
            GuiFunctionViewModel viewModel = null;
            GuiTestEnvironment.FunctionInitialized = initializedViewModel =>
            {
                viewModel = initializedViewModel;
                initialized.Set();
            };

            function = host.Open(functionId, invokeId);
            function.ControlLoaded();
            Assert.True(initialized.Wait(TimeSpan.FromSeconds(20)), "The function did not initialize.");
            return viewModel;
        }

        [Fact]
        public void AboutOpensItsViewModelFromTheDtmsInitializeEvent()
        {
            using (var host = new DtmHost())
            {
                var invokeId = Guid.NewGuid();
                var viewModel = OpenAndInitialize(host, 1, invokeId, out var function);

                var about = Assert.IsType<DtmAboutFunctionViewModel>(viewModel);
                Assert.Same(about, function.UserInterfaceFunctionInstance);
                Assert.Equal(UiControlType.DocumentTarget, function.ControlType);
                Assert.Equal(invokeId, about.Instance.InstanceId);
                Assert.Equal(1, about.Instance.Function.Id);
                Assert.Equal("Test Transmitter", about.DeviceTypeName);
                Assert.False(string.IsNullOrEmpty(about.LabelDeviceTypeInformation));
                Assert.False(string.IsNullOrEmpty(about.DtmPlatformVersion));
                // The function offers the frame its close action.
                Assert.Contains(function.StandardActionItems, action => action.ActionId == StandardActionId.OnClose && action.Enabled);

                function.EndClose(function.BeginClose(null, null));
                Assert.True(about.IsClosed);
            }
        }
    }
}
