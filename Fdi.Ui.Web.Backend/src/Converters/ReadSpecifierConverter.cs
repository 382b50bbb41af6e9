/*
 * Builds a ReadSpecifier from a JSON object during deserialization. It reads the node path and
 * online flag from a nested "node" object, a numeric attribute id, and an optional "range" object
 * with start and end indices. Each part falls back to a default when its token is missing or
 * IsNullOrEmpty reports it empty. The parts meet in one ReadSpecifier constructor call. Writing is
 * not supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Fdi.Ui.Web.Backend.Extensions.Json;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class ReadSpecifierConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ReadSpecifier);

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

            var attribute = (AttributeType)0;
            var jAttributeId = jObject["attributeId"];
            if (! jAttributeId.IsNullOrEmpty())
            {
                // The id is read as an integer and cast without a range check, so 13 becomes
                // (AttributeType)13 even if no member has that value; a non-numeric string fails
                // the conversion.
                attribute = (AttributeType)jAttributeId.Value<int>();
            }

                ArrayIndexRange range = null;
            // The range comes from the "range" property, not the "indexRange" name used for
            // monitored items; it stays null when absent, and a missing bound inside it becomes 0.
            var jRange = jObject["range"];
            if (! jRange.IsNullOrEmpty())
            {
                uint startIndex = 0;
                var jStartIndex = jRange["startIndex"];
                if (! jStartIndex.IsNullOrEmpty())
                {
                    startIndex = jStartIndex.Value<uint>();
                }

                uint endIndex = 0;
                var jEndIndex = jRange["endIndex"];
                if (! jEndIndex.IsNullOrEmpty())
                {
                    endIndex = jEndIndex.Value<uint>();
                }

                range = new ArrayIndexRange(startIndex, endIndex);
            }

            return new ReadSpecifier(
                new NodeSpecifier(nodePath, useOnline), attribute, range);
        }

        public override bool CanWrite => false;

        public override void WriteJson(
            JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
