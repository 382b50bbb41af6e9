using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Provides direct data transfer to a device.
    /// </summary>
    public interface IDirectAccess
    {
        /// <summary>
        /// Begins the direct access session.
        /// </summary>
        IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the start of the direct access session.
        /// </summary>
        void EndInitDirectAccess(IAsyncResult asyncResult);

        /// <summary>
        /// Begins transferring data.
        /// </summary>
        IAsyncResult BeginTransfer(string sendData, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes a transfer and returns the received data.
        /// </summary>
        string EndTransfer(IAsyncResult asyncResult);

        /// <summary>
        /// Begins ending the direct access session.
        /// </summary>
        IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the end of the direct access session.
        /// </summary>
        void EndExitDirectAccess(IAsyncResult asyncResult);
    }
}
