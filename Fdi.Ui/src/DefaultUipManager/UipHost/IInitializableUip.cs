/*
 * Initializes a UIP asynchronously with country, culture, trace level and system label, plus a
 * callback for close requests.
 */
using System;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using System.Threading.Tasks;
using System.Globalization;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
	public interface IInitializableUip
	{
		Task Init(IDtmUiFunction uip, RegionInfo currentCountry, CultureInfo currentCulture, TraceEventTypes initialTraceLevel, String systemLabel, Action onUipCloseRequest);

	}
}
