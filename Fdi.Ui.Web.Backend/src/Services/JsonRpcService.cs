using System;
using System.Threading.Tasks;
using Fdi.Ui.Web.Backend.JsonRpc;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Services
{
    /// <summary>
    /// The JSON-RPC channel to the UIP page, shared by the host and the web server. Calls and
    /// notifications made before the page has connected its /jsonrpc socket wait for it.
    /// </summary>
    public class JsonRpcService
    {
        private readonly object _lock = new object();
        private TaskCompletionSource<Dispatcher> _dispatcher = NewDispatcherSource();

        /// <summary>
        /// The methods the page may call on this side.
        /// </summary>
        public Executor Executor { get; } = new Executor();

        /// <summary>
        /// Sets the dispatcher of the connected socket, or null once it has closed.
        /// </summary>
        public void SetDispatcher(Dispatcher dispatcher)
        {
            lock (_lock)
            {
                if (_dispatcher.Task.IsCompleted)
                {
                    _dispatcher = NewDispatcherSource();
                }

                if (dispatcher != null)
                {
                    _dispatcher.SetResult(dispatcher);
                }
            }
        }

        public async Task NotifyRemoteAsync(string method, object[] args = null)
        {
            var dispatcher = await CurrentDispatcher();
            await dispatcher.NotifyAsync(method, args);
        }

        /// <summary>
        /// Calls a method of the page and maps its JSON result.
        /// </summary>
        public async Task<T> ExecuteRemoteMethodAsync<T>(string method, Func<JToken, T> map)
        {
            var dispatcher = await CurrentDispatcher();
            return map(await dispatcher.CallAsync(method, null));
        }

        private Task<Dispatcher> CurrentDispatcher()
        {
            lock (_lock)
            {
                return _dispatcher.Task;
            }
        }

        private static TaskCompletionSource<Dispatcher> NewDispatcherSource() =>
            new TaskCompletionSource<Dispatcher>(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
