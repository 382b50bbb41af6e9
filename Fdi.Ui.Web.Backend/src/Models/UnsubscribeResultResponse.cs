/*
 * Unsubscribe reply carrying a sequence of status codes beside the BaseResponse members.
 */
using System.Collections.Generic;
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class UnsubscribeResultResponse : BaseResponse
    {
        public IEnumerable<StatusCode> UnsubscribeResults { get; set; }
    }
}
