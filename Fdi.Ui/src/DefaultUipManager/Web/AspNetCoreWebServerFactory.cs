/*
 * Builds the backend web server for one HTML5 UIP. The constructor captures the UIP service, the
 * data-change source, the lazily created host window, the online-access flag and the trace. Each
 * Create call wraps these in new task, message-box, progress-bar and property services. It then
 * passes them, together with the caller's JSON-RPC service and request-id collection, to a new
 * Server.
 */
using System.Threading;
using Fdi.Frame;
using Fdi.Ui.DefaultUipManager.UipHost;
using Fdi.Ui.Web.Backend;
using Fdi.Ui.Web.Backend.Services;

namespace Fdi.Ui.DefaultUipManager.Web
{
    public class AspNetCoreWebServerFactory : IWebServerFactory
    {
        private readonly IUipServiceContract _uipService;
        private readonly IDataChangeCallbackSource _dataChangeCallbackSource;
        private readonly System.Lazy<IUipHostWindow> _lazyUipHostWindow;
        private readonly bool _onlineAccessAvailable;
        private readonly ITrace _trace;
        private readonly CancellationToken _cancellationToken;

        public AspNetCoreWebServerFactory(IUipServiceContract uipService, IDataChangeCallbackSource dataChangeCallbackSource, System.Lazy<IUipHostWindow> lazyUipHostWindow, bool onlineAccessAvailable, ITrace trace, CancellationToken cancellationToken)
        {
            // The three service dependencies are rejected when null. The trace is stored as given
            // and may be null.
            _uipService = uipService ?? throw new System.ArgumentNullException(nameof(uipService));

            _dataChangeCallbackSource = dataChangeCallbackSource ?? throw new System.ArgumentException(nameof(dataChangeCallbackSource));

            _lazyUipHostWindow = lazyUipHostWindow ?? throw new System.ArgumentNullException(nameof(lazyUipHostWindow));

            _onlineAccessAvailable = onlineAccessAvailable;
            _trace = trace;
            _cancellationToken = cancellationToken;
        }

        public Server Create(JsonRpcService jsonRpcService, WebRequestIdCollection webReqeustCollection)
        {
            var uipTasks = new UipTasks(_uipService, _trace);
            // The host window is passed on still lazy, so building these services does not create
            // it.
            var messageBoxService = new MessageBoxService(_uipService, _lazyUipHostWindow);
            var basePropertyServices = new BasePropertyServices(_onlineAccessAvailable);
            var progressbarService = new ProgressBarServices(_lazyUipHostWindow);


            return new Server(uipTasks, _dataChangeCallbackSource, jsonRpcService, messageBoxService, progressbarService, basePropertyServices, _trace, webReqeustCollection);
        }
    }
}
