using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Fdi.Frame;
using Fdi.Ui.DefaultUipManager.Web;
using Fdi.Ui.Web.Backend;

namespace Fdi.Ui.UipHost
{
    /// <summary>
    /// The default browser control of HTML UIPs: the WPF WebBrowser, put into the UIP's container
    /// and opened at the local web server's address. The address carries a one-time transaction id
    /// (registered with the web server, which admits each id once), the method name, the context and
    /// the culture and region names the UIP is to use; the page gets a new id for each backend call
    /// from the control's window.external.
    /// </summary>
    public class WebBrowserControlFactory : IWebBrowserControlFactory
    {
        public object Create(UserControl uipControl, IWebRequestIdCollection webReqeustCollection, RegionInfoDto regionObject,
            CultureInfoDto cultureObject, string webServerAddress, ITrace trace, string contextInfo)
        {
            var transactionIds = new TransactionIdSource(webReqeustCollection);
            var address = webServerAddress.TrimEnd('/') + "/?transactionId=" + Uri.EscapeDataString(transactionIds.NewTransactionId())
                          + "&methodName=open"
                          + "&context=" + Uri.EscapeDataString(contextInfo ?? string.Empty)
                          + "&culture=" + Uri.EscapeDataString(cultureObject?.GetName() ?? string.Empty)
                          + "&region=" + Uri.EscapeDataString(regionObject?.GetName() ?? string.Empty);

            var browser = new WebBrowser { ObjectForScripting = transactionIds };
            uipControl.Content = browser;
            trace?.TraceEvent(TraceEventTypes.Information, "UipHosting", "Opening the HTML UIP at " + webServerAddress);
            browser.Navigate(new Uri(address));
            return browser;
        }
    }

    /// <summary>
    /// The page's window.external: a new one-time transaction id, registered with the web server, for each
    /// request and socket the page opens (uipbackend.js asks for one each time).
    /// </summary>
    [ComVisible(true)]
    public class TransactionIdSource
    {
        private readonly IWebRequestIdCollection _webRequestIdCollection;

        public TransactionIdSource(IWebRequestIdCollection webRequestIdCollection)
        {
            _webRequestIdCollection = webRequestIdCollection;
        }

        public string NewTransactionId()
        {
            var transactionId = Guid.NewGuid().ToString();
            _webRequestIdCollection.Add(transactionId);
            return transactionId;
        }
    }
}
