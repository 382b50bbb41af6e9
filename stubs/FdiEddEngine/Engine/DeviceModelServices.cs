// Stand-in, not the EDD engine: a plain engine over the device models in DeviceModel.cs (the HART one for a
// HART package, the plain one for a package of another protocol). Offline values are kept in memory; online
// values are read and written through the host's IDeviceCommunication as HART transactions, so every online
// access really travels to the device. Each call runs on its own worker and
// answers through its callback, as the native engine does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fdi.DeviceModelServices.Managed.Communication;
using Fdi.DeviceModelServices.Managed.Errors;
using FdiStatusCode = Fdi.DeviceAccess.StatusCode;

namespace Fdi.DeviceModelServices.Managed.Engine
{
    internal sealed class DeviceModelServices : IDeviceModelServices
    {
        private const int TransactionTimeout = 30000;

        private sealed class Context
        {
            public EditContext Parent;
            public readonly Dictionary<string, Value> Changes = new Dictionary<string, Value>(StringComparer.OrdinalIgnoreCase);
        }

        private sealed class Subscription
        {
            public EditContext EditContext;
            public IDataChangeCallback Callback;
            public readonly Dictionary<uint, MonitoredItemSpecifier> Items = new Dictionary<uint, MonitoredItemSpecifier>();
        }

        private readonly object _Sync = new object();
        private readonly Dictionary<string, Value> _Offline = HartDeviceModel.Parameters.ToDictionary(p => p.NodePath, p => p.InitialValue, StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<uint, Context> _Contexts = new Dictionary<uint, Context>();
        private readonly Dictionary<uint, Subscription> _Subscriptions = new Dictionary<uint, Subscription>();
        private readonly ConcurrentDictionary<string, bool> _Cancelled = new ConcurrentDictionary<string, bool>();
        private DeviceModelConfiguration _Configuration;
        private ModelDefinition _Model;
        private IDeviceCommunication _Communication;
        private int _NextId = 2;
        private int _TransactionCounter;

        public void StartConfigure(CallIdentifier callIdentifier, DeviceModelConfiguration configuration, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                // Only the existence of the package folder is checked, and nothing inside it is
                // read: the model is picked from the protocol alone, either the built-in HART
                // model or an empty one. This differs from the engine, which loads the device
                // description that the package holds.
                if (configuration == null || !System.IO.Directory.Exists(configuration.PackagePath))
                {
                    throw new EngineException(new ConfigurationFailedError($"The device package folder '{configuration?.PackagePath}' does not exist.", StatusCode.ErrorGeneral));
                }
                _Model = configuration.Protocol == CommunicationProtocol.Hart ? ModelDefinition.Hart : ModelDefinition.Plain;
                _Configuration = configuration;
                Log($"configured for {configuration.PackagePath}");
                return VoidResult.Value;
            });
        }

        public void StartCancel(CallIdentifier callIdentifier)
        {
            _Cancelled[callIdentifier.Identifier] = true;
        }

