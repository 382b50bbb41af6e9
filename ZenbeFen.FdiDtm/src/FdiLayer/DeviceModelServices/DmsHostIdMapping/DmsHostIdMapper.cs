/*
 * Keeps a list of host-to-DMS id entries and translates in both directions under one lock.
 * Register ignores a second entry for a host id that is already present. Lookups throw
 * InvalidOperationException when nothing matches. Subclasses may override registration and share
 * the same lock object.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal abstract class DmsHostIdMapper<T> where T : BaseId<T>
  {
    /// <summary>
    /// Shared with subclasses so that their overrides serialize with the base lookups and
    /// Unregister.
    /// </summary>
    protected readonly Object _SyncObject;

    internal List<DmsHostIdMapItem<T>> DmsHostIdMap { get; private set; }

    protected DmsHostIdMapper()
    {
      _SyncObject = new Object();
      DmsHostIdMap = new List<DmsHostIdMapItem<T>>();
    }

    internal virtual void Register( DmsHostIdMapItem<T> mapItem )
    {
      if ( mapItem == null ) return;
      lock ( _SyncObject )
        if ( DmsHostIdMap.All( i => i.HostId != mapItem.HostId ) ) DmsHostIdMap.Add( mapItem );
    }

    internal virtual void Unregister( DmsHostIdMapItem<T> mapItem )
    {
      if ( mapItem == null ) return;
      // Removes the first entry equal to mapItem. If none is found, nothing happens and no error
      // is raised.
      lock ( _SyncObject )
        DmsHostIdMap.Remove( mapItem );
    }

    internal virtual T GetHostId( uint dmsId, Predicate<DmsHostIdMapItem<T>> filter )
    {
      DmsHostIdMapItem<T> mapItem = null;
      if ( filter == null ) throw new ArgumentNullException(nameof(filter) );
      lock ( _SyncObject )
      {
        // Any exception thrown by the filter is swallowed and treated as no match. The caller then
        // gets "Invalid DMS ID." rather than the filter's own exception.
        try { mapItem = DmsHostIdMap.FirstOrDefault( i => i.DmsId == dmsId && filter( i ) ); }
        catch { }
      }

      // Both no match and a failed filter end here. For example, with an entry holding DmsId 5, a
      // request for dmsId 7 throws.
      if ( mapItem == null ) throw new InvalidOperationException( "Invalid DMS ID." );

      return mapItem.HostId;
    }

    internal virtual uint GetDmsID( BaseId<T> hostId )
    {
      if ( hostId == null ) throw new ArgumentNullException(nameof( hostId ) );

      DmsHostIdMapItem<T> mapItem = null;
      lock ( _SyncObject )
      {
        // Null entries are skipped through ?., and the first entry whose HostId equals hostId
        // wins.
        var queryResult = DmsHostIdMap.Where( i => i?.HostId == hostId );
        if ( queryResult != null ) mapItem = queryResult.FirstOrDefault();
      }

      if ( mapItem == null ) throw new InvalidOperationException( "Invalid Host Id" );

      return mapItem.DmsId;
    }
  }
}
