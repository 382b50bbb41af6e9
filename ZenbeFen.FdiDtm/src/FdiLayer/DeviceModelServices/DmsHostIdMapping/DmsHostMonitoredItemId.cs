/*
 * Mapping entry for a monitored item id that also records the subscription id it belongs to, for
 * use with MonitoredItemIdMapper.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi.DeviceAccess;

  internal class DmsHostMonitoredItemId : DmsHostIdMapItem<MonitoredItemId>
  {
    internal SubscriptionId SubscriptionId { get; private set; }

    /// <summary>
    /// instanceId is checked by the base constructor, which throws if it is blank.
    /// </summary>
    internal DmsHostMonitoredItemId( string instanceId, SubscriptionId subscriptionId, MonitoredItemId hostId, uint dmsId )
      : base( hostId, dmsId, instanceId )
    {
      SubscriptionId = subscriptionId;
    }
  }
}
