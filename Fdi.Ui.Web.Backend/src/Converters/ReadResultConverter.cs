/*
 * Serializes a ReadResult by projecting it onto a nested anonymous object and writing that object
 * out. The object holds the value with its data type, the status code, the source and server
 * timestamps, and inner error info with a symbolic id and localized text. Reading is not
 * supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class ReadResultConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ReadResult);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value, InnerErrorInfo or ErrorText is written as null fields. A null result
            // ends in a NullReferenceException.
            var readResult = value as ReadResult;
            // Value, InnerErrorInfo and LocalizedText are always emitted as objects, so clients
            // see a fixed shape with null leaves; ReadResultResponseConverter writes a null Value
            // as a whole instead.
            var result =
                new
                {
                    Value = new
                    {
                        Value = (object)readResult.Value?.Value,
                        DataType = readResult.Value?.DataType,
                    },
                    StatusCode = readResult.StatusCode,
                    SourceTime = readResult.SourceTimestamp,
                    ServerTime = readResult.ServerTimestamp,
                    InnerErrorInfo = new
                    {
                        SymbolicId = readResult.InnerErrorInfo?.SymbolicId,
                        LocalizedText = new
                        {
                            Text = readResult.InnerErrorInfo?.ErrorText?.Text,
                            Locale = readResult.InnerErrorInfo?.ErrorText?.Locale,
                        }
                    }
                };
                // FromObject runs without the incoming serializer, so its registered converters
                // and naming settings are not applied to this shape.
                JToken.FromObject(result).WriteTo(writer);
            }
    }
}
