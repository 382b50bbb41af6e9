/*
 * Starts an HTML5 UIP. It checks the arguments, starts the UIP's backend web server, embeds a
 * browser control in the UIP and then initializes the UIP over JSON-RPC. Each Init call creates
 * one JsonRpcService and one WebRequestIdCollection, which the server, the browser control and the
 * UIP all share. The order matters: the server must start first because the websocket URL it
 * returns is what the browser control connects to. InitAsync runs last, once the control exists.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DefaultUipManager.UipHost;
using Fdi.Ui.Web.Backend;
using Fdi.Ui.Web.Backend.Configuration;

namespace Fdi.Ui.DefaultUipManager.Web
{
    public class Html5UipInitializer : IInitializableUip
    {
        private UipWebConfiguration _uipWebConfiguration;
        private readonly IWebServerFactory _webServerFactory;
        private readonly IWebBrowserControlFactory _webBrowserControlFactory;
        private readonly CancellationToken _cancellationToken;
        private readonly ITrace _trace;
        public Context _contextInfo;

        public Html5UipInitializer(IWebServerFactory webServerFactory, IWebBrowserControlFactory webBrowserControlFactory, CancellationToken cancellationToken, UipWebConfiguration uipWebConfiguration, ITrace trace)
        {
            _webServerFactory = webServerFactory ?? throw new ArgumentNullException(nameof(webServerFactory));
            _webBrowserControlFactory = webBrowserControlFactory ?? throw new ArgumentNullException(nameof(webBrowserControlFactory));
            _uipWebConfiguration = uipWebConfiguration ?? throw new ArgumentNullException(nameof(uipWebConfiguration));
            _cancellationToken = cancellationToken;
            _trace = trace;
        }

        public async Task Init(Fdi.Dtm.Ui.IDtmUiFunction uip, RegionInfo currentCountry, CultureInfo currentCulture, TraceEventTypes initialTraceLevel, string systemLabel, System.Action onUipCloseRequest)
        {
            if (uip is null)
            {
                throw new ArgumentNullException(nameof(uip));
            }

            if (currentCountry == null)
            {
                throw new ArgumentNullException(nameof(currentCountry));
            }

            if (currentCulture == null)
            {
                throw new ArgumentNullException(nameof(currentCulture));
            }

            if (onUipCloseRequest == null)
            {
                throw new ArgumentNullException(nameof(onUipCloseRequest));
            }

            // Any value that is not a declared TraceEventTypes member is rejected here, before any
            // server is started.
            if (!Enum.IsDefined(typeof(TraceEventTypes), initialTraceLevel))
            {
                throw new System.ComponentModel.InvalidEnumArgumentException(nameof(initialTraceLevel), (int)initialTraceLevel, typeof(TraceEventTypes));
            }

            var jsonRpcService = new Ui.Web.Backend.Services.JsonRpcService();
            var webRequestIdCollection = new WebRequestIdCollection();

            // Waits until the server reports its websocket URL. The cancellation token from the
            // constructor is passed on to the running server.
            string websocketUrl = await _webServerFactory.Create(jsonRpcService, webRequestIdCollection).StartOnBackgroundTaskAsync(_uipWebConfiguration, _cancellationToken);

            var dReginInfoDto = new RegionInfoDto(currentCountry.CurrencyNativeName, currentCountry.CurrencySymbol, currentCountry.NativeName, currentCountry.Name, currentCountry.IsMetric, currentCountry.GeoId);
            var dCultureInfoDto = new CultureInfoDto(currentCulture.NativeName, currentCulture.Name, currentCulture.LCID);
            // The context reaches the browser control as the text that ToString gives for the enum
            // value.
            var context = _contextInfo.ToString();

            // The UIP object must be a WPF UserControl here and an IInitializableWebUip two lines
            // below. Otherwise these casts throw InvalidCastException after the server is already
            // running.
            _webBrowserControlFactory.Create((UserControl)(object)uip, webRequestIdCollection, dReginInfoDto, dCultureInfoDto, websocketUrl, _trace, context);

            uip.Init(null, null, () => { }, (Context)0, null, null);
            await ((IInitializableWebUip)(object)uip).InitAsync(jsonRpcService, initialTraceLevel, systemLabel);
        }
        public Context ContextInfo { get { return _contextInfo; } }
    }
}
