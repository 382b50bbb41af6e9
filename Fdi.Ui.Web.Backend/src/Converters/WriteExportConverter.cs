/*
 * Deserializes a WriteExport request from a JSON object carrying a file handle and data. The bytes
 * are converted by the base class's ConvertJsonByteArrayToDotNetByteArray. Writing is not
 * supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class WriteExportConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(WriteExport);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            return new WriteExport
            {
                FileHandle = jObject["fileHandle"].Value<uint>(),
                Data = ConvertJsonByteArrayToDotNetByteArray(jObject["data"])
            };
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
