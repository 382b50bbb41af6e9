using System.Collections.Generic;
using Fdi.Frame;

namespace Fdi.Ui.Tests;

/// <summary>
/// Trace service of the host: keeps the messages the UI engine writes.
/// </summary>
internal sealed class RecordingTrace : ITrace
{
    public List<string> Errors { get; } = new List<string>();

    public List<string> All { get; } = new List<string>();

    public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data) => TraceEvent(eventType, classification, message);

    public void TraceEvent(TraceEventTypes eventType, string classification, string message)
    {
        All.Add(message);
        if (eventType <= TraceEventTypes.Error)
        {
            Errors.Add(message);
        }
    }
}
