/*
 * Drives each uip route of the web backend over HTTP and checks both the JSON answer and the exact
 * sequence of calls the fake host records. Each test gets a fresh server from InitializeAsync and
 * stops it in DisposeAsync, so recorded calls never carry over from one test to the next. Ok fails
 * with the route, the status and the body whenever the answer is not 200. Called compares all of
 * the host's recorded calls in order, so an extra or a missing call also fails.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Fdi.DeviceAccess;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fdi.Ui.Web.Backend.Tests
{
    // 019 (namespace Fdi.Ui) has a StatusCode of its own.
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    /// <summary>
    /// Each uip/... route answers through the UIP host's services that 019 hands to the server (UnitTest environment).
    /// </summary>
    public class ControllerTests : IAsyncLifetime
    {
        private BackendServer _server;
        public async Task InitializeAsync() => _server = await BackendServer.StartAsync();
        public Task DisposeAsync() { _server.Dispose(); return Task.CompletedTask; }

        /// <summary>
        /// Relies on the default transactionId and methodName headers that SendAsync adds.
        /// </summary>
        private async Task<JToken> Ok(string verb, string route, object body = null)
        {
            var (status, answer) = await _server.SendAsync(verb, route, body);
            Assert.True(status == 200, $"{route}: {status} {answer}");
            return answer;
        }

        private void Called(params string[] calls) => Assert.Equal(calls, _server.Host.Calls);

        [Fact]
        public async Task DeviceModelServices()
        {
            const string r = "uip/devicemodel/DeviceModelServices/";
            // One node specifier object is reused in the read, write and subscribe bodies, so
            // every call names root/p1.
            var node = new { nodePath = "root/p1", useOnline = true };
            var browse = await Ok("POST", r + "browse", node);
            // $..nodePath searches the whole answer recursively; the browse result must hold the
            // child node's path.
            Assert.Equal("root/p1/child", (string)browse.SelectToken("$..nodePath"));

            var read = await Ok("POST", r + "read", new { maxAge = 5, attributesToRead = new[] { new { node, attributeId = 100 } } });
            // The answer's keys are PascalCase, unlike the camelCase request, and the value read
            // back is the node path itself.
            Assert.Equal("root/p1", (string)read["ReadResults"][0]["Value"]["Value"]);

            await Ok("POST", r + "write", new { attributesToWrite = new[] { new { node, value = new { dataType = 5, value = 42 } } } });

            var created = await Ok("PUT", r + "createsubscription", new { requestedUpdateRate = 100 });
            // The requested rate of 100 comes back as 200, and the sampling interval of 250 as
            // 251, so the answer carries the host's revised values rather than the requested ones.
            Assert.Equal(200u, (uint)created["revisedUpdateRate"]);
            var id = (string)created["subscriptionId"];
            var subscribed = await Ok("PUT", r + "subscribe", new { subscriptionId = id, monitoredItemsToAdd = new[] { new { node, attributeId = 100, samplingInterval = 250 } } });
            Assert.Equal(251u, (uint)subscribed["revisedSamplingInterval"]);
            var itemId = (uint)subscribed["subscribeResults"][0]["monitoredItemId"];
            await Ok("PUT", r + "unsubscribe", new { subscriptionId = id, monitoredItemIds = new[] { itemId } });
            // The subscription id arrives as a string but is sent back here as a number, so the
            // route accepts the id in both forms.
            await Ok("PUT", r + "deletesubscription", new { subscriptionId = uint.Parse(id) });

            // Unsubscribe(1) shows that the first monitored item got id 1, and each route made
            // exactly one host call, in this order.
            Called("Browse(root/p1,True)", "Read(root/p1:Value,5)", "Write(root/p1=42)", "CreateSubscription(100)",
                "Subscribe(root/p1)", "Unsubscribe(1)", "DeleteSubscription()");
            // The callback list must stay empty through the whole sequence.
            Assert.Empty(_server.Host.Callbacks);
        }

        [Fact]
        public async Task DirectAccessServices()
        {
            const string r = "uip/directaccess/DirectAccessServices/";
            await Ok("PUT", r + "init", new { context = "c" });
            var transfer = await Ok("PUT", r + "transfer", new { data = "abc" });
            await Ok("PUT", r + "exit", new { invalidateCache = true });
            // The transfer answer holds the sent data reversed, abc becoming cba, which shows the
            // answer came from the host.
            Assert.Contains("cba", transfer.ToString());
            Called("InitDirectAccess(c)", "Transfer(abc)", "ExitDirectAccess(True)");
        }

        [Fact]
        public async Task LockServices()
        {
            var node = new { nodePath = "root/p1", useOnline = false };
            // Init takes the context and the node together, while exit takes only the bare node
            // specifier as its body.
            await Ok("PUT", "uip/accesscontrol/LockServices/init", new { context = "edit", nodeSpecifier = node });
            await Ok("PUT", "uip/accesscontrol/LockServices/exit", node);
            Called("InitLock(root/p1,edit)", "ExitLock(root/p1)");
        }

        [Fact]
        public async Task ImportServices()
        {
            const string r = "uip/hostingservices/ImportServices/";
            var init = await Ok("PUT", r + "init", new { suggestedFileName = "a.txt", filter = "*.txt", suggestedFilterIndex = 1 });
            var read = await Ok("PUT", r + "read", new { fileHandle = 7, maxLength = 3 });
            await Ok("PUT", r + "finish", new { fileHandle = 7 });
            // The host answers init with a path under /in for the suggested name, and the read
            // bytes come back in the Data field as a byte array.
            Assert.Contains("/in/a.txt", init.ToString());
            Assert.Equal(new byte[] { 1, 2, 3 }, read["Data"].ToObject<byte[]>());
            Called("InitImport(a.txt,*.txt,1)", "ReadImport(7,3)", "FinishImport(7)");
        }

        [Fact]
        public async Task ExportServices()
        {
            const string r = "uip/hostingservices/ExportServices/";
            var init = await Ok("PUT", r + "init", new { suggestedFileName = "b.txt", filter = "*.txt", suggestedFilterIndex = 2 });
            // The data is sent as a JSON number array and reaches the host as the bytes 1 2 3.
            await Ok("PUT", r + "write", new { fileHandle = 8, data = new[] { 1, 2, 3 } });
            await Ok("PUT", r + "finish", new { fileHandle = 8, doSave = true });
            Assert.Contains("/out/b.txt", init.ToString());
            Called("InitExport(b.txt,*.txt,2)", "WriteExport(8,1 2 3)", "FinishExport(8,True)");
        }

        [Fact]
        public async Task OpenDefaultApplicationServices()
        {
            const string r = "uip/hostingservices/OpenDefaultApplicationServices/";
            var init = await Ok("PUT", r + "init", new { suggestedFileName = "c.pdf" });
            // The handle the host hands out, 5, is the one that the later write and finish calls
            // pass back.
            Assert.Equal(5u, (uint)init["data"]);
            await Ok("PUT", r + "write", new { fileHandle = 5, data = new[] { 9 } });
            await Ok("PUT", r + "finish", new { fileHandle = 5, doOpen = true });
            Called("InitOpen(c.pdf)", "WriteOpen(5,9)", "FinishOpen(5,True)");
        }

        [Fact]
        public async Task MessageBoxServices()
        {
            var answer = await Ok("PUT", "uip/hostingservices/MessageBoxServices/showmessagebox",
                new { message = "Sure?", caption = "Q", messageBoxButton = 4, acknStyle = 2 });
            // Button code 4 arrives as YesNo and acknStyle 2 as the Error image. The host answers
            // No with the state Good, and the recorded calls show the box being opened and then
            // closed.
            Assert.Equal((int)MessageBoxResult.No, (int)answer["data"]);
            Assert.Equal((long)StatusCode.Good, (long)answer["state"]);
            Called($"MessageBox(Sure?,Q,YesNo,{System.Windows.MessageBoxImage.Error},None)", "MessageBoxOpened(9)", "MessageBoxClosed(9)");
        }

        [Fact]
        public async Task ProgressBarServices()
        {
            const string r = "uip/hostingservices/ProgressBarServices/";
            await Ok("PUT", r + "showprogressbar", new { message = "Loading" });
            await Ok("PUT", r + "updateshowprogressbar", new { percentComplete = 50, message = "half" });
            await Ok("PUT", r + "endshowprogressbar", new { percentComplete = 100 });
            Called("ShowProgress(Loading)", "UpdateProgress(50,half)", "EndProgress(100)");
        }

        [Fact]
        public async Task TraceServices()
        {
            // The numeric event type 4 reaches the host as Warning.
            await Ok("PUT", "uip/hostingservices/TraceServices/event", new { eventType = 4, classification = "uip", message = "hello" });
            Called("TraceEvent(Warning,uip,hello)");
        }

        [Fact]
        public async Task HostingServices()
        {
            const string r = "uip/hostingservices/HostingServices/";
            // The version route makes no host call, so it is absent from the recorded calls
            // checked below.
            var version = await Ok("GET", r + "getclienttechnologyversion");
            var properties = await Ok("GET", r + "gethostingproperties");
            var settings = await Ok("GET", r + "loadusersettings");
            // The settings are sent as a bare array, and the host receives them keyed by their
            // index: 0=x and 1=y.
            await Ok("PUT", r + "saveusersettings", new[] { "x", "y" });
            await Ok("PUT", r + "logaudittrailmessage", new { auditTrailNotifications = new[] { new { descriptor = "d" } }, description = "changed", isOnlineNotification = true });
            var uip = Guid.NewGuid();
            var opened = await Ok("PUT", r + "openuserinterface", new { uipId = uip.ToString(), openModal = false });
            var handle = (uint)opened["webUipHandle"];
            await Ok("PUT", r + "closeuserinterface", new { uipHandle = handle });
            // The same handle is closed a second time, which must answer 400 with
            // BadInvalidArgument; the host sees CloseDtmUi only once.
            var (status, unknown) = await _server.SendAsync("PUT", r + "closeuserinterface", new { uipHandle = handle });

            // The major version reported must match the assembly version of the library that
            // declares FdiList.
            Assert.Equal(typeof(Fdi.FdiList<>).Assembly.GetName().Version.Major, (int)version["version"]["major"]);
            Assert.Contains("\"v\"", properties.ToString());
            Assert.Contains("\"a\"", settings.ToString());
            Assert.Equal(400, status);
            Assert.Equal((long)StatusCode.BadInvalidArgument, (long)unknown["state"]);
            Called("GetHostingProperties()", "LoadUserSettings()", "SaveUserSettings(0=x;1=y)", "Notify(d,changed,True)",
                $"OpenDtmUi({uip})", "CloseDtmUi(True)");
        }

        [Fact]
        public async Task ElevenUserSettingsLoadInTheirSavedOrder()
        {
            // The keys 0 to 10 reach the host in reverse order. The values v0 to v10 must come
            // back in numeric key order, whereas text ordering would put 10 between 1 and 2.
            var values = Enumerable.Range(0, 11).Select(i => "v" + i).ToArray();
            _server.Host.UserSettings = values.Select((v, i) => new Fdi.Frame.UserSetting(i.ToString(), v)).Reverse().ToArray();
            var settings = await Ok("GET", "uip/hostingservices/HostingServices/loadusersettings");
            Assert.Equal(values, settings["items"].ToObject<string[]>());
        }

        [Fact]
        public async Task BasePropertyServices()
        {
            var version = await Ok("GET", "uip/baseproperties/BasePropertyServices/getdeviceaccessinterfaceversion");
            var deviceAccess = typeof(IDeviceAccess).Assembly.GetName().Version;
            // The major, minor and build numbers must equal those of the assembly that declares
            // IDeviceAccess; the revision is not compared.
            Assert.Equal(new[] { deviceAccess.Major, deviceAccess.Minor, deviceAccess.Build }, new[] { "major", "minor", "build" }.Select(k => (int)version["version"][k]));
            Assert.Equal((long)StatusCode.Ok, (long)version["status"]);
        }

        [Fact]
        public async Task AFailingServiceCallAnswersWithItsStatus()
        {
            // With Failure set to an invalid-node fault, browse must answer 500 and carry
            // BadNodeIdInvalid in its state field.
            _server.Host.Failure = new FaultException<FdiInvalidNodeException>(new FdiInvalidNodeException());
            var (status, answer) = await _server.SendAsync("POST", "uip/devicemodel/DeviceModelServices/browse", new { nodePath = "x", useOnline = false });
            Assert.Equal(500, status);
            Assert.Equal((long)StatusCode.BadNodeIdInvalid, (long)answer["state"]);
        }
    }
}
