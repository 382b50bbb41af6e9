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

    /// <summary>
    /// Allows the same host id again under a different instance id; entries of other item types are
    /// ignored, not added.
    /// </summary>
    internal override void Register( DmsHostIdMapItem<SubscriptionId> mapItem )
    {
      var subscriptionId = mapItem as DmsHostSubscriptionId;
      if ( subscriptionId != null )
      {
        // Uses its own lock, not the base lock, so base lookups can run at the same time as this
        // add.
        lock ( SyncObject )
        {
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
