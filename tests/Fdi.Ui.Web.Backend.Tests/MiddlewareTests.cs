/*
 * Checks the request middleware through a running BackendServer: how transaction ids are checked,
 * how missing query values are reported, and how exceptions thrown during request handling become
 * a status code and a JSON state.
 */
using System.Threading.Tasks;
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Configuration;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fdi.Ui.Web.Backend.Tests
{
    // 019 (namespace Fdi.Ui) has a StatusCode of its own.
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    public class MiddlewareTests
    {
        /// <summary>
        /// A plain GET endpoint used only as the target for the request checks.
        /// </summary>
        private const string Online = "uip/baseproperties/BasePropertyServices/getonlineaccessavailability";

        [Fact]
        public async Task OutsideDevelopmentOnlyRegisteredOneTimeTransactionIdsPass()
        {
            // In Production a transaction id passes only if it was added to RequestIds first, and
            // it passes only once.
            using (var server = await BackendServer.StartAsync(EnvironmentString.Production))
            {
                server.RequestIds.Add("id-1");
                var first = await server.SendAsync("GET", Online, transactionId: "id-1");
                // The second use of the same id is rejected, which shows that an id is spent by
                // its first request.
                var reused = await server.SendAsync("GET", Online, transactionId: "id-1");
                var unknown = await server.SendAsync("GET", Online, transactionId: "id-2");
                var missing = await server.SendAsync("GET", Online, transactionId: null);

                Assert.Equal(200, first.status);
                // All three rejections share status 400 and the E_BAD_PARAMETER state; only their
                // error messages differ.
                foreach (var (status, body) in new[] { reused, unknown, missing })
                {
                    Assert.Equal(400, status);
                    Assert.Equal((long)StatusCode.E_BAD_PARAMETER, (long)body["state"]);
                }
                Assert.Equal("transactionId invalid.", (string)unknown.body["error"]);
                Assert.Equal("transactionId not set.", (string)missing.body["error"]);

                // The UIP page is served without an id.
                Assert.Contains("uip page", (await server.SendAsync("GET", "/", transactionId: null)).body.ToString());
            }
        }

        [Fact]
        public async Task RequestsWithoutTransactionIdOrMethodNameGet400()
        {
            using (var server = await BackendServer.StartAsync())
            {
                var noMethod = await server.SendAsync("GET", Online, methodName: null);
                // Missing both values gives two entries in errors, one per missing value.
                var neither = await server.SendAsync("GET", Online, transactionId: null, methodName: null);

                Assert.Equal(400, noMethod.status);
                Assert.Equal(new[] { "methodName is required." }, noMethod.body["errors"].ToObject<string[]>());
                Assert.Equal(2, neither.body["errors"].ToObject<string[]>().Length);
                Assert.Equal((long)StatusCode.E_BAD_PARAMETER, (long)neither.body["state"]);
            }
        }

        [Fact]
        public async Task ThrownFdiWebExceptionsBecomeTheirJsonState()
        {
            using (var server = await BackendServer.StartAsync())
            {
                const string write = "uip/devicemodel/DeviceModelServices/write";
                var node = new { nodePath = "p", useOnline = false };
                // The value "abc" does not fit data type 5, which comes back as
                // BadInvalidArgument.
                var mismatch = await server.SendAsync("POST", write, new { attributesToWrite = new[] { new { node, value = new { dataType = 5, value = "abc" } } } });
                // A write entry without a node comes back with the plain Bad state.
                var missingNode = await server.SendAsync("POST", write, new { attributesToWrite = new[] { new { value = new { dataType = 5, value = 1 } } } });

                Assert.Equal(400, mismatch.status);
                Assert.Equal((long)StatusCode.BadInvalidArgument, (long)mismatch.body["state"]);
                Assert.Equal(400, missingNode.status);
                Assert.Equal((long)StatusCode.Bad, (long)missingNode.body["state"]);
                // Both writes are rejected before the host is reached, so no service call is
                // recorded.
                Assert.Empty(server.Host.Calls);
            }
        }
    }
}
