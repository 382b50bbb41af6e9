using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.JsonRpc
{
    /// <summary>
    /// JSON-RPC 2.0 over one connection: answers the page's calls through the executor and sends
    /// this side's calls and notifications, matching answers to calls by id.
    /// </summary>
    public class Dispatcher
    {
        private readonly Executor _executor;
        private readonly Func<string, Task> _send;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<long, TaskCompletionSource<JToken>> _pendingCalls =
            new ConcurrentDictionary<long, TaskCompletionSource<JToken>>();
        private long _lastId;

        public Dispatcher(Executor executor, Func<string, Task> send)
        {
            _executor = executor ?? throw new ArgumentNullException(nameof(executor));
            _send = send ?? throw new ArgumentNullException(nameof(send));
        }

        /// <summary>
        /// Handles one received message: a call or notification of the page, or the answer to a call of ours.
        /// </summary>
        public void OnMessageReceived(string message)
        {
            var json = JObject.Parse(message);
            var id = json["id"];
            if (json["method"] != null)
            {
                // Not awaited: a method may itself call the page and wait for an answer that
                // arrives through this same receive loop.
                _ = ExecuteAsync(json.Value<string>("method"), id);
            }
            else if (id != null && _pendingCalls.TryRemove(id.Value<long>(), out var call))
            {
                var error = json["error"];
                if (error != null && error.Type != JTokenType.Null)
                {
                    call.TrySetException(new InvalidOperationException("JSON-RPC error: " + error.ToString()));
                }
                else
                {
                    call.TrySetResult(json["result"]);
                }
            }
        }

        public Task NotifyAsync(string method, object[] args) => SendAsync(Request(method, args));

        public Task<JToken> CallAsync(string method, object[] args)
        {
            var id = Interlocked.Increment(ref _lastId);
            var call = new TaskCompletionSource<JToken>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingCalls[id] = call;
            var request = Request(method, args);
            request["id"] = id;
            SendAsync(request).ContinueWith(t =>
            {
                _pendingCalls.TryRemove(id, out _);
                call.TrySetException(t.Exception.InnerExceptions);
            }, TaskContinuationOptions.OnlyOnFaulted);
            return call.Task;
        }

        private async Task ExecuteAsync(string method, JToken id)
        {
            var answer = new JObject { ["jsonrpc"] = "2.0", ["id"] = id };
            try
            {
                if (!_executor.TryExecute(method, out var result))
                {
                    answer["error"] = new JObject { ["code"] = -32601, ["message"] = "Method not found: " + method };
                }
                else
                {
                    var value = await result;
                    answer["result"] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                }
            }
            catch (Exception ex)
            {
                answer["error"] = new JObject { ["code"] = -32603, ["message"] = ex.Message };
            }

            // A notification (no id) gets no answer.
            if (id != null)
            {
                await SendAsync(answer);
            }
        }

        private static JObject Request(string method, object[] args)
        {
            var request = new JObject { ["jsonrpc"] = "2.0", ["method"] = method };
            if (args != null)
            {
                request["params"] = JArray.FromObject(args);
            }

            return request;
        }

        /// <summary>
        /// One message at a time: a WebSocket allows no overlapping sends.
        /// </summary>
        private async Task SendAsync(JObject message)
        {
            await _sendLock.WaitAsync();
            try
            {
                await _send(message.ToString(Newtonsoft.Json.Formatting.None));
            }
            finally
            {
                _sendLock.Release();
            }
        }
    }
}
