using System.Linq;
using Fdi.Frame;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// The trace implementation of an UIP.
    /// </summary>
    public class UipTrace : ITrace
    {
        /// <summary>
        /// Every trace call is forwarded through this proxy, so nothing is written locally.
        /// </summary>
        private readonly IUipServiceContract _uipServiceProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="UipTrace" /> class.
        /// </summary>
        /// <param name="uipServiceProxy"><see cref="IUipServiceContract"/>.</param>
        public UipTrace(IUipServiceContract uipServiceProxy)
        {
            _uipServiceProxy = uipServiceProxy;
        }

        /// <summary>
        /// Traces an information.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <param name="classification">The classification of the event.</param>
        /// <param name="message">The message of the event.</param>
        /// <param name="data">The additional data to log.</param>
        public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data)
        {
            // Stays null when no data array is passed, and the null is forwarded unchanged rather
            // than sent as an empty array.
            string[] dataString = null;
            if (data != null)
            {
                // Data items are turned into strings before the call goes to the service; a null
                // element is forwarded as a null string.
                dataString = data.Select(d => d != null ? d.ToString() : null).ToArray();
            }

            _uipServiceProxy.TraceData(eventType, classification, message, dataString);
        }

        /// <summary>
        /// Traces an information.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <param name="classification">The classification of the event.</param>
        /// <param name="message">The message of the event.</param>
        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            _uipServiceProxy.TraceEvent(eventType, classification, message);
        }
    }
}
