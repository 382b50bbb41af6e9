// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI): data-change
// subscriptions (what to monitor, the ids the engine gives, the notifications it sends to a callback).
using System.Collections.Generic;

namespace Fdi.DeviceModelServices.Managed
{
    public enum AttributeType
    {
        Value,
    }

    /// <summary>One item to monitor: a node of the device model and the attribute of it.</summary>
    public class MonitoredItemSpecifier
    {
        public MonitoredItemSpecifier(string node, AttributeType attribute)
        {
            Node = node;
            Attribute = attribute;
        }

        public string Node { get; }

        public AttributeType Attribute { get; }
    }

    public class SubscriptionId
    {
    }

    public class MonitoredItemId
    {
    }

    /// <summary>The engine's answer for one subscribed item.</summary>
    public class SubscribeResult
    {
        public SubscribeResult(MonitoredItemId monitoredItemId)
        {
            MonitoredItemId = monitoredItemId;
        }

        public MonitoredItemId MonitoredItemId { get; }
    }

    /// <summary>A changed value of a monitored item and its status.</summary>
    public class ChangeNotificationData
    {
        public ChangeNotificationData(Value value, StatusCode statusCode)
        {
            Value = value;
            StatusCode = statusCode;
        }

        public Value Value { get; }

        public StatusCode StatusCode { get; }
    }

    public interface IDataChangeCallback
    {
        void OnDataChanged(SubscriptionId subscriptionId, IEnumerable<ChangeNotificationData> values);
    }
}
