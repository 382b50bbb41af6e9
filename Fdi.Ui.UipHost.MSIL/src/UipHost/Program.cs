using System;
using System.IO;
using System.Net.NetworkInformation;
using System.ServiceModel;
using Fdi.Ui.DefaultUipManager.Web;
using Fdi.Ui.Web.Backend.Configuration;

namespace Fdi.Ui.UipHost
{
    /// <summary>
    /// The UIP host process (host mode): it connects back to the UIP service of the UI engine that
    /// started it (RunningUip passes "&lt;service address&gt; [&lt;application user model id&gt;]"), over
    /// the same named-pipe binding the service listens on, and runs until the UIP is closed.
    /// </summary>
    public static class Program
    {
        /// <summary>The web settings of HTML UIPs, read from beside the executable when the caller gives none.</summary>
        public const string WebConfigurationFileName = "UipWebConfiguration.json";

        public static void Main(string[] args, IWebBrowserControlFactory webBrowserControlFactory, UipWebConfiguration uipWebConfiguration)
        {
            if (args == null || args.Length < 1 || string.IsNullOrEmpty(args[0]))
            {
                Console.Error.WriteLine("Usage: Fdi.Ui.UipHost.MSIL.exe <UIP service address> [<application user model id>]");
                Environment.ExitCode = 1;
                return;
            }

            var uipServiceUri = args[0];
            var applicationUserModelId = args.Length > 1 ? args[1] : null;

            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
            {
                OpenTimeout = TimeSpan.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue,
                CloseTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = int.MaxValue
            };

            var uipHost = new UipHost(
                NetworkInterface.GetIsNetworkAvailable(),
                uipServiceUri,
                applicationUserModelId,
                binding,
                uipWebConfiguration ?? LoadWebConfiguration(),
                webBrowserControlFactory ?? new WebBrowserControlFactory());
            uipHost.Run();
        }

        private static UipWebConfiguration LoadWebConfiguration()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, WebConfigurationFileName);
            return File.Exists(path) ? new WebUipHostConfigurationLoader().Load(path) : new UipWebConfiguration();
        }
    }
}
