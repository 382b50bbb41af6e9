/*
 * Subscription request with subscription id, items to monitor and whether to return inner error
 * info.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Subscribe
    {
        public string SubscriptionId { get; set; }

        public FdiList<MonitoredItemSpecifier> MonitoredItemsToAdd { get; set; }

        public bool ReturnInnerErrorInfo { get; set; }
    }
}
