using Fdi.DeviceAccess;
using System;

namespace Fdi.Ui
{
    /// <summary>
    /// When the user creates a new edit window, the EDD Window Manager creates a context object to be associated with the EDD Model.
    /// This context object has methods that allow the UI to retrieve and optionally modify the Command Set, which the user interface has loaded from a device.
    /// The context also provides a method to reload the Command Set, and also provides the EDD User Interface Package a way to invoke a method in the Command Set.
    /// This context object is available through the EDD Model.  
    /// </summary>
	public interface IEditContext
    {
        /// <summary>
        /// Operations to read/write multiple variables, multiple indexes, to execute a method and to read multiple menus
        /// </summary>
        IAccessControl AccessControl { get; }

        /// <summary>
        /// Gets the device model of this EDD UI window.
        /// </summary>
        IDeviceModel DeviceModel { get; }

        /// <summary>
        /// Call Save on EDD; used for methods that have a separate begin and end, to signal end of the method.
        /// </summary>
        void InvokeAction(NodeSpecifier node, IPendingAction pendingAction);

        /// <summary>
        /// Initiates an asynchronous call to send EDD changes to the device.
        /// </summary>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="state">Status of the async operation</param>
        /// <returns>An IAsyncResult that represents the asynchronous operation.</returns>
        IAsyncResult BeginCommit(AsyncCallback asyncCallback, object state);

        /// <summary>
        /// Completes the asynchronous call to send changes to the device.
        /// </summary>
        /// <param name="asyncResult">The object with the result of the asynchronous operation.</param>
        void EndCommit(IAsyncResult asyncResult);

        /// <summary>
        /// Method for EDD application to notify the context when UI has exited.
        /// </summary>
        void UiClosed();
    }
}
