/*
 * Read-only converter for MonitoredItemId that consumes the incoming JSON object and ignores its
 * content.
 */
using System;
using Fdi.DeviceAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    internal class MonitoredItemIdConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(MonitoredItemId);
        }

        public override object ReadJson(JsonReader monitoredItemer, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // Loading the object moves the reader past it so the serializer can continue; every
            // result is a new default MonitoredItemId whatever the JSON held.
            _ = JObject.Load(monitoredItemer);
            return new MonitoredItemId();
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
