using System;

namespace Fdi.Ui
{
    /// <summary>
    /// Represents the base interface for any type of user interface window defined for this environment
    /// </summary>
	public interface IDeviceWindowBase
	{
        /// <summary>
        /// Text for the application title bar.
        /// </summary>
        string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Text for the tool-tip associated to an icon object.
        /// </summary>
        object ToolTip
        {
            get;
            set;
        }

		/// <summary>
		/// Activates a window.
		/// </summary>
		bool Activate();

        /// <summary>
        /// Begins an asynchronous call to Close the device window.
        /// </summary>
        /// <param name="callback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous call.</returns>
        IAsyncResult BeginClose(AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the asynchronous call to Close a device window
        /// </summary>
        /// <param name="asyncResult">The object with the result of the close operation.</param>
        void EndClose(IAsyncResult asyncResult);

        /// <summary>
        /// Notifies the application the window is closed.
        /// </summary>
		event EventHandler Closed;
	}
}
