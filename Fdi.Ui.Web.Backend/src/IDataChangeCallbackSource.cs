using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An interface to provide an access to FDI device data subscriptions.
 /// </summary>
 public interface IDataChangeCallbackSource
 {
  /// <summary>
  /// Adds the data change callback.
  /// </summary>
  /// <param name="subscriptionId">The subscription identifier.</param>
  /// <param name="dataChangeCallback">The data change callback.</param>
  void AddDataChangeCallback(SubscriptionId subscriptionId, DataChangeCallback dataChangeCallback);
  /// <summary>
  /// Removes the data change callback.
  /// </summary>
  /// <param name="subscriptionId">The subscription identifier.</param>
  void RemoveDataChangeCallback(SubscriptionId subscriptionId);
 }
}
