/*
 * Holds audit trail notifications together with a description and an online flag.
 */
using Fdi.Frame.AuditTrail;

namespace Fdi.Ui.Web.Backend.Models
{
	public class AuditTrail
	{
		public FdiList<AuditTrailNotification> AuditTrailNotifications { get; set; }
		public string Description { get; set; }
		public bool IsOnlineNotification { get; set; }
	}
}
