using System;

namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    /// <summary>
    /// This interface represents receiver for GUI thread
    /// </summary>
    internal interface IGuiThreadRequestReceiver
    {
        /// <summary>
        /// Start to receiver call information from container
        /// </summary>
        /// <param name="clientIdentifier">Container identifier</param>
        void StartReceiver(string clientIdentifier);

        /// <summary>
        /// Occurs when send data form GUI thread
        /// </summary>
        event EventHandler<GuiThreadRequestReceivedEventArgs> GuiThreadRequestReceived;

        /// <summary>
        /// Occurs when client from DTM container was stopped
        /// </summary>
        event EventHandler ClientStopped;
    }
}
