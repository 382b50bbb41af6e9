/*
 * Tracing interface whose TraceData accepts params object[], unlike the contract's string[]
 * version.
 */
using Fdi.Frame;
using System.ServiceModel;

namespace Fdi.Ui.DefaultUipManager
{
	public interface IUipTrace
	{
		void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data);

		void TraceEvent(TraceEventTypes eventType, string classification, string message);
	}
}
