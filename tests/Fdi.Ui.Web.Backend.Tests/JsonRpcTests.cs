/*
 * Exercises the backend's JSON-RPC WebSocket both ways by starting a BackendServer and connecting
 * a ClientWebSocket in place of the page. The helpers connect with the query values the middleware
 * demands, receive one text frame as JSON, and send anonymous objects as JSON text. One test
 * drives host-side events through FakeHost and checks the notifications that reach the page. The
 * other checks calls in both directions and the error for an unknown method.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fdi.Ui.Web.Backend.Tests
{
    // 019 (namespace Fdi.Ui) has a StatusCode of its own.
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    /// <summary>
    /// The /jsonrpc WebSocket, with the test in the place of the UIP page.
    /// </summary>
    public class JsonRpcTests
    {
        /// <summary>
        /// The server reports an http address, so the scheme is swapped for ws. Both transactionId
        /// and methodName go in the query because requests without them are rejected with 400.
        /// </summary>
        private static async Task<ClientWebSocket> ConnectAsync(BackendServer server)
        {
            var page = new ClientWebSocket();
            var uri = new Uri(server.Address.Replace("http://", "ws://") + "/jsonrpc?transactionId=t&methodName=jsonrpc");
            await page.ConnectAsync(uri, CancellationToken.None);
            return page;
        }

        /// <summary>
        /// Reads a single receive into an 8 KB buffer, so a message that is larger or split across
        /// frames would be cut off and fail to parse. The 10-second token makes a missing message
        /// fail the test instead of hanging it.
        /// </summary>
        private static async Task<JObject> ReceiveAsync(ClientWebSocket page)
        {
            var buffer = new byte[8192];
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                var result = await page.ReceiveAsync(new ArraySegment<byte>(buffer), timeout.Token);
                return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
            }
        }

        /// <summary>
        /// Serializes through JToken and sends the whole message as one final text frame.
        /// </summary>
        private static Task SendAsync(ClientWebSocket page, object message) =>
            page.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(JToken.FromObject(message).ToString())),
                WebSocketMessageType.Text, true, CancellationToken.None);

        [Fact]
        public async Task RelaysDataChangesAndProgressCancelToThePage()
        {
            using (var server = await BackendServer.StartAsync())
            using (var page = await ConnectAsync(server))
            {
                // Creating the subscription makes the server register a callback in
                // Host.Callbacks; Single() below also asserts there is exactly one.
                var created = await server.SendAsync("PUT", "uip/devicemodel/DeviceModelServices/createsubscription", new { requestedUpdateRate = 10 });
                var values = new FdiList<ChangeNotificationData>();
                values.Add(new ChangeNotificationData(new StringValue("on"), StatusCode.Good, DateTime.MinValue, DateTime.MinValue, 5, null));
                // Invoking the stored callback directly plays the part of the device reporting a
                // change.
                server.Host.Callbacks.Values.Single()(server.Host.Callbacks.Keys.Single(), values);

                var notification = await ReceiveAsync(page);
                Assert.Equal("DataChangeCallback", (string)notification["method"]);
                // No id means a JSON-RPC notification, which the page is not expected to answer.
                Assert.Null(notification["id"]);
                // The first parameter must be the same subscription id the REST call returned.
                Assert.Equal((string)created.body["subscriptionId"], (string)notification["params"][0]);
                Assert.Equal(5, (int)notification["params"][1][0]["ClientHandle"]);
                Assert.Equal("on", (string)notification["params"][1][0]["Result"]["Value"]["Value"]);

                await server.SendAsync("PUT", "uip/hostingservices/ProgressBarServices/showprogressbar", new { message = "m" });
                // ProgressCancel was set by the ShowProgress call that the showprogressbar request
                // triggered.
                server.Host.ProgressCancel();
                Assert.Equal("ProgressBarCanceled", (string)(await ReceiveAsync(page))["method"]);
            }
        }

        [Fact]
        public async Task AnswersCallsBothWays()
        {
            using (var server = await BackendServer.StartAsync())
            {
                // The host calls before the page has connected: the call waits for the socket.
                var hostCall = server.JsonRpc.ExecuteRemoteMethodAsync("GetStandardUIActionItems", r => (int)r["count"]);
                server.JsonRpc.Executor.RegisterMethod("Ping", () => Task.FromResult<object>("pong"));
                using (var page = await ConnectAsync(server))
                {
                    var call = await ReceiveAsync(page);
                    Assert.Equal("GetStandardUIActionItems", (string)call["method"]);
                    // Echoing the call's id lets the backend match the reply to the pending call,
                    // whose selector reads count.
                    await SendAsync(page, new { jsonrpc = "2.0", id = call["id"], result = new { count = 3 } });
                    Assert.Equal(3, await hostCall);

                    await SendAsync(page, new { jsonrpc = "2.0", id = 41, method = "Ping" });
                    var answer = await ReceiveAsync(page);
                    await SendAsync(page, new { jsonrpc = "2.0", id = 42, method = "Unknown" });
                    var unknown = await ReceiveAsync(page);

                    Assert.Equal(41, (int)answer["id"]);
                    Assert.Equal("pong", (string)answer["result"]);
                    // -32601 is the JSON-RPC code for an unknown method.
                    Assert.Equal(-32601, (int)unknown["error"]["code"]);
                }

                // A plain GET without a WebSocket upgrade is refused with 400.
                var (status, _) = await server.SendAsync("GET", "jsonrpc");
                Assert.Equal(400, status);
            }
        }
    }
}
