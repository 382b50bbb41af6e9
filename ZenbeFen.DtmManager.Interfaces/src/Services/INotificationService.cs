/*
 * Sends status messages singly or in batches and registers an update callback that takes an
 * object.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface INotificationService
    {
        void SendStatusMessage(StatusMessage message);

        void SendStatusMessages(IEnumerable<StatusMessage> messages);

        void SubscribeStatusMessages(System.Action<object> updateAction);
    }
}
