/*
 * Accepts trace events and discards them: both TraceEvent overloads have empty bodies, so nothing
 * is recorded.
 */
using Fdt;
using Fdt.Dtm;
using Fdt.Frame;
using Fdt.Communication;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal sealed class FrameTraceStub : ITrace
    {
        public void TraceEvent(TraceEventType eventType, string classification, string message, params ISerializable[] data)
        {
        }

        public void TraceEvent(TraceEventType eventType, string classification, string message)
        {
        }
    }
}
