using System;
using System.Globalization;
using System.ServiceModel.Channels;
using System.Threading;
using Fdi.Frame;
using Fdi.Ui.DefaultUipManager;
using Fdi.Ui.DefaultUipManager.UipHost;
using Fdi.Ui.DefaultUipManager.Web;
using Fdi.Ui.Web.Backend.Configuration;

namespace Fdi.Ui.UipHost
{
    /// <summary>
    /// The UIP host over the UI engine's UIP service: each UIP gets a UipHostWindow; an HTML UIP is
    /// initialised by the web backend (a local web server for the UIP's HTML and the browser control
    /// that shows it), a .NET UIP (WPF or Windows Forms) through the device access and frame bridges.
    /// Traces go to the UIP service.
    /// </summary>
    public class UipHost : UipHostBase<IUipServiceContract>
    {
        private readonly ITrace _trace;
        private readonly IWebBrowserControlFactory _webBrowserControlFactory;
        private readonly CancellationTokenSource _webServerCancellation = new CancellationTokenSource();

        public UipHost(bool onlineAccessAvailable, string uipServiceUri, string uipHostApplicationUserModelId, Binding uipServiceBinding,
            UipWebConfiguration uipWebConfiguration, IWebBrowserControlFactory webBrowserControlFactory)
            : this(new ServiceTrace(), onlineAccessAvailable, uipServiceUri, uipHostApplicationUserModelId, uipServiceBinding,
                uipWebConfiguration, webBrowserControlFactory)
        {
        }

        private UipHost(ServiceTrace trace, bool onlineAccessAvailable, string uipServiceUri, string uipHostApplicationUserModelId,
            Binding uipServiceBinding, UipWebConfiguration uipWebConfiguration, IWebBrowserControlFactory webBrowserControlFactory)
            : base(onlineAccessAvailable, uipServiceUri, uipHostApplicationUserModelId, uipServiceBinding, trace, uipWebConfiguration)
        {
            // The service proxy exists only once the base is constructed.
            trace.Target = new UipTrace(UipService);
            _trace = trace;
            _webBrowserControlFactory = webBrowserControlFactory;
        }

        protected override IUipHostWindow CreateAndShowWpfHtml5Window(Type uipType, string uipHtmlPathOrAssemblyPath, string title, bool isModal,
            CultureInfo currentCulture, RegionInfo currentCountry, Action<Exception> windowInitializedCallback)
        {
            var webConfiguration = new UipWebConfiguration
            {
                Port = UipWebConfiguration?.Port ?? 0,
                Environment = UipWebConfiguration?.Environment ?? new UipWebConfiguration().Environment,
                DisableContentSecurityPolicy = UipWebConfiguration?.DisableContentSecurityPolicy,
                UipHtmlPath = uipHtmlPathOrAssemblyPath
            };

            UipHostWindow window = null;
            var webServerFactory = new AspNetCoreWebServerFactory(UipService, this, new Lazy<IUipHostWindow>(() => window),
                OnlineAccessAvailable, _trace, _webServerCancellation.Token);
            var initializer = new Html5UipInitializer(webServerFactory, _webBrowserControlFactory, _webServerCancellation.Token,
                webConfiguration, _trace);
            window = new UipHostWindow(this, _trace, initializer);
            window.InitializeAndShow(uipType, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
            return window;
        }

        protected override IUipHostWindow CreateAndShowWpfWindow(Type uipType, string title, bool isModal, CultureInfo currentCulture,
            RegionInfo currentCountry, Action<Exception> windowInitializedCallback)
        {
            var window = new UipHostWindow(this, _trace, null);
            window.InitializeAndShow(uipType, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
            return window;
        }

        protected override IUipHostWindow CreateAndShowWinFormsWindow(Type uipType, string title, bool isModal, CultureInfo currentCulture,
            RegionInfo currentCountry, Action<Exception> windowInitializedCallback)
        {
            // UipHostWindow hosts a Windows Forms control in a WindowsFormsHost.
            return CreateAndShowWpfWindow(uipType, title, isModal, currentCulture, currentCountry, windowInitializedCallback);
        }

        /// <summary>Called by the host window once it has closed: the host leaves the service and Run returns.</summary>
        internal void OnHostWindowClosed()
        {
            _webServerCancellation.Cancel();
            UipClosed();
        }

        /// <summary>Passes traces on to the UIP service once the connection to it exists.</summary>
        private sealed class ServiceTrace : ITrace
        {
            public ITrace Target { get; set; }

            public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data)
            {
                Target?.TraceData(eventType, classification, message, data);
            }

            public void TraceEvent(TraceEventTypes eventType, string classification, string message)
            {
                Target?.TraceEvent(eventType, classification, message);
            }
        }
    }
}
