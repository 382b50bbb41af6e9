using Fdi.Frame;
using Fdi.Ui.Web.Backend.Services;

namespace Fdi.Ui.DefaultUipManager.Web
{
    /// <summary>
    /// Defines an interface for the web Server factory.
    /// </summary>
    public interface IWebServerFactory
    {
        /// <summary>
        /// Creates a server instance
        /// </summary>
        /// <param name="jsonRpcService">The JSON RPC service instance.</param>
        /// <param name="webReqeustCollection">web request ID collection.</param>
        /// <returns>The server instance.</returns>
        Fdi.Ui.Web.Backend.Server Create(
            JsonRpcService jsonRpcService,
            Fdi.Ui.Web.Backend.WebRequestIdCollection webReqeustCollection
            );

    }
}
