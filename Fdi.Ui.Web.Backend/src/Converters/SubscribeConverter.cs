/*
 * Deserializes a Subscribe request: a subscription id, a list of monitored items to add, and a
 * flag asking for inner error info. Each monitored item is assembled from the shared BaseConverter
 * readers for node, attribute and index range. The handle and sampling interval are read locally.
 * Items are added to an FdiList in input order. Writing is not supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Fdi.Ui.Web.Backend.Extensions.Json;
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class SubscribeConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(Subscribe);

        public override object ReadJson(
            JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // The id token is taken first but converted only when the Subscribe is built, after
            // every monitored item has been parsed.
            var jSubscriptionId = jObject["subscriptionId"];

            // An absent or empty monitoredItemsToAdd yields an empty list, never null.
            var monitoredItemsToAdd = new FdiList<MonitoredItemSpecifier>();
            var jMonitoredItemsToAdd = jObject["monitoredItemsToAdd"];
            if (! jMonitoredItemsToAdd.IsNullOrEmpty())
            {
                foreach (JToken jMonitoredItem in jMonitoredItemsToAdd)
                {
                    // The node comes back as a pair, with Item1 as the path and Item2 as the
                    // online flag, matching how the NodeSpecifier constructor below uses them.
                    var node = BaseConverter.ReadNodeSpecifier(
                        jMonitoredItem["node"]);
                    var attributeId = BaseConverter.ReadAttribute(
                        jMonitoredItem["attributeId"]);
                    var indexRange = BaseConverter.ReadArrayIndexRange(
                        jMonitoredItem["indexRange"]);

                    // The handle and sampling interval default to 0 when missing, per item, as in
                    // MonitoredItemSpecifierConverter.
                    uint uipHandle = 0;
                    var jUipHandle = jMonitoredItem["uipHandle"];
                    if (! jUipHandle.IsNullOrEmpty())
                    {
                        uipHandle = jUipHandle.Value<uint>();
                    }

                    uint samplingInterval = 0;
                    var jSamplingInterval = jMonitoredItem["samplingInterval"];
                    if (! jSamplingInterval.IsNullOrEmpty())
                    {
                        samplingInterval = jSamplingInterval.Value<uint>();
                    }

                    monitoredItemsToAdd.Add(new MonitoredItemSpecifier(
                        new NodeSpecifier(node.Item1, node.Item2),
                        attributeId,
                        indexRange,
                        uipHandle,
                        samplingInterval));
                }
            }

            // returnInnerErrorInfo stays false when the property is absent or empty.
            var returnInnerErrorInfo = false;
            var jReturnInnerErrorInfo = jObject["returnInnerErrorInfo"];
            if (! jReturnInnerErrorInfo.IsNullOrEmpty())
            {
                returnInnerErrorInfo = jReturnInnerErrorInfo.Value<bool>();
            }

            return new Subscribe
            {
                SubscriptionId = jSubscriptionId.Value<string>(),
                MonitoredItemsToAdd = monitoredItemsToAdd,
                ReturnInnerErrorInfo = returnInnerErrorInfo
            };
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
