/*
 * Response carrying a list of browse results plus the inherited state.
 */
using Fdi.DeviceAccess;

using Newtonsoft.Json;


namespace Fdi.Ui.Web.Backend.Models
{
	public class BrowseResultResponse : BaseResponse
	{
		public FdiList<BrowseResult> BrowseResults { get; set; }
	}
}
