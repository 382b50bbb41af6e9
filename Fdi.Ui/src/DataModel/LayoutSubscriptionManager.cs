/*
 * Keeps one device-model subscription through which layout descriptions arrive as XML strings for
 * node paths, and turns them into MenuT objects for per-client callbacks. The constructor starts
 * creating the subscription asynchronously and reports the result through the completion callback.
 * Subscribe and Unsubscribe gather requests into batches, and one dispatcher post flushes each
 * batch. Every device-model completion is posted back onto the owner dispatcher before it touches
 * the dictionary or the pending lists. Failed subscribes are retried up to MaxRetryCount times, by
 * unsubscribing where needed and then using a half-second timer. Uninitialize deletes the
 * subscription at once when nothing is subscribed; otherwise it waits until the last item is
 * released.
 */
namespace Fdi.Ui.DataModel
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

    using Fdi.DeviceAccess;
    using Fdi.DataTypes;
    using Fdi.Ui.Common.Utilities;
    using Fdi.Ui.Presentation;
    using Fdi.Ui.Common;
    using Fdi.Frame;

    internal sealed class LayoutSubscriptionManager : IAsyncUninitialization
    {
        readonly IDeviceModel _deviceModel;
        readonly ITrace _trace;
        readonly bool _validateUidInput;
        /// <summary>
        /// Every asynchronous completion below is posted onto this dispatcher before it touches
        /// shared state.
        /// </summary>
        readonly Dispatcher _ownerThread;

        /// <summary>
        /// Created disabled; PostSubscribeRetryRequest starts it, and it fires one retry pass per
        /// start.
        /// </summary>
        readonly DispatcherTimer _retryTimer;
        internal LayoutSubscriptionManager(IDeviceModel deviceModel, IUidRendererState rendererState, Action<Exception> completionCallback)
        {
            _deviceModel = deviceModel;
            _trace = rendererState.Trace;
            _validateUidInput = rendererState.ValidateUidInput;
            _ownerThread = rendererState.Dispatcher;
            _retryTimer = new DispatcherTimer { IsEnabled=false };

            // The flag goes into every NodeSpecifier built here, so reads and monitored items
            // target the online device model only in the Online context.
            _useOnlineDeviceModel = (rendererState.Context == Dtm.Ui.Context.Online);

            _layoutSubscriptions = new Dictionary<uint, LayoutSubscription>();
            // Handles are issued by post-increment, so the first Subscribe returns 1.
            _nextClientHandle = 1;
            _subscriptionId = null;
            _initializationException = null;
            _uninitializationRequested = false;
            _uninitializationCallback = null;
            _initializationCompletionCallback = completionCallback;

            try
            {
                // Asks for update rate 0; the server's revised rate is kept from
                // OnSubscriptionCreated and applied to every monitored item. Value notifications
                // for this subscription arrive through DataChangeCallback.
                _deviceModel.BeginCreateSubscription(
                    0,
                    DataChangeCallback,
                    OnSubscriptionCreated,
                    null);
            }
            catch(Exception ex)
            {
                // A synchronous failure reports to the completion callback from inside the
                // constructor, on the caller's thread.
                _initializationException = new UiEngineException(UiEngineErrorCode.CreateLayoutSubscriptionFailed, ex);

                TraceError("Failed to create subscription for layout updates. Exception: " + _initializationException?.ToString());

                _initializationCompletionCallback(_initializationException);
            }
        }

        private void OnSubscriptionCreated(IAsyncResult asyncResult)
        {
            _ownerThread.BeginInvoke
            (
                new Action(() =>
                {
                    try
                    {
                        _subscriptionId = _deviceModel.EndCreateSubscription(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        _initializationException = new UiEngineException(UiEngineErrorCode.CreateLayoutSubscriptionFailed, ex);
                        TraceError("Failed to create subscription for layout updates. Exception: " + ex?.ToString());
                    }

                    // A throw from EndCreateSubscription leaves _subscriptionId null, so this
                    // branch also runs and the exception passed on is the invalid-id one.
                    if (_subscriptionId == null)
                    {
                        _initializationException = new UiEngineException(UiEngineErrorCode.InvalidSubscriptionIdReceivedFromServer);                      
                        TraceError("Invalid subscriptionId received from server for layout updates");
                    }
                    else
                    {
                        // Used as the sampling rate of each monitored item in
                        // HandlePendingSubscribeRequests.
                        _revisedUpdateRate = _subscriptionId.RevisedUpdateRate;
                    }

                    // Null here means the subscription exists and Subscribe requests can be sent.
                    _initializationCompletionCallback(_initializationException);
                })
            );
        }

        public void Uninitialize(Action<Exception> continuation)
        {
            _uninitializationRequested = true;

            // No subscription exists: creation failed, has not finished, or it was already
            // deleted, so there is nothing to release.
            if (_subscriptionId == null)
            {
                continuation(null);
                return;
            }

            // Nothing is subscribed, so the server subscription can be deleted right away.
            if (_layoutSubscriptions.Count == 0)
            {
                DeleteSubscription(continuation);
                return;
            }

            // The continuation is kept until UninitializeIfRequiredOnOwnerThread finds the
            // dictionary empty and no batch pending, which happens after the remaining items are
            // unsubscribed.
            _uninitializationCallback = continuation;

            // Pending retries are dropped so that no further subscribes are sent while shutting
            // down.
            if (_retryTimer.IsEnabled)
            {
                _subscribeRequestsToRetry = null;
                _retryTimer.Stop();
                _retryTimer.IsEnabled = false;
            }

        }
        private void DeleteSubscription(Action<Exception> continuation)
        {
            SubscriptionId subscriptionId = _subscriptionId;

            // The field is cleared before the delete starts. Later DataChangeCallback
            // notifications then fail the id comparison and are dropped, and a second Uninitialize
            // returns at once.
            _subscriptionId = null;

            _deviceModel.BeginDeleteSubscription(
                subscriptionId,
                (IAsyncResult asyncResult) =>
                {
                    _ownerThread.BeginInvoke
                    (
                        new Action(() =>
                        {
                            try
                            {
                                _deviceModel.EndDeleteSubscription(asyncResult);
                                // The continuation runs on the owner thread with null on success
                                // or with the exception from EndDeleteSubscription.
                                continuation(null);
                            }
                            catch (Exception ex)
                            {
                                TraceError("Failed to delete subscription for layout updates. Exception: " + ex?.ToString());
                                continuation(ex);
                            }
                        })
                    );
                },
                null
        );
        }

        /// <summary>
        /// Performs a one-shot read of the current layout value and delivers it through the same
        /// callback as change notifications. The handle must still be in the dictionary, or the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public void PostReadRequest(uint clientHandle)
        {
            var subscription = _layoutSubscriptions[clientHandle];

            var nodePath = subscription.NodePath;

            var nodeSpecifier = new NodeSpecifier(nodePath, _useOnlineDeviceModel);
            FdiList<ReadSpecifier> readSpecifiersList = new FdiList<ReadSpecifier>
            {
                new ReadSpecifier(nodeSpecifier, AttributeType.Value)
            };

            try
            {
                _deviceModel.BeginRead(
                    readSpecifiersList,
                    false,
                    0,
                    (IAsyncResult result) => OnReadComplete(result, subscription),
                    null);
            }
            catch (Exception ex)
            {
                TraceError("Failed to read layout information for nodepath: '" + nodePath + "'. Exception:" + ex?.ToString());
                // Failure to start the read is reported as Bad with no menu, synchronously on the
                // caller's thread.
                subscription.LayoutUpdateCallback(StatusCode.Bad, null);
            }
        }

        private void OnReadComplete(IAsyncResult asyncResult, LayoutSubscription layoutSubscription)
        {
            _ownerThread.BeginInvoke
            (
                new Action(() => OnReadCompleteOnOwnerThread(asyncResult, layoutSubscription))
            );
        }

        private void OnReadCompleteOnOwnerThread(IAsyncResult asyncResult, LayoutSubscription layoutSubscription)
        {
            FdiList<ReadResult> results;

            try
            {
                results = _deviceModel.EndRead(asyncResult);
            }
            catch (Exception ex)
            {
                TraceError("Failed to read layout information for nodepath: '" + layoutSubscription.NodePath + "'. Exception:" + ex?.ToString());
                layoutSubscription.LayoutUpdateCallback(StatusCode.Bad, null);
                return;
            }

            // Exactly one result is expected because exactly one ReadSpecifier was sent.
            if (results == null || results.Count != 1)
            {
                TraceError("Invalid read results received for nodepath: '" + layoutSubscription.NodePath);
                layoutSubscription.LayoutUpdateCallback(StatusCode.Bad, null);
                return;
            }

            ReadResult result = results[0];
            // An unparsable value is reported as Bad; otherwise the read's own status code goes
            // out with the menu.
            MenuT layoutInformation = ExtractLayoutInfomration(result.Value);
            
            if (layoutInformation == null)
            {
                layoutSubscription.LayoutUpdateCallback(StatusCode.Bad, null);
                return;
            }
                
            layoutSubscription.LayoutUpdateCallback(result.StatusCode, layoutInformation);
        }

        internal uint Subscribe(string nodePath, Action<StatusCode, MenuT> layoutUpdateCallback)
        {
            uint clientHandle = _nextClientHandle++;

            LayoutSubscription subscription = new LayoutSubscription(nodePath, clientHandle, layoutUpdateCallback);
            _layoutSubscriptions.Add(subscription.ClientHandle, subscription);
            // The item is in the dictionary before any server request, so an Unsubscribe before
            // the batch is sent only flags it.
            AddPendingSubscribeItemAndPostSubscribeRequest(subscription);

            return clientHandle;
        }

        private void HandlePendingSubscribeRequests()
        {
            List<LayoutSubscription> pendingSubscribeRequests = _pendingSubscribeRequests;

            // Clearing the field first means Subscribe calls made while this batch is in flight
            // start a new batch and a new dispatcher post.
            _pendingSubscribeRequests = null;

            FdiList<MonitoredItemSpecifier> monitoredItemList = new FdiList<MonitoredItemSpecifier>();
            List<LayoutSubscription> sentSubscribeRequests = new List<LayoutSubscription>();

            // Items unsubscribed before sending are left out of the server request and of
            // sentSubscribeRequests, whose entries match the results by position.
            foreach (var request in pendingSubscribeRequests)
            {
                if(!request.UnsubscribeRequested)
                {
                    // The client handle is echoed back in change notifications, which lets
                    // DataChangeCallback find the subscription.
                    MonitoredItemSpecifier monitoredItem = new MonitoredItemSpecifier(new NodeSpecifier(request.NodePath, _useOnlineDeviceModel), AttributeType.Value, request.ClientHandle, _revisedUpdateRate);
                    monitoredItemList.Add(monitoredItem);
                    sentSubscribeRequests.Add(request);
                }
            }

            // A batch whose items were all unsubscribed is not sent; a deferred uninitialization
            // that waited for them goes on now.
            if (sentSubscribeRequests.Count == 0)
            {
                UninitializeIfRequired();
                return;
            }
            
            try
            {
                TraceInfo(string.Format("Subscribing for {0} layout items.", monitoredItemList.Count));

                _deviceModel.BeginSubscribe(
                    _subscriptionId,
                    monitoredItemList,
                    false,
                    (IAsyncResult asyncResult) => OnLayoutSubscribeComplete(asyncResult, sentSubscribeRequests),
                    null
                );

                return;
            }
            catch(Exception ex)
            {
                TraceError("Failed to subscribe for layout items. Exception:" + ex?.ToString());

                // When BeginSubscribe throws, every item in the batch is dropped from the
                // dictionary and told Bad with no menu.
                foreach(var request in pendingSubscribeRequests)
                {
                    _layoutSubscriptions.Remove(request.ClientHandle);
                    request.LayoutUpdateCallback(StatusCode.Bad, null);
                }
            }
        }

        private void OnLayoutSubscribeComplete(IAsyncResult result, List<LayoutSubscription> pendingSubscribeRequests)
        {
            _ownerThread.BeginInvoke
            (
                new Action(() => OnLayoutSubscribeCompleteOnOwnerThread(result, pendingSubscribeRequests))
            );
        }

        /// <summary>
        /// Results are matched to requests by position, which relies on sentSubscribeRequests
        /// having the same order as the monitored item list.
        /// </summary>
        private void OnLayoutSubscribeCompleteOnOwnerThread(IAsyncResult result, List<LayoutSubscription> pendingSubscribeRequests)
        {
            FdiList<SubscribeResult> subscribeResultsList;
            
            try
            {
                subscribeResultsList = _deviceModel.EndSubscribe(result);
            }
            catch(Exception ex)
            {
                TraceError("Failed to subscribe for layout items. Exception:" + ex?.ToString());

                foreach (var request in pendingSubscribeRequests)
                {
                    _layoutSubscriptions.Remove(request.ClientHandle);
                    request.LayoutUpdateCallback(StatusCode.Bad, null);
                }

                UninitializeIfRequired();

                return;
            }

            // A missing result list or a count mismatch fails the whole batch, since results can
            // no longer be paired with requests.
            if (subscribeResultsList == null || subscribeResultsList.Count != pendingSubscribeRequests.Count)
            {
                TraceError("Invalid subscribe results received.");

                foreach (var request in pendingSubscribeRequests)
                {
                    _layoutSubscriptions.Remove(request.ClientHandle);
                    request.LayoutUpdateCallback(StatusCode.Bad, null);
                }

                UninitializeIfRequired();

                return;
            }

            for (int i = 0; i < pendingSubscribeRequests.Count; ++i)
            {
                LayoutSubscription request = pendingSubscribeRequests[i];
                SubscribeResult subscribeResult = subscribeResultsList[i];

                // Stored even for a failed result, so that a server-side item can still be
                // released by a later unsubscribe.
                request.MonitoredItemId = subscribeResult.MonitoredItemId;

                // Unsubscribe was called while this request was in flight; the entry is already
                // out of the dictionary, so its monitored item is released now.
                if (request.UnsubscribeRequested)
                {
                    AddPendingUnsubscribeItemAndPostUnsubscribeRequest(request);
                    continue;
                }

                switch(subscribeResult.ResultCode)
                {
                    case Fdi.DeviceAccess.StatusCode.Good:
                    case Fdi.DeviceAccess.StatusCode.Good_LocalOverride:
                    case Fdi.DeviceAccess.StatusCode.Good_Edited:
                    case Fdi.DeviceAccess.StatusCode.Good_PostActionFailed:
                    case Fdi.DeviceAccess.StatusCode.Good_DependentValueChanged:
                        // No callback here: the layout itself arrives later through
                        // DataChangeCallback.
                        request.RetryCount = 0;
                        continue;
                        
                    default:
                        //Retry subscribing
                        if (request.RetryCount < MaxRetryCount)
                        {
                            ++request.RetryCount;

                            TraceWarning("subscribe for layout nodepath '" + request.NodePath + "' completed with 'Bad_NodeInvalid' status code. Attempting to retry...:" + request.RetryCount);

                            // If the server created an item despite the failure, it is
                            // unsubscribed first, and OnLayoutUnsubscribeComplete queues the retry
                            // because RetryCount is above zero. Without an item the retry is
                            // queued directly, unless an uninitialization is waiting.
                            if (request.MonitoredItemId != null)
                            {
                                AddPendingUnsubscribeItemAndPostUnsubscribeRequest(request);
                            }
                            else if(_uninitializationCallback == null)
                            {
                                AddItemToSubscribeRetryList(request);
                            }

                            continue;
                        }


                        TraceError("Failed for layout nodepath '" + request.NodePath + "' even after" + MaxRetryCount.ToString() + "' retries.");

                        // After giving up the entry stays in the dictionary with no monitored
                        // item, and its callback gets the server's code with no menu.
                        request.RetryCount = 0;
                        request.LayoutUpdateCallback(subscribeResult.ResultCode, null);

                        break; 
                }
            }

            // Retries collected in this pass start the half-second timer.
            if(_subscribeRequestsToRetry != null)
            {
                PostSubscribeRetryRequest();
            }
        }

        /// <summary>
        /// Checks if any pending subscribe requests...
        /// If No, checks if uninitialize is requested.
        /// Posts uninitialize request, if required.
        /// </summary>
        private void UninitializeIfRequired()
        {
            // Posting defers the check until already-queued dispatcher work, such as a pending
            // subscribe batch, has run.
            _ownerThread.BeginInvoke
            (
                new Action(() => UninitializeIfRequiredOnOwnerThread())
            );
        }

        private bool UninitializeIfRequiredOnOwnerThread()
        {
            // Goes on only when no subscription is left, no subscribe batch is waiting and
            // Uninitialize stored a continuation; it returns true only when the delete was
            // started.
            if (_layoutSubscriptions.Count != 0 || _pendingSubscribeRequests != null || _uninitializationCallback == null)
            {
                return false;
            }

            if (_retryTimer.IsEnabled)
            {
                _retryTimer.Stop();
                _retryTimer.IsEnabled = false;
            }

            _subscribeRequestsToRetry = null;

            Action<Exception> uninitializationCallback = _uninitializationCallback;
            // Cleared before the delete so the continuation can be taken only once.
            _uninitializationCallback = null;
            DeleteSubscription(uninitializationCallback);

            return true;
        }
        private void AddPendingSubscribeItemAndPostSubscribeRequest(LayoutSubscription pendingSubscribe)
        {
            // The first item creates the list and posts one handler; later items join the same
            // list until it runs. For example, three Subscribe calls in one dispatcher turn give
            // one BeginSubscribe with three items.
            if (_pendingSubscribeRequests == null)
            {
                _pendingSubscribeRequests = new List<LayoutSubscription>();
                _ownerThread.BeginInvoke(new Action(HandlePendingSubscribeRequests));
            }

            _pendingSubscribeRequests.Add(pendingSubscribe);
        }

        internal void Unsubscribe(uint clientHandle)
        {
            LayoutSubscription subscription;

            if (!_layoutSubscriptions.TryGetValue(clientHandle, out subscription))
            {
                return;
            }

            // Removing the entry at once stops DataChangeCallback from delivering further updates
            // to this handle.
            _layoutSubscriptions.Remove(clientHandle);

            //Unsubscribe if subscription has been created...
            if(subscription.MonitoredItemId != null && subscription.RetryCount == 0)
            {
                AddPendingUnsubscribeItemAndPostUnsubscribeRequest(subscription);
            }
            else
            {
                subscription.UnsubscribeRequested = true;
            }
        }

        private void HandlePendingUnsubscribeRequests()
        {
            List<LayoutSubscription> pendingUnsubscribeRequests = _pendingUnsubscribeRequests;

            // As with subscribes, clearing the field lets later unsubscribes form a new batch.
            _pendingUnsubscribeRequests = null;

            FdiList<MonitoredItemId> monitoredItemsList = new FdiList<MonitoredItemId>();
            // The ids keep the request order, which the completion uses to compare counts.
            monitoredItemsList.AddRange(pendingUnsubscribeRequests.Select(req => req.MonitoredItemId));

            try
            {
                TraceInfo(string.Format("Unsubscribing for {0} layout items.", monitoredItemsList.Count));

                _deviceModel.BeginUnsubscribe(
                    _subscriptionId,
                    monitoredItemsList,
                    (IAsyncResult ar) => OnLayoutUnsubscribeComplete(ar, pendingUnsubscribeRequests),
                    null);

                return;
            }
            catch(Exception ex)
            {
                // A synchronous failure is only traced; the items keep their monitored ids.
                TraceError("Failed to unsubscribe for layout items. Exception:" + ex?.ToString());
            }
        }

        private void OnLayoutUnsubscribeComplete(IAsyncResult result, List<LayoutSubscription> pendingUnsubscribeRequests)
        {
            _ownerThread.BeginInvoke
            (
                new Action(() =>
                {
                    FdiList<UnsubscribeResult> unsubscribeResultsList = null;
                    
                    try
                    {
                        unsubscribeResultsList = _deviceModel.EndUnsubscribe(result);
                    }
                    catch (Exception ex)
                    {
                        TraceError("Failed to unsubscribe for layout items. Exception:" + ex?.ToString());
                    }

                    // Result problems are only traced; every request below is processed whatever
                    // the outcome.
                    if (unsubscribeResultsList == null)
                    {
                        TraceError("Unsubscribe results are null.");
                    }
                    else if (unsubscribeResultsList.Count != pendingUnsubscribeRequests.Count)
                    {
                        TraceError("Invalid unsubscribe results count recevied. Expected: " + pendingUnsubscribeRequests.Count.ToString() + " Received: " + unsubscribeResultsList.Count.ToString());
                    }
                    else if (unsubscribeResultsList.Any(res => res.ResultCode != StatusCode.Good))
                    {
                        TraceError("Unsubscribe returned bad result code.");
                    }

                    foreach(var request in pendingUnsubscribeRequests)
                    {
                        request.MonitoredItemId = null;
                        // Items unsubscribed as part of a retry and not given up by the client are
                        // queued to subscribe again.
                        if (!request.UnsubscribeRequested && request.RetryCount > 0)
                        {
                            AddItemToSubscribeRetryList(request);
                        }
                    }

                    // Once the subscription delete has started, no retry is scheduled.
                    if (UninitializeIfRequiredOnOwnerThread())
                    {
                        return;
                    }

                    // The timer is started only when it is idle; retries added while it runs are
                    // picked up by its next tick.
                    if(_subscribeRequestsToRetry != null && !_retryTimer.IsEnabled)
                    {
                        PostSubscribeRetryRequest();
                    }
                })
            );
        }

        /// <summary>
        /// Batches unsubscribes the same way AddPendingSubscribeItemAndPostSubscribeRequest batches
        /// subscribes.
        /// </summary>
        private void AddPendingUnsubscribeItemAndPostUnsubscribeRequest(LayoutSubscription pendingUnsubscribe)
        {
            if (_pendingUnsubscribeRequests == null)
            {
                _pendingUnsubscribeRequests = new List<LayoutSubscription>();
                _ownerThread.BeginInvoke(new Action(HandlePendingUnsubscribeRequests));
            }

            _pendingUnsubscribeRequests.Add(pendingUnsubscribe);
        }

        private void PostSubscribeRetryRequest()
        {
            //retry in 0.5 seconds...
            _retryTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _retryTimer.IsEnabled = true;
            _retryTimer.Tick += OnSubscribeRetryTimerTick;
            _retryTimer.Start();
        }

        private void OnSubscribeRetryTimerTick(object sender, EventArgs eventArgs)
        {
            if (_retryTimer.IsEnabled)
            {
                _retryTimer.Stop();
                _retryTimer.IsEnabled = false;
            }

            if (_subscribeRequestsToRetry == null)
                return;

            List<LayoutSubscription> itemsToRetry = _subscribeRequestsToRetry;
            _subscribeRequestsToRetry = null;

            foreach (var itemToRetry in itemsToRetry)
            {
                if(!itemToRetry.UnsubscribeRequested)
                {
                    AddPendingSubscribeItemAndPostSubscribeRequest(itemToRetry);
                }
            }
        }

        private void AddItemToSubscribeRetryList(LayoutSubscription layoutSubscriptionToRetry)
        {
            if (_subscribeRequestsToRetry == null)
            {
                _subscribeRequestsToRetry = new List<LayoutSubscription>();
            }

            _subscribeRequestsToRetry.Add(layoutSubscriptionToRetry);
        }

        private void DataChangeCallback(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> values)
        {
            _ownerThread.BeginInvoke
            (
                new Action(() =>
                {
                    // Notifications from a deleted or replaced subscription fail this comparison,
                    // including after DeleteSubscription has cleared the field.
                    if (!Object.Equals(_subscriptionId, subscriptionId))
                    {
                        TraceError("SubscriptionId received in DataChangeCallback is either null or invalid.");
                        return;
                    }

                    if (values == null || values.Count <= 0)
                        return;

                    foreach (var value in values)
                    {
                        LayoutSubscription subscription;

                        // Handles no longer in the dictionary, such as unsubscribed ones, are
                        // ignored.
                        if (_layoutSubscriptions.TryGetValue(value.ClientHandle, out subscription))
                        {
                            MenuT layoutInformation = ExtractLayoutInfomration(value.Value);
                            // Values that do not parse into a MenuT are skipped without calling
                            // back.
                            if (layoutInformation != null)
                            {
                                subscription.LayoutUpdateCallback(value.StatusCode, layoutInformation);
                            }
                        }
                    }
                })
            );
        }

        private MenuT ExtractLayoutInfomration(DataValue dataValue)
        {
            // A layout must arrive as a non-null value of string DataType; anything else is traced
            // and yields null.
            if (dataValue == null || dataValue.Value == null || dataValue.DataType != DataType.String)
            {
                TraceError("Invalid layout update received. Reason: layout update is either null or value is not of type string.");
                return null;
            }

            string uidXml = dataValue.Value as string;

            if (uidXml == null)
            {
                TraceError("Invalid layout update received. Layout update is not a valid layout xml string.");
                return null;
            }

            UidLayoutInformation layoutInformation = UidXmlSerializer.Deserialize(uidXml, _validateUidInput, _trace);

            if (layoutInformation == null)
                return null;

            // Returns null when the deserialized root item is not a MenuT.
            return layoutInformation.Item as MenuT;
        }

        private void TraceError(string message)
        {
            // All trace helpers do nothing when the renderer state provided no trace.
            _trace?.TraceEvent(TraceEventTypes.Error, string.Empty, message);
        }

        private void TraceWarning(string message)
        {
            _trace?.TraceEvent(TraceEventTypes.Warning, string.Empty, message);
        }

        private void TraceInfo(string message)
        {
            _trace?.TraceEvent(TraceEventTypes.Information, string.Empty, message);
        }

        /// <summary>
        /// Holds the per-handle state shared by the subscribe, unsubscribe, retry and notification
        /// paths.
        /// </summary>
        private sealed class LayoutSubscription
        {
            private readonly string _nodePath;
            private readonly uint _clientHandle;
            private readonly Action<Fdi.DeviceAccess.StatusCode, MenuT> _layoutUpdateCallback;

            /// <summary>
            /// Null means no monitored item currently exists for this entry on the server.
            /// </summary>
            private MonitoredItemId _monitoredItemId;

            public LayoutSubscription(string nodePath, uint clientHandle, Action<Fdi.DeviceAccess.StatusCode, MenuT> layoutUpdateCallback)
            {
                _nodePath = nodePath;
                _clientHandle = clientHandle;
                _layoutUpdateCallback = layoutUpdateCallback;

                _monitoredItemId = null;
            }

            public string NodePath { get { return _nodePath; } }

            public uint ClientHandle { get { return _clientHandle; } }

            public MonitoredItemId MonitoredItemId { get { return _monitoredItemId; } set { _monitoredItemId = value; } }

            /// <summary>
            /// Set when the client unsubscribes while a server request or retry for this entry is
            /// still outstanding.
            /// </summary>
            public bool UnsubscribeRequested { get; set; }

            public Action<Fdi.DeviceAccess.StatusCode, MenuT> LayoutUpdateCallback { get { return _layoutUpdateCallback; } }

            /// <summary>
            /// Counts retries already made, from 0 to MaxRetryCount, and is 0 again once the subscribe
            /// succeeds or gives up. A non-zero value sends Unsubscribe down the deferred path.
            /// </summary>
            public uint RetryCount { get; set; }
        }

        /// <summary>
        /// Limits the retries after the first failed subscribe, so up to eleven attempts are made
        /// in all.
        /// </summary>
        private const int MaxRetryCount = 10;
        private readonly bool _useOnlineDeviceModel;
        private readonly Dictionary<uint, LayoutSubscription> _layoutSubscriptions;
        private readonly Action<Exception> _initializationCompletionCallback;

        /// <summary>
        /// Zero until the subscription is created; then the server's revised rate.
        /// </summary>
        private uint _revisedUpdateRate;

        private Exception _initializationException;
        private bool _uninitializationRequested;
        private Action<Exception> _uninitializationCallback;

        private SubscriptionId _subscriptionId;
        private uint _nextClientHandle;
        /// <summary>
        /// Null when no subscribe batch is waiting to be sent; UninitializeIfRequiredOnOwnerThread
        /// waits while it is set.
        /// </summary>
        private List<LayoutSubscription> _pendingSubscribeRequests;
        private List<LayoutSubscription> _pendingUnsubscribeRequests;
        /// <summary>
        /// Null when no retries are queued; filled by AddItemToSubscribeRetryList and emptied by
        /// each timer tick.
        /// </summary>
        private List<LayoutSubscription> _subscribeRequestsToRetry;
    }
}
