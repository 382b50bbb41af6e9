/*
 * Read-only converter that builds a FinishOpenDefaultApplication from a JSON object with
 * fileHandle and doOpen fields.
 */
using System;
using Fdi.Ui.Web.Backend.Models;
using Fdi.Ui.Web.Backend.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    internal class FinishOpenDefaultApplicationConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FinishOpenDefaultApplication);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // fileHandle is required, since Value throws when the field is missing, while a
            // missing or empty doOpen falls back to false through GetValue; a non-object token
            // makes Load throw.
            JObject finishOpenDefaultApplicationJObject = JObject.Load(reader);
            return new FinishOpenDefaultApplication()
            {
                FileHandle = finishOpenDefaultApplicationJObject["fileHandle"].Value<UInt32>(),
                DoOpen = finishOpenDefaultApplicationJObject["doOpen"].GetValue<bool>(),
            };
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
