/*
 * Starts a BackendServer, checks that it listens on the loopback address and answers a request
 * through the services it was given, then cancels Stop and polls until requests fail.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Fdi.Ui.Web.Backend.Tests
{
    public class ServerTests
    {
        [Fact]
        public async Task StartsOnLoopbackWithTheHandedInServicesAndStopsOnCancellation()
        {
            using (var server = await BackendServer.StartAsync())
            {
                Assert.StartsWith("http://127.0.0.1:", server.Address);
                var (status, body) = await server.SendAsync("GET", "uip/baseproperties/BasePropertyServices/getonlineaccessavailability");
                Assert.Equal(200, status);
                Assert.True(body.Value<bool>("available"));

                // Polls up to 100 times at 100 ms, about 10 seconds in all, until a request throws
                // HttpRequestException because nothing is listening any more.
                server.Stop.Cancel();
                var stopped = false;
                for (var i = 0; i < 100 && !stopped; i++)
                {
                    await Task.Delay(100);
                    try { await server.SendAsync("GET", "uip/baseproperties/BasePropertyServices/getonlineaccessavailability"); }
                    catch (HttpRequestException) { stopped = true; }
                }
                Assert.True(stopped);
            }
        }
    }
}
