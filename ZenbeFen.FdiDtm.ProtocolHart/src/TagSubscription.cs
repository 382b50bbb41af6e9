/*
 * Subscribes to the device tag value in the online edit context and keeps the latest good value in
 * Tag. The subscription framework reads EditContext and ItemsToSubscribe to set up monitoring,
 * then calls OnDataChanged. Each good string update replaces Tag and then invokes the callback
 * given at construction with this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdi.DeviceModelServices.Managed;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.ProtocolHart
{
    [Obsolete("To be used by HART NetworkData interface to provide device tag; otherwise shall be removed.")]
    internal sealed class TagSubscription: SubscriptionHandler
    {
        private const string DeviceTagNode = "/ParameterSet/tag";

        private readonly Action<TagSubscription> _TagChanged;
        
        public string Tag { get; private set; }

        internal override EditContext EditContext => EditContext.OnlineRoot;

        internal override List<MonitoredItemSpecifier> ItemsToSubscribe =>
            new List<MonitoredItemSpecifier>
            {
                new MonitoredItemSpecifier(DeviceTagNode, AttributeType.Value)
            };

        public TagSubscription(Action<TagSubscription> tagChanged)
        {
            _TagChanged = tagChanged;

            // Tag starts empty so readers see an empty string, not null, until the first good
            // update arrives.
            Tag = string.Empty;
        }

        public override void OnDataChanged(
            SubscriptionId subscriptionId, 
            IEnumerable<ChangeNotificationData> values
            )
        {
            // Only the first notification is used; any further values in the same batch are
            // ignored.
            var valueChange = values.FirstOrDefault();

            if (valueChange == null)
            {
                throw new ArgumentException("Expected exactly one value");
            }

            // Notifications with any other status leave Tag unchanged and skip the callback.
            if (valueChange.StatusCode == StatusCode.Good)
            {
                if (!(valueChange.Value is StringValue tagValue))
                {
                    throw new ArgumentException("Expected StringValue");
                }

                Tag = tagValue.GetValue();

                // The callback is called for a subscribed item only if the limit value has been satisfied 
                // and the subscription cycle expired. 
                _TagChanged(this); 
            }
        }
    }
}
