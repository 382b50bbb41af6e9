/*
 * Deserializes a WriteOpenDefaultApplication request the same way as WriteExport: a uint file
 * handle and a byte array converted from the "data" token by the base class helper. Writing is not
 * supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class WriteOpenDefaultApplicationConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(WriteOpenDefaultApplication);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            // The data token is converted before the file handle is read; neither is checked for
            // presence first.
            var data = ConvertJsonByteArrayToDotNetByteArray(jObject["data"]);

            return new WriteOpenDefaultApplication
            {
                FileHandle = jObject["fileHandle"].Value<uint>(),
                Data = data
            };
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
