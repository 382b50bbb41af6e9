/*
 * Notification payload with a description, an online flag and a list of audit trail notifications
 * that may be absent.
 */
using Fdi.Frame.AuditTrail;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Notification
    {
        /// <summary>
        ///     List of audit trail notifications.
        /// </summary>
        public FdiList<AuditTrailNotification> AuditTrailNotifications { get; set; }

        public string Description { get; set; }

        public bool IsOnlineNotification { get; set; }
    }
}
