using Fdi.Dtm;
using Fdi.Frame;

namespace Fdi.Frame
{
    /// <summary>
    /// Interface to support the tracing facility of the HOST.
    /// </summary>
    public interface ITrace
    {
        /// <summary>
        /// Traces data.
        /// </summary>
        /// /// <param name="eventType">The type of the entity that raised the trace call.</param>
        /// <param name="classification">
        /// A classification text to be able to relate the trace to a <see cref="Source"/> which
        /// raised the trace call. Typically contains the DTM name or a constant name for the Host itself.
        /// </param>
        /// <param name="message">A string to specify which data are traced.</param>
        /// <param name="data">The data to trace.</param>
        void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data);

        /// <summary>
        /// Traces event as text.
        /// </summary>
        /// <param name="eventType">The type of the entity that raised the trace call.</param>
        /// <param name="classification">
        /// A classification text to be able to relate the trace to a <see cref="Source"/> which
        /// raised the trace call. Typically contains the DTM name or a constant name for the Host itself.
        /// </param>
        /// <param name="message">The text to trace.</param>
        void TraceEvent(TraceEventTypes eventType, string classification, string message);
    }
}
