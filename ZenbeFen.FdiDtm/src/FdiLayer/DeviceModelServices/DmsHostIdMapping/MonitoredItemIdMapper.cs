/*
 * Concrete mapper for monitored item ids. It uses the base registration and lookup unchanged.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping
{
  using Fdi.DeviceAccess;

  internal class MonitoredItemIdMapper : DmsHostIdMapper<MonitoredItemId>
  {
    public MonitoredItemIdMapper()
    {

    }
  }
}
