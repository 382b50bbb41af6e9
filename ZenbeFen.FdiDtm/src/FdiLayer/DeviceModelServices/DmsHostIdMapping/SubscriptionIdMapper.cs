/*
 * Subscription id mapper whose registration treats an entry as a duplicate only when both its host
 * id and its instance id match an existing entry.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi.DeviceAccess;
  using System.Linq;

  internal class SubscriptionIdMapper : DmsHostIdMapper<SubscriptionId>
  {
    public readonly object SyncObject;

    internal SubscriptionIdMapper() : base()
    {
      SyncObject = new object();
    }

    internal override void Register( DmsHostIdMapItem<SubscriptionId> mapItem )
    {
      // Items that are not DmsHostSubscriptionId, including null, are ignored without error.
      var subscriptionId = mapItem as DmsHostSubscriptionId;
      if ( subscriptionId != null )
      {
        // Takes the base lock, so no lookup or Unregister runs at the same time as this add.
        lock ( _SyncObject )
        {
          // For example, host id S registered for instance "A" and again for "B" gives two
          // entries. A second registration for "A" is dropped. The cast holds because this
          // override adds only DmsHostSubscriptionId items.
          if ( !DmsHostIdMap.Any( item =>
                              item.HostId == subscriptionId.HostId &&
                              ((DmsHostSubscriptionId)item).InstanceId == subscriptionId.InstanceId ) )
          {
            DmsHostIdMap.Add( subscriptionId );
          }
        }
      }
    }
  }
}
