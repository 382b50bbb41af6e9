using Fdi.Frame;
namespace Fdi.Ui
{
	/// <summary>Provides services to a device instance UI manager, such as obtaining a window manager object and showing device status information</summary>
    /// <remarks>This interface is implemented by any bootstrapper of the FDI User Interface environment.
    /// In the single user interface case, one single concrete class should implement this interface.
    /// In the multiple user interface instances case, this interface is associated with the Edit DD model</remarks>
	public interface IDeviceInstanceUiManagerClientSite
    {
        /// <summary>
        /// Gets the user interface window manager
        /// </summary>
        IDeviceWindowFactory WindowManager { get; }
        
        /// <summary>
        /// Gets the UIP manager client
        /// </summary>
        IUipManager UipManager { get; }

        /// <summary>
        /// Gets the TRACE service of the device
        /// </summary>
        ITrace Trace { get; }

        /// <summary>
        /// Notification that the Device status has changed 
        /// </summary>
        /// <param name="statusCode">The new device status</param>
        /// <param name="arguments">Additional arguments for formatting the status code</param>
        /// <remarks>This method is not synchronous, blocking, because it does not expect a response immediately.</remarks>
        void ShowStatus(StatusCode statusCode, params string[] arguments);

        /// <summary>
        /// Notification that the Device status has changed 
        /// </summary>
        /// <param name="statusText">The status text</param>
        /// <remarks>This method is not synchronous, blocking, because it does not expect a response immediately.</remarks>
        void ShowStatus(string statusText);
	}
}
