using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui;
using Fdt;
using Xunit;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.FdiDeviceModel;
using ZenbeFen.FdiDtm.Tests;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// A UIP window the UI engine reports through the DTM's device window factory reaches the DTM as a UIP processing
    /// message (opened, not online for an offline UIP; the DTM opens the UIP's function), and the function whose engine
    /// has it open may not close. After the DTM, the factory hands the window to the UI engine's own window factory,
    /// which queues it on a WPF dispatcher (Mono's Dispatcher.BeginInvoke(Delegate, ...) is not implemented): that step
    /// never completes here, so the test waits for the DTM's answer, not for the factory's End, and the window's
    /// closing (queued behind it) cannot follow.
    /// </summary>
    public sealed class UipWindowTests
    {
        private sealed class UipWindow : IRemoteUipWindow, IUipInfo
        {
            public IUipInfo UipInfo => this;
            public bool IsModal => false;
            public IntPtr WindowHandle => IntPtr.Zero;
            public Fdi.InvokeId InvokeId { get; } = new Fdi.InvokeId();
            public Guid FunctionId { get; } = Guid.NewGuid();
            public Context Context => Context.Offline;
            public string Title => "Trend";
            public TraceEventTypes TraceLevel { get; set; }
            public IDeviceAccess DeviceAccess => null;
            public ServiceHost UipServiceHost => null;
            public Process UipHostProcess => null;
            public UipStatus Status => default(UipStatus);
            public event EventHandler StatusChanged;
            public event EventHandler UipCrashed;
            public Fdi.Ui.DefaultUipManager.IUipServiceCallbackContract UipServiceCallbackProxy => null;
        }

        [Fact]
        public void UipWindowReachesTheDtmAndKeepsItsFunctionOpen()
        {
            using (var host = new DtmHost())
            {
                IServiceContainer ioc = null;
                GuiTestEnvironment.GetIoC = function => ioc = GuiServiceContainer.CreateNew();
                UiFunctionTests.OpenAndInitialize(host, 1, Guid.NewGuid(), out var function);
                var windowFactory = ioc.GetInstance<IDeviceWindowFactory>();
                var uipWindow = new UipWindow();
                // The UI engine asks the DTM for the UIP before it starts it (UipManagerClientSite).
                host.AddUip(uipWindow.FunctionId, "Trend");
                Dtm.Send<FdiUipInfo>(host.DeviceModel, new FdiDeviceModelGetUipInfoRequestMessage(uipWindow.FunctionId, "Trend", null, false));

                windowFactory.BeginUipWindowOpened(uipWindow, null, null);
                UipProcessingRequestMessage opened = null;
                Dtm.WaitFor(() => (opened = host.Requests.OfType<UipProcessingRequestMessage>().SingleOrDefault()) != null);
                Assert.NotNull(opened);
                Assert.Equal((uipWindow.FunctionId, UiEngineWindowType.UipWindow, UiEngineWindowAction.Opened, false),
                    (opened.UipId, opened.WindowType, opened.WindowAction, opened.IsOnline));
                Assert.Throws<FdtCannotCloseUiException>(() => function.EndClose(function.BeginClose(null, null)));
            }
        }
    }
}
