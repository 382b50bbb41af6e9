using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Fdi.Ui.DefaultUipManager.UipHost;
using Fdi.Ui.DefaultUipManager.Web;
using Fdi.Ui.Web.Backend.Configuration;
using Fdi.Ui.Web.Backend.Services;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Tests
{
    /// <summary>
    /// Test helper: starts the backend as the UI engine's HTML UIP initializer does (019's AspNetCoreWebServerFactory
    /// builds the server over the host's UIP service, then Server.StartOnBackgroundTaskAsync on loopback, port 0 = a
    /// free one), with HOME in a temporary folder and a UIP page in a folder of its own.
    /// </summary>
    internal sealed class BackendServer : IDisposable
    {
        public readonly FakeHost Host = new FakeHost();
        public readonly JsonRpcService JsonRpc = new JsonRpcService();
        public readonly WebRequestIdCollection RequestIds = new WebRequestIdCollection();
        public readonly CancellationTokenSource Stop = new CancellationTokenSource();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "uipweb-" + Guid.NewGuid().ToString("N"));
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false });
        public string Address;

        /// <summary>
        /// One HOME for the whole run (ASP.NET Core writes its data protection keys under
        /// $HOME/.aspnet just after start, and HOME is the process's); removed when the run ends.
        /// </summary>
        private static readonly Lazy<string> Home = new Lazy<string>(() =>
        {
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "uipweb-home-" + Guid.NewGuid().ToString("N"))).FullName;
            EventHandler remove = (s, e) => { try { Directory.Delete(home, true); } catch (IOException) { } };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
            return home;
        });

        public static async Task<BackendServer> StartAsync(string environment = EnvironmentString.UnitTest)
        {
            Environment.SetEnvironmentVariable("HOME", Home.Value);
            var server = new BackendServer();
            Directory.CreateDirectory(server.Folder);
            File.WriteAllText(Path.Combine(server.Folder, "uip.html"), "<html>uip page</html>");
            var configuration = new UipWebConfiguration
            {
                Port = 0,
                Environment = environment,
                UipHtmlPath = Path.Combine(server.Folder, "uip.html"),
            };
            var h = server.Host;
            var factory = new AspNetCoreWebServerFactory(h, h, new Lazy<IUipHostWindow>(() => h), true, h, server.Stop.Token);
            server.Address = await factory.Create(server.JsonRpc, server.RequestIds).StartOnBackgroundTaskAsync(configuration, server.Stop.Token);
            server.Client.BaseAddress = new Uri(server.Address);
            return server;
        }

        public async Task<(int status, JToken body)> SendAsync(string verb, string route, object body = null,
            string transactionId = "t1", string methodName = "test")
        {
            var request = new HttpRequestMessage(new HttpMethod(verb), route);
            if (body != null)
            {
                var json = body as string ?? JToken.FromObject(body).ToString();
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            if (transactionId != null) request.Headers.Add("transactionId", transactionId);
            if (methodName != null) request.Headers.Add("methodName", methodName);
            var response = await Client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            return ((int)response.StatusCode, text.StartsWith("{") || text.StartsWith("[") ? JToken.Parse(text) : new JValue(text));
        }

        public void Dispose()
        {
            Stop.Cancel();
            Client.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
