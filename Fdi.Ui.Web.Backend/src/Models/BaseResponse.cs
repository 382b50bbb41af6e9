/*
 * Base for responses; serializes the FDI status code under the JSON name "state".
 */
using Fdi.DeviceAccess;

using Newtonsoft.Json;


namespace Fdi.Ui.Web.Backend.Models
{
	public abstract class BaseResponse
	{
		[JsonProperty("state")]
		public StatusCode State { get; set; }
	}
}
