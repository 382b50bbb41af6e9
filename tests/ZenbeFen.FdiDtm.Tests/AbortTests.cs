/*
 * Tests that an instance whose parent channel drops its connection goes offline with the abort
 * cause, then reconnects. It goes online, opens a connection monitor on the CommunicationManager
 * under the instance's proxy, aborts the channel, and polls the monitor's state. It then polls
 * until a second connect request has reconnected the instance.
 */
using Fdt.Dtm.CommonComponent.Contract;
using Xunit;
using ZenbeFen.FdiDtm.CommunicationManagement;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>The DTM instance when the parent channel drops its connection (the communication DTM's abort).</summary>
    public sealed class AbortTests
    {
        [Fact]
        public void Aborted_connection_leaves_the_dtm_offline_with_the_cause_until_it_reconnects()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                // The proxy's inner controller is a CommunicationManager, which holds the
                // connection monitor and the online state.
                var manager = (CommunicationManager)((FdtLayer.CommunicationControllerProxy)deviceModel.CommunicationController).CommunicationController;
                Dtm.GoOnline(deviceModel, component);
                // The monitor is opened after going online so that it sees the change to offline.
                var monitor = manager.OpenDeviceConnectionMonitor();

                component.Channel.Abort("cable pulled");

                IDeviceConnectionState offline = null;
                // The lambda saves the state whose offline reason first shows the abort.
                Assert.True(Dtm.WaitFor(() => (offline = monitor.State).OfflineReason?.ReasonType == OfflineReasonType.ConnectionAborted));
                // The abort text reaches the state's exception message.
                Assert.Contains("cable pulled", Assert.IsType<Fdt.FdtConnectionAbortedException>(((DeviceConnectionState)offline).ConnectionException).Message);
                // Two connect requests show that the instance reconnected by itself after the
                // abort.
                Assert.True(Dtm.WaitFor(() => component.Channel.ConnectRequests.Count == 2 && component.Channel.IsConnected && manager.IsOnline));
                manager.CloseDeviceConnectionMonitor(monitor);
                Dtm.Release(deviceModel);
            }
        }
    }
}
