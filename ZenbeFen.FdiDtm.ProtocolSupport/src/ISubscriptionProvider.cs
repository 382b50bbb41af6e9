/*
 * Declares asynchronous subscribe and unsubscribe for a subscription handler. Each Begin call
 * returns a handle for its matching End call.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;

    internal interface ISubscriptionProvider
    {
        IAsyncResult BeginSubscribe(SubscriptionHandler subscriptionHandler, AsyncCallback callback = null, object asyncState = null);

        void EndSubscribe(IAsyncResult asyncResult);

        IAsyncResult BeginUnsubscribe(SubscriptionHandler subscriptionHandler, AsyncCallback callback = null, object asyncState = null);

        void EndUnsubscribe(IAsyncResult asyncResult);
    }
}
