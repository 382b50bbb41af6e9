namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Defines the callback that delivers changed values of a subscription.
    /// </summary>
    /// <param name="subscriptionId">The subscription whose monitored items changed.</param>
    /// <param name="values">The changed values.</param>
    public delegate void DataChangeCallback(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> values);
}
