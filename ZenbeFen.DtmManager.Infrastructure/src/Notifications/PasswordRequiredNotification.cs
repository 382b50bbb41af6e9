/*
 * Adds a settable SecureString password to a BaseNotification.
 */
using System.Security;
using ZenbeFen.DtmManager.Interfaces.Services;


namespace ZenbeFen.DtmManager.Infrastructure.Notifications
{
    public class PasswordRequiredNotification : BaseNotification
    {
        public SecureString Password { get; set; }

    }
}
