using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend.JsonRpc
{
    /// <summary>
    /// The local methods the UIP page may call or notify over the JSON-RPC channel, by name.
    /// </summary>
    public class Executor
    {
        private readonly ConcurrentDictionary<string, Func<Task<object>>> _methods =
            new ConcurrentDictionary<string, Func<Task<object>>>();

        /// <summary>
        /// Registers (or replaces) the handler of a method name.
        /// </summary>
        public void RegisterMethod(string name, Func<Task<object>> method) => _methods[name] = method;

        public void DeregisterMethod(string name) => _methods.TryRemove(name, out _);

        /// <summary>
        /// Runs the named method; false when no method of that name is registered.
        /// </summary>
        internal bool TryExecute(string name, out Task<object> result)
        {
            result = _methods.TryGetValue(name, out var method) ? method() : null;
            return result != null;
        }
    }
}