        public void StartEnableCommunication(CallIdentifier callIdentifier, IDeviceCommunication deviceCommunication, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                _Communication = deviceCommunication ?? throw new EngineException(new Error("No device communication given", StatusCode.FdiInvalidState));
                return VoidResult.Value;
            });
        }

        public void StartDisableCommunication(CallIdentifier callIdentifier, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                _Communication = null;
                return VoidResult.Value;
            });
        }

        public void StartInvalidateCache(CallIdentifier callIdentifier, ICallback<VoidResult> callback)
        {
            // Online values are never cached here: every online read goes to the device.
            Run(callIdentifier, callback, () => VoidResult.Value);
        }

        public void StartCreateEditContext(CallIdentifier callIdentifier, EditContext parentEditContext, ICallback<EditContext> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    CheckContext(parentEditContext);
                    var editContext = new EditContext((uint)Interlocked.Increment(ref _NextId), parentEditContext.Type);
                    _Contexts.Add(editContext.Id, new Context { Parent = parentEditContext });
                    return editContext;
                }
            });
        }

        public void StartCloseEditContext(CallIdentifier callIdentifier, EditContext editContext, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    if (IsRoot(editContext))
                    {
                        throw new EngineException(new Error("A root edit context cannot be closed", StatusCode.FdiInvalidState));
                    }
                    if (_Contexts.Values.Any(c => c.Parent == editContext))
                    {
                        throw new EngineException(new Error("The edit context has open child contexts", StatusCode.FdiInvalidState));
                    }
                    if (!_Contexts.Remove(editContext.Id))
                    {
                        throw new EngineException(new UnknownEditContextError($"Unknown edit context {editContext}", StatusCode.FdiInvalidState));
                    }
                    return VoidResult.Value;
                }
            });
        }

        public void StartCommit(CallIdentifier callIdentifier, EditContext editContext, bool applyChanges, ICallback<CommitResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                Context context;
                List<KeyValuePair<string, Value>> changes;
                lock (_Sync)
                {
                    CheckContext(editContext);
                    if (IsRoot(editContext))
                    {
                        throw new EngineException(new Error("A root edit context has nothing to commit", StatusCode.FdiNothingToDo));
                    }
                    context = _Contexts[editContext.Id];
                    changes = context.Changes.ToList();
                    context.Changes.Clear();
                }
                var failed = new List<CommitParameter>();
                if (applyChanges)
                {
                    foreach (var change in changes)
                    {
                        var result = WriteInto(callIdentifier, context.Parent, change.Key, change.Value);
                        if (result.ResultCode != FdiStatusCode.Good)
                        {
                            var definition = _Model.FindParameter(change.Key);
                            failed.Add(new CommitParameter(definition.Name, definition.Label, result.ResultCode, result.InnerErrorInfo?.ErrorText));
                        }
                    }
                }
                return new CommitResult(failed.Count == 0 ? FdiStatusCode.Good : FdiStatusCode.Bad, failed);
            });
        }

        public void StartGetModifiedParameters(CallIdentifier callIdentifier, EditContext editContext, ICallback<IEnumerable<Parameter>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    CheckContext(editContext);
                    if (IsRoot(editContext))
                    {
                        return new List<Parameter>();
                    }
                    return _Contexts[editContext.Id].Changes
                        .Select(c => new Parameter(c.Key, Convert.ToString(c.Value.GetObject(), CultureInfo.InvariantCulture))).ToList();
                }
            });
        }

        public void StartBrowse(CallIdentifier callIdentifier, EditContext editContext, string nodePath, ICallback<IEnumerable<BrowseResult>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                CheckContext(editContext);
                var path = (nodePath ?? string.Empty).TrimEnd('/');
                IEnumerable<BrowseResult> children;
                if (path.Length == 0)
                {
                    children = new[] { new BrowseResult(HartDeviceModel.ParameterSet, "ParameterSet", "Parameters"), new BrowseResult(HartDeviceModel.ActionSet, "ActionSet", "Methods") }
                        .Concat(_Model.Menus.Select(m => new BrowseResult(m.Key, m.Key.TrimStart('/'), m.Value)));
                }
                else if (string.Equals(path, HartDeviceModel.ParameterSet, StringComparison.OrdinalIgnoreCase))
                {
                    children = _Model.Parameters.Select(p => new BrowseResult(p.NodePath, p.Name, p.Label));
                }
                else if (string.Equals(path, HartDeviceModel.ActionSet, StringComparison.OrdinalIgnoreCase))
                {
                    children = _Model.Actions.Select(a => new BrowseResult(a.NodePath, a.NodePath.Substring(a.NodePath.LastIndexOf('/') + 1), a.Label));
                }
                else if (_Model.MenuItems.TryGetValue(path, out var items))
                {
                    children = items.Select(name => _Model.FindParameter(HartDeviceModel.ParameterSet + "/" + name)).Select(p => new BrowseResult(p.NodePath, p.Name, p.Label));
                }
                else if (_Model.FindParameter(path) != null || _Model.FindAction(path) != null)
                {
                    children = Enumerable.Empty<BrowseResult>();
                }
                else
                {
                    throw new EngineException(new Error($"Unknown node '{nodePath}'", StatusCode.FdiInvalidNode));
                }
                return children.ToList();
            });
        }

        public void StartRead(CallIdentifier callIdentifier, EditContext editContext, IEnumerable<ReadSpecifier> readSpecifiers, ICallback<IEnumerable<ReadResult>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                CheckContext(editContext);
                return readSpecifiers.Select(specifier => specifier == null ? null : Read(callIdentifier, editContext, specifier.NodePath, specifier.Attribute)).ToList();
            });
        }

        public void StartWrite(CallIdentifier callIdentifier, EditContext editContext, IEnumerable<WriteSpecifier> writeSpecifiers, ICallback<IEnumerable<WriteResult>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                CheckContext(editContext);
                return writeSpecifiers.Select(specifier => specifier == null ? null : WriteInto(callIdentifier, editContext, specifier.NodePath, specifier.Value)).ToList();
            });
        }

        public void StartCreateSubscription(CallIdentifier callIdentifier, EditContext editContext, uint requestedUpdateRate, IDataChangeCallback dataChangeCallback, ICallback<CreateSubscriptionResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    CheckContext(editContext);
                    var id = (uint)Interlocked.Increment(ref _NextId);
                    _Subscriptions.Add(id, new Subscription { EditContext = editContext, Callback = dataChangeCallback });
                    // The requested update rate is returned unrevised, and nothing ever samples at
                    // it. Here, items are reported once when they are subscribed and then only
                    // after a write through the same edit context. This differs from the engine,
                    // whose subscriptions keep reporting their items' changes at the update rate.
                    return new CreateSubscriptionResult(new SubscriptionId(id), requestedUpdateRate);
                }
            });
        }

        public void StartDeleteSubscription(CallIdentifier callIdentifier, SubscriptionId subscriptionId, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    if (!_Subscriptions.Remove(subscriptionId.Id))
                    {
                        throw new EngineException(new Error($"Unknown subscription {subscriptionId.Id}", StatusCode.FdiInvalidSubscriptionId));
                    }
                    return VoidResult.Value;
                }
            });
        }

        public void StartSubscribe(CallIdentifier callIdentifier, SubscriptionId subscriptionId, IEnumerable<MonitoredItemSpecifier> monitoredItems, ICallback<IEnumerable<SubscribeResult>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                Subscription subscription;
                var results = new List<SubscribeResult>();
                var added = new List<MonitoredItemSpecifier>();
                lock (_Sync)
                {
                    if (!_Subscriptions.TryGetValue(subscriptionId.Id, out subscription))
                    {
                        throw new EngineException(new Error($"Unknown subscription {subscriptionId.Id}", StatusCode.FdiInvalidSubscriptionId));
                    }
                    foreach (var item in monitoredItems)
                    {
                        if (_Model.FindParameter(item.NodeId) == null)
                        {
                            results.Add(new SubscribeResult(FdiStatusCode.Bad_NodeInvalid, new MonitoredItemId(0), 0));
                            continue;
                        }
                        var id = (uint)Interlocked.Increment(ref _NextId);
                        subscription.Items.Add(id, item);
                        added.Add(item);
                        // The sampling interval is returned exactly as requested. The item's array
                        // index range is stored but never applied when its value is read for a
                        // notification, so the whole value is always sent. This differs from the
                        // engine, which reports only the requested slice.
                        results.Add(new SubscribeResult(FdiStatusCode.Good, new MonitoredItemId(id), item.SamplingInterval));
                    }
                }
                // The first notification carries the current values of the new items.
                Task.Factory.StartNew(() => Notify(callIdentifier, subscriptionId, subscription, added), TaskCreationOptions.LongRunning);
                return results;
            });
        }

        public void StartUnsubscribe(CallIdentifier callIdentifier, SubscriptionId subscriptionId, IEnumerable<MonitoredItemId> monitoredItemIds, ICallback<IEnumerable<UnsubscribeResult>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    if (!_Subscriptions.TryGetValue(subscriptionId.Id, out var subscription))
                    {
                        throw new EngineException(new Error($"Unknown subscription {subscriptionId.Id}", StatusCode.FdiInvalidSubscriptionId));
                    }
                    return monitoredItemIds.Select(id => new UnsubscribeResult(subscription.Items.Remove(id.Id) ? FdiStatusCode.Good : FdiStatusCode.Bad_NodeInvalid)).ToList();
                }
            });
        }

        public void StartInvokeAction(CallIdentifier callIdentifier, EditContext editContext, string nodePath, ICallback<Value> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                CheckContext(editContext);
                var action = _Model.FindAction(nodePath) ?? throw new EngineException(new Error($"Unknown method '{nodePath}'", StatusCode.FdiInvalidNode));
                return action.Result(Transact(callIdentifier, action.Command, Array.Empty<byte>()));
            });
        }

        public void StartUpload(CallIdentifier callIdentifier, IUpDownloadDialog dialog, ICallback<UploadResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                var parameters = _Model.Parameters.Where(p => p.Upload).ToList();
                for (var i = 0; i < parameters.Count; i++)
                {
                    Progress(callIdentifier, dialog, i, parameters.Count, parameters[i].Label);
                    var value = parameters[i].Decode(Transact(callIdentifier, parameters[i].ReadCommand, Array.Empty<byte>()));
                    lock (_Sync)
                    {
                        _Offline[parameters[i].NodePath] = value;
                    }
                }
                Progress(callIdentifier, dialog, parameters.Count, parameters.Count, string.Empty);
                return new UploadResult();
            });
        }

        public void StartDownload(CallIdentifier callIdentifier, IUpDownloadDialog dialog, ICallback<DownloadResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                var parameters = _Model.Parameters.Where(p => p.Download).ToList();
                for (var i = 0; i < parameters.Count; i++)
                {
                    Progress(callIdentifier, dialog, i, parameters.Count, parameters[i].Label);
                    Value value;
                    lock (_Sync)
                    {
                        value = _Offline[parameters[i].NodePath];
                    }
                    Transact(callIdentifier, parameters[i].WriteCommand, parameters[i].Encode(value, OfflineValue));
                }
                Progress(callIdentifier, dialog, parameters.Count, parameters.Count, string.Empty);
                return new DownloadResult();
            });
        }

        public void StartGetOfflineParameters(CallIdentifier callIdentifier, ICallback<IEnumerable<Parameter>> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    return _Model.Parameters.Where(p => p.Download)
                        .Select(p => new Parameter(p.NodePath, Convert.ToString(_Offline[p.NodePath].GetObject(), CultureInfo.InvariantCulture))).ToList();
                }
            });
        }

        public void StartSetOfflineParameters(CallIdentifier callIdentifier, IEnumerable<Parameter> parameters, ICallback<VoidResult> callback)
        {
            Run(callIdentifier, callback, () =>
            {
                lock (_Sync)
                {
                    foreach (var parameter in parameters)
                    {
                        var definition = _Model.FindParameter(parameter.NodePath);
                        if (definition != null)
                        {
                            _Offline[definition.NodePath] = HartDeviceModel.Parse(definition, parameter.Value);
                        }
                    }
                    return VoidResult.Value;
                }
            });
        }

        private ReadResult Read(CallIdentifier callIdentifier, EditContext editContext, string nodePath, AttributeType attribute)
        {
            var definition = _Model.FindParameter(nodePath);
            if (definition == null)
            {
                return new ReadResult(null, FdiStatusCode.Bad_NodeInvalid, DateTime.Now, new InnerErrorInfo("NodeInvalid", $"Unknown node '{nodePath}'", "en"));
            }
            if (attribute == AttributeType.Label)
            {
                return new ReadResult(new StringValue(definition.Label), FdiStatusCode.Good, DateTime.Now, null);
            }
            if (attribute == Fdi.DeviceAccess.AttributeType.EngineeringUnits)
            {
                return new ReadResult(definition.Unit == null ? null : new EUInfoValue(definition.Unit), FdiStatusCode.Good, DateTime.Now, null);
            }
            try
            {
                return new ReadResult(ValueIn(callIdentifier, editContext, definition), FdiStatusCode.Good, DateTime.Now, null);
            }
            catch (EngineException exception)
            {
                return new ReadResult(null, FdiStatusCode.Bad_DeviceFailure, DateTime.Now, new InnerErrorInfo(exception.Error.StatusCode.ToString(), exception.Error.Message, "en"));
            }
        }

        /// <summary>A value as an edit context sees it: its own change, else its parent's value, down to a root.</summary>
        private Value ValueIn(CallIdentifier callIdentifier, EditContext editContext, ParameterDefinition definition)
        {
            lock (_Sync)
            {
                while (!IsRoot(editContext))
                {
                    var context = _Contexts[editContext.Id];
                    if (context.Changes.TryGetValue(definition.NodePath, out var changed))
                    {
                        return changed;
                    }
                    editContext = context.Parent;
                }
                if (editContext.Type == EditContextType.OfflineCache)
                {
                    return _Offline[definition.NodePath];
                }
            }
            return definition.Decode(Transact(callIdentifier, definition.ReadCommand, Array.Empty<byte>()));
        }

        private WriteResult WriteInto(CallIdentifier callIdentifier, EditContext editContext, string nodePath, Value value)
        {
            var definition = _Model.FindParameter(nodePath);
            if (definition == null)
            {
                return new WriteResult(FdiStatusCode.Bad_NodeInvalid, new InnerErrorInfo("NodeInvalid", $"Unknown node '{nodePath}'", "en"));
            }
            if (definition.WriteCommand == 0)
            {
                return new WriteResult(FdiStatusCode.Bad_NotWritable, new InnerErrorInfo("NotWritable", $"'{nodePath}' cannot be written", "en"));
            }
            value = HartDeviceModel.Coerce(definition, value);
            try
            {
                if (editContext == EditContext.OnlineRoot)
                {
                    Transact(callIdentifier, definition.WriteCommand, definition.Encode(value, node => ValueIn(callIdentifier, EditContext.OnlineRoot, _Model.FindParameter(node))));
                }
                else
                {
                    lock (_Sync)
                    {
                        if (editContext == EditContext.OfflineRoot)
                        {
                            _Offline[definition.NodePath] = value;
                        }
                        else
                        {
                            _Contexts[editContext.Id].Changes[definition.NodePath] = value;
                        }
                    }
                }
            }
            catch (EngineException exception)
            {
                return new WriteResult(FdiStatusCode.Bad_DeviceFailure, new InnerErrorInfo(exception.Error.StatusCode.ToString(), exception.Error.Message, "en"));
            }
            NotifyChanged(callIdentifier, editContext, definition.NodePath);
            return new WriteResult(FdiStatusCode.Good, null);
        }

        private Value OfflineValue(string nodePath)
        {
            lock (_Sync)
            {
                return _Offline[nodePath];
            }
        }

        private void NotifyChanged(CallIdentifier callIdentifier, EditContext editContext, string nodePath)
        {
            List<KeyValuePair<uint, Subscription>> subscriptions;
            lock (_Sync)
            {
                subscriptions = _Subscriptions.Where(s => s.Value.EditContext == editContext).ToList();
            }
            foreach (var subscription in subscriptions)
            {
                List<MonitoredItemSpecifier> items;
                lock (_Sync)
                {
                    items = subscription.Value.Items.Values.Where(i => string.Equals(i.NodeId, nodePath, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                if (items.Count > 0)
                {
                    Task.Factory.StartNew(() => Notify(callIdentifier, new SubscriptionId(subscription.Key), subscription.Value, items), TaskCreationOptions.LongRunning);
                }
            }
        }

        private void Notify(CallIdentifier callIdentifier, SubscriptionId subscriptionId, Subscription subscription, List<MonitoredItemSpecifier> items)
        {
            if (items.Count == 0 || subscription.Callback == null)
            {
                return;
            }
            var notifications = items.Select(item =>
            {
                var result = Read(callIdentifier, subscription.EditContext, item.NodeId, item.Attribute);
                return new ChangeNotificationData(result.Value, result.StatusCode, item.ClientHandle, result.InnerErrorInfo);
            }).ToList();
            try
            {
                subscription.Callback.OnDataChanged(subscriptionId, notifications);
            }
            catch (Exception exception)
            {
                Log("data change callback failed: " + exception.Message);
            }
        }

        private void Progress(CallIdentifier callIdentifier, IUpDownloadDialog dialog, int done, int count, string message)
        {
            dialog?.StartUpdateProgressInfo(callIdentifier, count == 0 ? 100f : 100f * done / count, message, new Callback<VoidResult>(_ => { }, _ => { }));
        }

        /// <summary>Sends one HART command through the host and waits for its answer; gives the reply data after response code and device status.</summary>
        private byte[] Transact(CallIdentifier callIdentifier, ushort command, byte[] requestData)
        {
            ThrowIfCancelled(callIdentifier);
            var communication = _Communication ?? throw new EngineException(new Error("Device communication is not enabled", StatusCode.FdiInvalidState));
            var request = new HartTransactionRequest($"{callIdentifier.Identifier}.{Interlocked.Increment(ref _TransactionCounter)}", command, requestData);
            IEnumerable<TransactionResponse> responses = null;
            Error error = null;
            using (var done = new ManualResetEventSlim())
            {
                var transactionCall = new CallIdentifier(request.GetTransactionId());
                communication.StartTransactions(transactionCall, new TransactionRequest[] { request }, new Callback<IEnumerable<TransactionResponse>>(
                    result => { responses = result; done.Set(); },
                    failure => { error = failure; done.Set(); }));
                if (!done.Wait(TransactionTimeout))
                {
                    communication.CancelTransactions(transactionCall);
                    throw new EngineException(new Error($"HART command {command} timed out", StatusCode.FdiTimeout));
                }
            }
            if (error != null)
            {
                throw new EngineException(error);
            }
            var response = responses?.OfType<HartTransactionResponse>().FirstOrDefault()
                ?? throw new EngineException(new Error($"No answer to HART command {command}", StatusCode.ErrorGeneral));
            var errorInfo = response.GetErrorInfo();
            if (errorInfo != null)
            {
                throw new EngineException(new Error($"HART command {command}: {errorInfo.GetError()} {errorInfo.GetErrorDescriptor()}", StatusCode.ErrorGeneral));
            }
            var reply = response.GetReplyData() ?? Array.Empty<byte>();
            // Response codes 1..7 and 16..31 are errors (8 and up to 15 are warnings in HART).
            if (reply.Length < 2 || (reply[0] != 0 && (reply[0] < 8 || reply[0] >= 16)))
            {
                throw new EngineException(new Error($"HART command {command} refused with response code {(reply.Length > 0 ? reply[0] : -1)}", StatusCode.ErrorGeneral));
            }
            return reply.Skip(2).ToArray();
        }

        private void ThrowIfCancelled(CallIdentifier callIdentifier)
        {
            if (_Cancelled.TryRemove(callIdentifier.Identifier, out _))
            {
                throw new EngineException(new Error("Cancelled", StatusCode.FdiUserCancel));
            }
        }

        private void CheckContext(EditContext editContext)
        {
            lock (_Sync)
            {
                if (editContext == null || (!IsRoot(editContext) && !_Contexts.ContainsKey(editContext.Id)))
                {
                    throw new EngineException(new UnknownEditContextError($"Unknown edit context {editContext}", StatusCode.FdiInvalidState));
                }
            }
        }

        private static bool IsRoot(EditContext editContext) => editContext == EditContext.OnlineRoot || editContext == EditContext.OfflineRoot;

        private void Log(string message)
        {
            var logging = _Configuration?.Logging;
            if (logging != null && logging.IsInfoEnabled)
            {
                logging.LogInfo("FdiEddEngine(stand-in)", message);
            }
        }

        private void Run<T>(CallIdentifier callIdentifier, ICallback<T> callback, Func<T> work)
        {
            Task.Factory.StartNew(() =>
            {
                T result;
                try
                {
                    ThrowIfCancelled(callIdentifier);
                    result = work();
                }
                catch (EngineException exception)
                {
                    callback.OnFailed(callIdentifier, exception.Error);
                    return;
                }
                catch (Exception exception)
                {
                    callback.OnFailed(callIdentifier, new Error(exception.Message, StatusCode.Dms_ERR_Exception));
                    return;
                }
                callback.OnFinished(callIdentifier, result);
            }, TaskCreationOptions.LongRunning);
        }

        private sealed class EngineException : Exception
        {
            public EngineException(Error error) : base(error.Message)
            {
                Error = error;
            }

            public Error Error { get; }
        }

        private sealed class Callback<T> : ICallback<T>
        {
            private readonly Action<T> _Finished;
            private readonly Action<Error> _Failed;

            public Callback(Action<T> finished, Action<Error> failed)
            {
                _Finished = finished;
                _Failed = failed;
            }

            public void OnFinished(CallIdentifier callIdentifier, T result) => _Finished(result);

            public void OnFailed(CallIdentifier callIdentifier, Error error) => _Failed(error);
        }
    }
}
