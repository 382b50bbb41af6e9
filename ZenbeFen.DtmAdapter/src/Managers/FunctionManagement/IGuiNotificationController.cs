/*
 * Sends status and progress updates to GUI clients. HasClients tells whether any client is there
 * to receive them.
 */
namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    using Fdt.Dtm;

    using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;

    internal interface IGuiNotificationController
    {
        void SendCommunicationProgress();

        /// <summary>
        /// Two overloads send either a connection state or a device health to the status bar.
        /// </summary>
        void SendStatusBarUpdate(DtmConnectionState dtmConnectionState);

        void SendStatusBarUpdate(ZenbeFen.DtmAdapter.Managers.FunctionManagement.DeviceHealth deviceHealth);

        void SendDtmSystemGuiLabelUpdate(string dtmSystemGuiLabel);

        void SendDtmEventMessage(
            DtmEventMessage message);

        bool HasClients();
    }
}
