/*
 * Relays device status changes from the DTM online operations to the GUI status bar.
 * StartObservation subscribes the handler to DeviceStatusChanged, and each event turns the status
 * flag into a health value and sends it through the notification controller. StopObservation
 * removes the handler.
 */
using ZenbeFen.DtmAdapter.Managers.FunctionManagement.Extensions;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal sealed class DeviceHealthController : DtmAdapterServiceComponent
    {
        /// <summary>
        /// Held lazily, so the notification controller is resolved on first use, at the first
        /// status change, not at construction.
        /// </summary>
        private readonly System.Lazy<IGuiNotificationController> _GuiNotificationController;

        public DeviceHealthController(
            [Inject]IDtmAdapterEnvironment env,
            [Inject]System.Lazy<IGuiNotificationController> guiNotificationController) :
            base(env)
        {
            _GuiNotificationController = guiNotificationController;
        }
        private IGuiNotificationController GuiNotificationController =>
            _GuiNotificationController.Value;

        public void StartObservation()
        {
            // Calling this twice adds the handler twice, so each change would post two updates.
            Env.DtmMain.OnlineOperations.DeviceStatusChanged +=
                OnDeviceStatusChanged;
        }

        public void StopObservation()
        {
            Env.DtmMain.OnlineOperations.DeviceStatusChanged -=
                OnDeviceStatusChanged;
        }

        private void OnDeviceStatusChanged(System.Guid dtmsystemtag, DeviceStatus newdevicestatus)
        {
            // A null status gives a null flag through ?., and that null is passed on to the
            // conversion.
            var deviceHealth = (newdevicestatus?.StatusFlag).ToDeviceHealth();
            GuiNotificationController.SendStatusBarUpdate(deviceHealth);
        }
    }
}
