/*
 * Serializes a ReadImportResult as an object with a Data array and the State, copying each element
 * of Data into a JArray; reading is not supported.
 */
namespace Fdi.Ui.Web.Backend.Converters
{
    using Fdi.Ui.Web.Backend.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class ReadImportResponseConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(ReadImportResult);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var readImportResult = value as ReadImportResult;
            // A value that is not a ReadImportResult writes nothing at all.
            if (readImportResult != null)
            {
                var jsonArray = new JArray();
                // A null Data counts as zero elements, so it is written as an empty array rather
                // than null.
                var numberOfElements = readImportResult.Data?.Length ?? 0;
                for (var i = 0; i < numberOfElements; i++)
                {
                    jsonArray.Add(readImportResult.Data[i]);
                }

                var obj = new
                {
                    Data = jsonArray,
                    readImportResult.State
                };
                // FromObject is called without the incoming serializer, so that serializer's
                // settings and registered converters do not shape this output.
                JToken.FromObject(obj).WriteTo(writer);
            }
        }
    }
}
