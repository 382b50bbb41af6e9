/*
 * Serializes a WriteResultResponse as an object with the result code of each write, the inner
 * error infos formatted by BaseConverter.WriteInnerErrorInfoJson, and the State. Reading is not
 * supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;

    internal class WriteResultResponseConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(WriteResultResponse);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var response = value as WriteResultResponse;
            // Only ResultCode is kept from each write result, so the output array matches
            // WriteResults position by position.
            var writeResults = response.WriteResults
                .Select(writeResult =>
                    writeResult.ResultCode);
            // A null list writes null; unlike ReadResultResponseConverter, entries go straight to
            // WriteInnerErrorInfoJson with no null test of their own.
            var innerErrorInfos = response?.InnerErrorInfos?.Select(innerErrorInfo =>
                    BaseConverter.WriteInnerErrorInfoJson(innerErrorInfo));
            var result =
                new
                {
                    WriteResults = writeResults,
                    InnerErrorInfos = innerErrorInfos,
                    response.State
                };
            // The lazy Select projections above run here, when FromObject enumerates them.
            JToken.FromObject(result).WriteTo(writer);
        }
    }
}
