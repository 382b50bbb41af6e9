using System;
using System.Diagnostics;
using System.ServiceModel;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui;
using Fdt;
using Xunit;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// A function whose UI engine has a UIP window open (reported through the DTM's device window factory) may not
    /// close: the frame's close is refused until the UIP window has closed.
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

        private static void Run(Func<AsyncCallback, IAsyncResult> begin, Action<IAsyncResult> end)
        {
            try
            {
                end(begin(null));
            }
            catch (Exception)
            {
                // The UI engine's own window handling (Win32 owner windows) does not run here.
            }
        }

        [Fact]
        public void FunctionWithAnOpenUipWindowRefusesToClose()
        {
            using (var host = new DtmHost())
            {
                IServiceContainer ioc = null;
                GuiTestEnvironment.GetIoC = function => ioc = GuiServiceContainer.CreateNew();
                UiFunctionTests.OpenAndInitialize(host, 1, Guid.NewGuid(), out var function);
                var windowFactory = ioc.GetInstance<IDeviceWindowFactory>();
                var uipWindow = new UipWindow();

                Run(callback => windowFactory.BeginUipWindowOpened(uipWindow, callback, null), windowFactory.EndUipWindowOpened);
                Assert.Throws<FdtCannotCloseUiException>(() => function.EndClose(function.BeginClose(null, null)));

                Run(callback => windowFactory.BeginUipWindowClosed(uipWindow, callback, null), windowFactory.EndUipWindowClosed);
                function.EndClose(function.BeginClose(null, null));
            }
        }
    }
}
