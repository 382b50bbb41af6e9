/*
 * Write request with inner-error flag; AttributesToWrite starts as an empty list rather than null.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Write
    {
        public bool ReturnInnerErrorInfo { get; set; }

        public FdiList<WriteSpecifier> AttributesToWrite { get; set; } = new FdiList<WriteSpecifier>();
    }
}
