/*
 * Status code and monitored item id for one subscribed item.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class SubscribedItem
    {
        public StatusCode StatusCode { get; set; }

        public uint MonitoredItemId { get; set; }
    }
}
