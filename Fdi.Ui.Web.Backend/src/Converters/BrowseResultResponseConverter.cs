/*
 * Write-only converter that serializes a BrowseResultResponse as {browseResults, state}, with each
 * result's label wrapped as a text and locale pair.
 */
using System;
using System.Linq;
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    internal class BrowseResultResponseConverter : BaseJsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BrowseResultResponse);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanWrite => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var browseResultResponse = value as BrowseResultResponse;
            // Every label gets the fixed locale en-US whatever its text; when BrowseResults is
            // null, resultsJson is null too.
            var resultsJson = browseResultResponse?.BrowseResults?.Select(browseResult => new
            {
                nodePath = browseResult.NodePath,
                name = browseResult.Name,
                label = new
                {
                    text = browseResult.Label,
                    locale = "en-US"
                }
            });

            // JToken.FromObject uses its own default serializer rather than the one passed in, so
            // settings on that serializer do not shape this output.
            JToken responseJToken = JToken.FromObject(new
            {
                browseResults = resultsJson,
                state = browseResultResponse.State
            });

            responseJToken.WriteTo(writer);
        }
    }
}
