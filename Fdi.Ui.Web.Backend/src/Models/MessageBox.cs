/*
 * Message box text and caption, with button set, acknowledgement style and result left nullable so
 * each can be absent.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class MessageBox
    {
        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageBoxButton? MessageBoxButton { get; set; }

        public AcknStyle? AcknStyle { get; set; }

        public MessageBoxResult? MessageBoxResult { get; set; }
    }
}
