/*
 * Publishes status messages through a mediator owned by this instance under one fixed message
 * name. A batch is sent one message at a time, in enumeration order.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.DtmManager.Environment.Mediators;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class NotificationService :INotificationService
    {
        private readonly Mediator _Mediator = new Mediator();
        private const string NotificationServiceMessageName = "NotificationService";

        public void SendStatusMessage(StatusMessage message)
        {
            _Mediator.Notify(NotificationServiceMessageName, message);
        }

        public void SendStatusMessages(IEnumerable<StatusMessage> messages)
        {
            foreach (var message in messages)
            {
                SendStatusMessage(message);
            }
        }

        public void SubscribeStatusMessages(Action<object> updateAction)
        {
            // The handler is registered under the same name that SendStatusMessage notifies, so it
            // receives each status message passed as an object.
            _Mediator.Subscribe(updateAction, NotificationServiceMessageName, true);
        }
    }
}
