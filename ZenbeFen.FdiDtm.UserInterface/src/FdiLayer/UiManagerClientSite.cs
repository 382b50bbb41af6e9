/*
 * Client site handed to the device UI manager. It exposes the injected window factory and UIP
 * manager, and turns status-bar updates into verbose trace entries rather than displaying them.
 * The trace is read once from the frame in the constructor.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui;


namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    using ZenbeFen.Infrastructure.LightInject;

    internal class UiManagerClientSite : IDeviceInstanceUiManagerClientSite
    {
        public UiManagerClientSite(  [Inject] IDeviceWindowFactory deviceWindowFactory
                                   , [Inject] IUipManager uipManager
                                   , [Inject] IFdiFrame fdiFrame )
        {
            WindowManager = deviceWindowFactory;
            UipManager = uipManager;
            Trace = fdiFrame.Trace;
        }

	    public IDeviceWindowFactory WindowManager { get; private set; }

	    public IUipManager UipManager { get; private set; }
        
        public ITrace Trace { get; private set; }

        public void ShowStatus(Fdi.Ui.StatusCode statusCode, params string[] arguments)
        {
            // With no trace object the status update is dropped without error.
            Trace?.TraceData(TraceEventTypes.Verbose, "UiManagerClientSite", $"OnStatusBarUpdate: {statusCode}", arguments);
        }

        public void ShowStatus(string statusString)
        {
            Trace?.TraceData(TraceEventTypes.Verbose, "UiManagerClientSite", $"OnStatusBarUpdate: {statusString}");
        }
    }
}
