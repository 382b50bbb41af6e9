/*
 * Base for objects that hold one data-change subscription. Subclasses name the edit context and
 * the items to monitor, and handle change notifications.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Collections.Generic;
    using System.Linq;
    using Fdi.DeviceModelServices.Managed;

    internal abstract class SubscriptionHandler : IDataChangeCallback
    {
        internal SubscriptionId SubscriptionId { get; set; }

        internal IEnumerable<SubscribeResult> SubscriptionResults { get; set; }

        internal abstract EditContext EditContext { get; }

        internal abstract List<MonitoredItemSpecifier> ItemsToSubscribe { get; }

        public abstract void OnDataChanged(SubscriptionId subscriptionId, IEnumerable<ChangeNotificationData> values);

        /// <summary>
        /// Needs SubscriptionResults to be set; yields the monitored item ids in result order.
        /// </summary>
        public static implicit operator List<MonitoredItemId>(SubscriptionHandler handler)
        {
            return handler.SubscriptionResults.Select(itemId => itemId.MonitoredItemId).ToList();
        }
    }
}
