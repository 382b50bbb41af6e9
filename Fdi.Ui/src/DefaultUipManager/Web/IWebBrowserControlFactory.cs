using Fdi.Frame;
using System.Windows.Controls;

namespace Fdi.Ui.DefaultUipManager.Web
{
    /// <summary>
    /// Interface for web browser control factory.
    /// </summary>
    public interface IWebBrowserControlFactory
    {
        /// <summary>
        /// Create WebBrowserControl object.
        /// </summary>
        /// <param name="uipControl">The UIP control instance.</param>
        /// <param name="webReqeustCollection">web request ID collection.</param>
        /// <param name="regionObject">region object DTO</param>
        /// <param name="cultureObject">culture</param>
        /// <param name="webServerAddress">The web server address.</param>
        /// <param name="trace">The server trace object. </param>
        /// <param name="contextInfo">The context information.</param>
        /// <returns>The WebBrowserControl object instance.</returns>
        object Create(
            UserControl uipControl,
            Fdi.Ui.Web.Backend.IWebRequestIdCollection webReqeustCollection,
            RegionInfoDto regionObject, 
            CultureInfoDto cultureObject,
            string webServerAddress,
            ITrace trace,
            string contextInfo);
    }
}
