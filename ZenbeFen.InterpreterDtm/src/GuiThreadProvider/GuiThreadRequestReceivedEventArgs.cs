/*
 * Event data for a received GUI-thread request, carrying its invoke identifier, which is fixed at
 * construction.
 */
using System;

namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    internal class GuiThreadRequestReceivedEventArgs : EventArgs
    {
        public GuiThreadRequestReceivedEventArgs( string invokeId )
        {
            InvokeId = invokeId;
        }

        public string InvokeId { get; }
    }
}
