/*
 * Read request with max age and inner-error flag; AttributesToRead starts empty rather than null.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Read
    {
        public bool ReturnInnerErrorInfo { get; set; }

        public uint MaxAge { get; set; }

        public FdiList<ReadSpecifier> AttributesToRead { get; set; } = new FdiList<ReadSpecifier>();
    }
}
