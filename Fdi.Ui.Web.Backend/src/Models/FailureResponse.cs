/*
 * Error reply body holding only a status code, serialized under the key state.
 */
using Fdi.DeviceAccess;
using Newtonsoft.Json;

namespace Fdi.Ui.Web.Backend.Models
{
    public class FailureResponse
    {
        [JsonProperty("state")]
        public StatusCode State { get; set; }
    }
}
