/*
 * Read reply holding the read results and a list of inner error infos.
 */
using System.Collections.Generic;
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class ReadResultResponse : BaseResponse
    {
        public FdiList<ReadResult> ReadResults { get; set; }

        public List<InnerErrorInfo> InnerErrorInfos { get; set; }
    }
}
