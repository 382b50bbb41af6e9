using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Provides browsing, reading, writing and subscribing of device nodes.
    /// </summary>
    [CLSCompliant(false)]
    public interface IDeviceModel
    {
        /// <summary>
        /// Begins browsing the specified node.
        /// </summary>
        IAsyncResult BeginBrowse(NodeSpecifier nodeToBrowse, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Cancels a browse operation.
        /// </summary>
        void CancelBrowse(IAsyncResult asyncResult);

        /// <summary>
        /// Completes a browse operation.
        /// </summary>
        FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult);

        /// <summary>
        /// Begins reading the specified attributes.
        /// </summary>
        [CLSCompliant(false)]
        IAsyncResult BeginRead(FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Cancels a read operation.
        /// </summary>
        void CancelRead(IAsyncResult asyncResult);

        /// <summary>
        /// Completes a read operation.
        /// </summary>
        FdiList<ReadResult> EndRead(IAsyncResult asyncResult);

        /// <summary>
        /// Begins writing the specified variables.
        /// </summary>
        IAsyncResult BeginWrite(FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Cancels a write operation.
        /// </summary>
        void CancelWrite(IAsyncResult asyncResult);

        /// <summary>
        /// Completes a write operation.
        /// </summary>
        FdiList<WriteResult> EndWrite(IAsyncResult asyncResult);

        /// <summary>
        /// Begins creating a subscription.
        /// </summary>
        [CLSCompliant(false)]
        IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the creation of a subscription.
        /// </summary>
        [CLSCompliant(false)]
        SubscriptionId EndCreateSubscription(IAsyncResult asyncResult);

        /// <summary>
        /// Begins adding monitored items to a subscription.
        /// </summary>
        IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes adding monitored items to a subscription.
        /// </summary>
        FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult);

        /// <summary>
        /// Begins removing monitored items from a subscription.
        /// </summary>
        IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes removing monitored items from a subscription.
        /// </summary>
        FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult);

        /// <summary>
        /// Begins deleting a subscription.
        /// </summary>
        IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the deletion of a subscription.
        /// </summary>
        void EndDeleteSubscription(IAsyncResult asyncResult);
    }
}
