using System;
using System.Linq;
using System.Threading;
using Fdi.Ui;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Xunit;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// An EDD window the FDI UI engine (019) asks for: the DTM's device window factory turns it into a dynamic window
    /// function of the DTM, which the frame is asked to open, and hands the engine the window of the function opened
    /// for it (or the failure to open it).
    /// </summary>
    public sealed class EddWindowTests
    {
        [Fact]
        public void EddWindowBecomesADynamicWindowFunctionOpenedThroughTheFrame()
        {
            using (var host = new DtmHost())
            {
                IServiceContainer ioc = null;
                GuiTestEnvironment.GetIoC = function => ioc = GuiServiceContainer.CreateNew();
                var viewModel = UiFunctionTests.OpenAndInitialize(host, 1, Guid.NewGuid(), out _);
                var editContext = ioc.GetInstance<Func<DtmFunctionInstanceInfo, EditContext, EditContext>>("Factory")(viewModel.Instance, null);

                // The window factory the UI engine gets from the function (the engine's client site).
                var windowFactory = ioc.GetInstance<IDeviceWindowFactory>();
                var asyncResult = windowFactory.BeginCreateEddWindow("/MenuDisplayRoot/device_setup/UID", "Device setup", "Setup of the device",
                    editContext, null, null, null);

                Assert.True(SpinWait.SpinUntil(() => host.OpenRequests.Count > 0, TimeSpan.FromSeconds(20)), "The frame was not asked to open a function.");
                var uiFunction = Assert.Single(host.OpenRequests);
                Assert.InRange(uiFunction.FunctionId, 1000, 1100);
                Assert.Equal("Device setup", uiFunction.Label);
                // The function class the frame opens for it: the dynamic window (a WPF window, not created here).
                Assert.Contains(typeof(DtmDynamicFunctionWindowViewModel).GetCustomAttributes(typeof(DtmUserInterfaceFunctionAttribute), false)
                    .Cast<DtmUserInterfaceFunctionAttribute>(), attribute => attribute.FunctionId == uiFunction.FunctionId);

                // The opened function takes the window over from the window manager and hands the engine its window.
                var window = DeviceWindowManager.GetInstance(viewModel.DtmStateInformation.DtmInstanceId).PopWindow(uiFunction.FunctionId);
                Assert.Equal(UiEngineWindowType.Window, window.WindowType);
                Assert.Same(editContext, window.ParentEditContext);
                Assert.False(asyncResult.IsCompleted);
                window.SetHostWindow(new InvalidOperationException("The window could not be shown."));

                var failure = Assert.Throws<InvalidOperationException>(() => windowFactory.EndCreateEddWindow(asyncResult));
                Assert.Equal("The window could not be shown.", failure.Message);
            }
        }
    }
}
