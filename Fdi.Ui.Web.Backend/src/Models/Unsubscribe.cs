/*
 * Names a subscription and the numeric monitored item ids to unsubscribe.
 */
using System.Collections.Generic;

namespace Fdi.Ui.Web.Backend.Models
{
    public class Unsubscribe
    {
        public string SubscriptionId { get; set; }

        public List<uint> MonitoredItemIds { get; set; }
    }
}
