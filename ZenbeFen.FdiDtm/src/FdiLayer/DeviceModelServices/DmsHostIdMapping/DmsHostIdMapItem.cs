/*
 * Base record for a mapping entry that links one host-side id to a numeric DMS id within a named
 * instance. It is immutable after construction.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi;
    using System;

    internal abstract class DmsHostIdMapItem<T> where T : BaseId<T>
  {
    internal string InstanceId { get; private set; }
    internal T HostId { get; private set; }
    internal uint DmsId { get; private set; }

    protected DmsHostIdMapItem( T hostId, uint dmsId, string instanceId )
    {
      // Whitespace-only instance ids are also rejected. They raise ArgumentNullException even
      // though the value is not null.
      if ( string.IsNullOrWhiteSpace( instanceId ) )
        throw new ArgumentNullException( nameof(instanceId) );

      HostId = hostId;
      DmsId = dmsId;
      InstanceId = instanceId;
    }
  }
}
