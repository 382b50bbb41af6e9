/*
 * Holds integer attribute constants for DD items; HandlingRead is 1.
 */
using Fdt.Frame.AuditTrail;

namespace ZenbeFen.FdiDtm.ReportManagement
{
	public static class DDItemAttributes
	{
		public const int HandlingRead = 1;
	}
}
