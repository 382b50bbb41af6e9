/*
 * Turns a JSON object into a MonitoredItemSpecifier when Newtonsoft.Json deserializes one; writing
 * is not supported. ReadJson loads the whole object first. It then reads the node path and online
 * flag from a nested "node" object, the attribute by enum name, the UIP handle, the sampling
 * interval and an optional index range. Each value falls back to a default when its token is
 * missing or IsNullOrEmpty reports it empty. All values meet in a single MonitoredItemSpecifier
 * constructor call.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Fdi.Ui.Web.Backend.Extensions.Json;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class MonitoredItemSpecifierConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(MonitoredItemSpecifier);

        public override object ReadJson(
            JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            // With no node object, the NodeSpecifier gets a null path and useOnline false.
            string nodePath = null;
            var useOnline = false;
            var jNodeSpecifier = jObject["node"];
            if (! jNodeSpecifier.IsNullOrEmpty())
            {
                var jNodePath = jNodeSpecifier["nodePath"];
                if (! jNodePath.IsNullOrEmpty())
                {
                    nodePath = jNodePath.Value<string>();
                }

                var jUseOnline = jNodeSpecifier["useOnline"];
                if (! jUseOnline.IsNullOrEmpty())
                {
                    useOnline = jUseOnline.Value<bool>();
                }
            }

            // Without an attributeId the attribute stays at the enum's zero value, whichever
            // member that is.
            var attribute = (AttributeType)0;
            var jAttributeId = jObject["attributeId"];
            if (! jAttributeId.IsNullOrEmpty())
            {
                // The attribute arrives as a member name matched case-insensitively, so "value"
                // and "Value" give the same member; a name Enum.Parse cannot match makes it throw.
                // ReadSpecifierConverter expects a number here instead.
                attribute = (AttributeType)Enum.Parse(typeof(AttributeType), jAttributeId.Value<string>(), true);
            }

            uint uipHandle = 0;
            var jUipHandle = jObject["uipHandle"];
            if (! jUipHandle.IsNullOrEmpty())
            {
                uipHandle = jUipHandle.Value<uint>();
            }

            uint samplingInterval = 0;
            var jSamplingInterval = jObject["samplingInterval"];
            if (! jSamplingInterval.IsNullOrEmpty())
            {
                samplingInterval = jSamplingInterval.Value<uint>();
            }

            // indexRange stays null unless the JSON carries an indexRange object; inside one, a
            // missing bound becomes 0, so {"startIndex":3} gives a range of (3, 0).
            ArrayIndexRange indexRange = null;
            var jIndexRange = jObject["indexRange"];
            if (! jIndexRange.IsNullOrEmpty())
            {
                uint startIndex = 0;
                var jStartIndex = jIndexRange["startIndex"];
                if (! jStartIndex.IsNullOrEmpty())
                {
                    startIndex = jStartIndex.Value<uint>();
                }

                uint endIndex = 0;
                var jEndIndex = jIndexRange["endIndex"];
                if (! jEndIndex.IsNullOrEmpty())
                {
                    endIndex = jEndIndex.Value<uint>();
                }

                indexRange = new ArrayIndexRange(startIndex, endIndex);
            }

            return new MonitoredItemSpecifier(
                new NodeSpecifier(nodePath, useOnline), attribute, indexRange, uipHandle, samplingInterval);
        }

        /// <summary>
        /// With CanWrite false, Newtonsoft.Json serializes this type without the converter, so
        /// WriteJson is not reached through the serializer.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(
            JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
