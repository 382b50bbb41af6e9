/*
 * Write reply holding the write results and a list of inner error infos.
 */
using System.Collections.Generic;
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class WriteResultResponse : BaseResponse
    {
        public FdiList<WriteResult> WriteResults { get; set; }

        public List<InnerErrorInfo> InnerErrorInfos { get; set; }
    }
}
