/*
 * Mapping entry for a subscription, which takes its DMS id from the Id of a managed
 * create-subscription result.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi.DeviceAccess;

  internal class DmsHostSubscriptionId : DmsHostIdMapItem<SubscriptionId>
  {
    internal uint RevisedUpdateRate { get; private set; }

    /// <summary>
    /// A null createSubResult throws NullReferenceException while the base arguments are built,
    /// before any checks run.
    /// </summary>
    internal DmsHostSubscriptionId( string instanceId, SubscriptionId hostId, Fdi.DeviceModelServices.Managed.CreateSubscriptionResult createSubResult )
      : base( hostId, createSubResult.Id.Id, instanceId )
    {
    }
  }
}
