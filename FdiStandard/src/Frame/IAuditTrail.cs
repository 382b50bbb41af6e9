using Fdi.Frame.AuditTrail;

namespace Fdi.Frame
{
    /// <summary>
    /// Interface to support the audit trail of the HOST.
    /// </summary>
	public interface IAuditTrail
	{
		/// <summary>
        /// Traces a list of audit trail items.
		/// </summary>
        /// <param name="auditTrailNotifications">A list of items which shall be traced by the Host to the audit trail.</param>
        /// <param name="description">A localized description of what has been changed (for informational purpose only).
        /// E.g., the parameter label, error message, warning message etc.</param>
        /// <param name="isOnlineNotification">Indicates that the notification is at change of a online parameter.</param>
		void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
	}
}
