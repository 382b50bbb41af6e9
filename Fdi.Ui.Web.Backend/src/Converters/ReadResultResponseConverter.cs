/*
 * Serializes a ReadResultResponse as an object holding a projected list of read results, a list of
 * inner error infos and the response State. The inner error infos are built by
 * BaseConverter.WriteInnerErrorInfoJson. Both lists are lazy Select projections that run only when
 * JToken.FromObject walks them. Reading is not supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.DeviceAccess;
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;

    internal class ReadResultResponseConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ReadResultResponse);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var response = value as ReadResultResponse;
            var readResults = response.ReadResults
                .Select(readResult =>
                    new {
                        Value = readResult.Value == null ?
                            null :
                            new
                            {
                                Value = readResult.Value?.Value,
                                DataType = (int)readResult.Value?.DataType,
                            },
                        StatusCode = readResult.StatusCode,
                        SourceTimestamp = readResult.SourceTimestamp,
                        ServerTimestamp = readResult.ServerTimestamp
                    });
            // Unlike ReadResults, InnerErrorInfos may be null and is then written as null; null
            // entries stay null in the output array instead of reaching WriteInnerErrorInfoJson.
            var innerErrorInfos = response?.InnerErrorInfos?.Select(innerErrorInfo =>
            {
                if (innerErrorInfo == null) {
                    return null;
                }
                return BaseConverter.WriteInnerErrorInfoJson(innerErrorInfo);
            });
            var result =
                new
                {
                    ReadResults = readResults,
                    InnerErrorInfos = innerErrorInfos,
                    response.State
                };
            JToken.FromObject(result).WriteTo(writer);
        }
    }
}
