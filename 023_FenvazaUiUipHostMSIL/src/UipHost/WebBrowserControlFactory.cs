using System;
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
    /// the culture and region names the UIP is to use.
    /// </summary>
    public class WebBrowserControlFactory : IWebBrowserControlFactory
    {
        public object Create(UserControl uipControl, IWebRequestIdCollection webReqeustCollection, RegionInfoDto regionObject,
            CultureInfoDto cultureObject, string webServerAddress, ITrace trace, string contextInfo)
        {
            var transactionId = Guid.NewGuid().ToString();
            webReqeustCollection.Add(transactionId);

            var address = webServerAddress.TrimEnd('/') + "/?transactionId=" + Uri.EscapeDataString(transactionId)
                          + "&methodName=open"
                          + "&context=" + Uri.EscapeDataString(contextInfo ?? string.Empty)
                          + "&culture=" + Uri.EscapeDataString(cultureObject?.GetName() ?? string.Empty)
                          + "&region=" + Uri.EscapeDataString(regionObject?.GetName() ?? string.Empty);

            var browser = new WebBrowser();
            uipControl.Content = browser;
            trace?.TraceEvent(TraceEventTypes.Information, "UipHosting", "Opening the HTML UIP at " + webServerAddress);
            browser.Navigate(new Uri(address));
            return browser;
        }
    }
}
