using Fdi.Frame;
using Fdi.Ui.Web.Backend.Services;
using System.Threading.Tasks;

namespace Fdi.Ui.DefaultUipManager.Web
{
    /// <summary>
    /// Currently this IInitializableWebUip interface is used internally and is not exposed publicly.
    /// <para>
    /// The Web UIP hosting process need to get a list of Web-UIPs to be initialized and created in current
    /// context. This interface may be used to support the feature.
    /// </para> 
    /// </summary>
    internal interface IInitializableWebUip
    {
        /// <summary>
        /// Initializes a browser-hosted UIP over the given JSON-RPC service, with the starting
        /// trace level and the system label that identifies the context.
        /// </summary>
        Task InitAsync(JsonRpcService jsonRpcService, TraceEventTypes traceEventTypes, string systemLabel);
    }
}
