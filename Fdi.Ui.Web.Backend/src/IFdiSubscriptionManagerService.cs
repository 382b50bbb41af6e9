using Fdi.DeviceAccess;
using System.Collections.Generic;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// Manages a mapping between web UIP host identifiers of data change subscriptions
 /// and FDI device identifiers of data change subscriptions.
 /// </summary>
 public interface IFdiSubscriptionManagerService
 {
  /// <summary>
  /// Adds an UIP host subscription to the mapping.
  /// </summary>
  /// <param name="fdiSubscriptionId">The FDI device identifier of a subscription.</param>
  /// <returns>UIP host subscription identifier.</returns>
  uint AddSubscription(SubscriptionId fdiSubscriptionId);
  /// <summary>
  /// Returns the corresponding FDI device subscription identifier for a given UIP host identifier of a subscription.
  /// </summary>
  /// <param name="webSubscription">The web subscription.</param>
  /// <returns>FDI device identifier of a subscription.</returns>
  SubscriptionId GetFdiSubscriptionId(uint webSubscription);
  /// <summary>
  /// Removes an UIP host subscriptions from the mapping.
  /// </summary>
  /// <param name="webSubscriptionId">The UIP host subscription identifier.</param>
  /// <returns>FDI device identifier of a removed subscription.</returns>
  SubscriptionId RemoveSubscription(uint webSubscriptionId);
  /// <summary>
  /// Adds an FDI device monitored item identifier to the mapping.
  /// </summary>
  /// <param name="monitoredItemId">The FDI device monitored item identifier.</param>
  /// <returns>An UIP host monitored item identifier.</returns>
  uint AddFdiMonitoredItemId(MonitoredItemId monitoredItemId);
  /// <summary>
  /// Returns the corresponding FDI device monitored item identifiers
  /// for a given UIP host monitored item identifiers.
  /// </summary>
  /// <param name="monitoredItemWebIds">The UIP host monitored item identifiers.</param>
  /// <returns>A list of FDI device monitored item identifiers.</returns>
  FdiList<MonitoredItemId> GetFdiMonitoredItemIds(IReadOnlyList<uint> monitoredItemWebIds);
  /// <summary>
  /// Removes the specified UIP host monitored item identifiers from the mapping.
  /// </summary>
  /// <param name="monitoredItemWebIds">The UIP host monitored item identifiers.</param>
  /// <param name="unsubscribeResults">The unsubscribe results.</param>
  void RemoveMonitoredItemIds(IReadOnlyList<uint> monitoredItemWebIds, IReadOnlyList<UnsubscribeResult> unsubscribeResults);
 }
}
