/*
 * Time units for reports; MINUTES and HOURS implicitly take 1 and 2.
 */
using ZenbeFen.FdiDtm.Core.Monads;

namespace ZenbeFen.FdiDtm.ReportManagement
{
	public enum TimeScale
	{
		SECONDS = 0,
		MINUTES,
		HOURS
	}
}
