/*
 * One trace entry made of an event type, a classification string and message text.
 */
using Fdi.Frame;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Trace
    {
        public TraceEventTypes EventType { get; set; }

        public string Classification { get; set; }

        public string Message { get; set; }
    }
}
