using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Datatypes.Hart;
using Fdt.Dtm;
using Fdt.Hart;
using Xunit;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.ProtocolHart;
using ZenbeFen.FdiDtm.ProtocolSupport;
using Engine = Fdi.DeviceModelServices.Managed.Communication;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>The HART protocol provider and transactions converter.</summary>
    public sealed class HartTests : IDisposable
    {
        /// <summary>
        /// A single execution group is shared by every scan this class starts.
        /// </summary>
        private static readonly DtmOperationExecutionGroup Scan = new DtmOperationExecutionGroup("HardwareScan");
        /// <summary>
        /// Field initializers run before the constructor, so the host and its Environment exist
        /// when the provider is built.
        /// </summary>
        private readonly DtmHost _Host = new DtmHost();
        private readonly ProtocolProviderHart _Provider;

        public HartTests()
        {
            _Provider = new ProtocolProviderHart(_Host.Environment);
            // Scan replies are compared with these stored values: manufacturer 0x26, type 0x1234,
            // revision "3.0".
            _Host.Activate(_Host.AddDeviceType(CommunicationProtocol.HART, 0x26, 0x1234, "hart_fsk", new[] { "3.0" }));
        }

        public void Dispose()
        {
            // The provider is released first, while the host's environment that it was built on
            // still exists.
            _Provider.Release();
            _Host.Dispose();
        }

        /// <summary>A HART 7 reply to command 0 (read unique identifier): response code, device status, then the data.</summary>
        private static HartTransactionResponse Command0Reply(TransactionRequest request, int manufacturer, int deviceType, byte deviceRevision)
        {
            var data = new byte[22];
            data[0] = 254;
            // The type code is written high byte first: 0x1234 puts 0x12 in data[1] and 0x34 in
            // data[2]. The manufacturer goes the same way into data[17] and data[18].
            data[1] = (byte)(deviceType >> 8);
            data[2] = (byte)deviceType;
            data[4] = 7;
            // Tests vary only this byte and the manufacturer: 3 is accepted and 4 is rejected.
            data[5] = deviceRevision;
            data[17] = (byte)(manufacturer >> 8);
            data[18] = (byte)manufacturer;
            data[21] = 1;
            // The Id and command number are copied from the request so that the provider can pair
            // this response with it.
            return new HartTransactionResponse { Id = request.Id, CommandNumber = ((HartTransactionRequest)request).CommandNumber, CommunicationData = data };
        }

        private DeviceScanInfo HardwareScan()
        {
            // The scan runs as a manual operation under the name "HardwareScan", restricted to the
            // HART FSK protocol id. GetResult returns its outcome.
            return _Provider.StartManual<DeviceScanInfo>("HardwareScan", Scan, (operation, token) => _Provider.HardwareScan(operation, token, HartFskInfo.ProtocolId, null)).GetResult();
        }

        [Fact]
        public void HardwareScan_IdentifiesTheDeviceFromItsCommand0Reply_AndTheTypeCheckAcceptsIt()
        {
            _Host.Device.Answer = request => Command0Reply(request, 0x26, 0x1234, 3);

            var scanInfo = Assert.IsType<DeviceScanInfo<HartDeviceScanInfo>>(HardwareScan());

            // The scan sends exactly one request, which is command 0.
            Assert.Equal(0, Assert.IsType<HartTransactionRequest>(Assert.Single(_Host.Device.Requests)).CommandNumber);
            var scanned = scanInfo.ProtocolSpecificScanInfo;
            Assert.Equal((0x26, 0x1234, 3, 1), (scanned.ManufacturerIdentificationCode, scanned.DeviceTypeCode, scanned.DeviceRevisionLevel, scanned.DeviceProfile));
            Assert.Equal(HartFskInfo.ProtocolId, scanned.BusProtocolId);
            // A reply that matches the stored type is accepted, with minor differences reported
            // rather than an exact match.
            Assert.Equal(DeviceTypeCheckResult.YesMinorDifferences, _Provider.GetDeviceTypeCheckResult(scanInfo));
        }

        [Fact]
        public void GetDeviceTypeCheckResult_RejectsADeviceOfAnotherRevisionOrManufacturer()
        {
            _Host.Device.Answer = request => Command0Reply(request, 0x26, 0x1234, 4);
            // Revision 4 against the stored "3.0" is not a negative result: the check throws.
            Assert.Throws<DtmDeviceTypeNotSupportedException>(() => _Provider.GetDeviceTypeCheckResult(HardwareScan()));

            _Host.Device.Answer = request => Command0Reply(request, 0x27, 0x1234, 3);
            // A manufacturer of 0x27 instead of 0x26 is rejected the same way.
            Assert.Throws<DtmDeviceTypeNotSupportedException>(() => _Provider.GetDeviceTypeCheckResult(HardwareScan()));
        }

        [Fact]
        public void ConnectAndDisconnectRequests_UseTheDevicesHartAddress()
        {
            var networkData = _Provider.NetworkData;
            var dtmSystemTag = _Host.Component.RuntimeInformation.DtmSystemTag;

            var connect = Assert.IsType<HartConnectRequest>(_Provider.NewConnectRequest(dtmSystemTag));

            Assert.Equal(networkData.GetPreferredProtocol(), connect.ProtocolId);
            Assert.Equal(dtmSystemTag, connect.DtmSystemTag);
            // The connect request addresses short address 0.
            Assert.Equal(0, connect.Address.ShortAddress);
            var reference = Guid.NewGuid();
            // The disconnect request carries the given reference unchanged.
            Assert.Equal(reference, Assert.IsType<HartDisconnectRequest>(_Provider.NewDisconnectRequest(reference)).CommunicationReference);
        }

        [Fact]
        public void NewConnectRequest_BeforeTheNetworkDataIsRead_UsesTheDefaultAddress()
        {
            // No network data has been read and the tag is empty, yet the address still falls back
            // to short address 0.
            var connect = Assert.IsType<HartConnectRequest>(_Provider.NewConnectRequest(Guid.Empty));

            Assert.Equal(0, connect.Address.ShortAddress);
        }

        [Fact]
        public void TransactionsConverter_TurnsAnEngineCommandIntoAHartRequest_AndTheReplyBack()
        {
            var converter = _Provider.TransactionsConverter;
            var engineRequest = new Engine.HartTransactionRequest("t1", 48, new byte[] { 0x01 });

            var request = Assert.IsType<HartTransactionRequest>(Assert.Single(converter.ConvertTransactionRequest(new[] { engineRequest })));
            Assert.Equal(("t1", (byte)48), (request.Id, request.CommandNumber));
            Assert.Equal(new byte[] { 0x01 }, request.CommunicationData);

            var reply = new HartTransactionResponse { Id = "t1", CommandNumber = 48, CommunicationData = new byte[] { 0xAA, 0xBB } };
            // The two status bytes set here come back in front of the reply data.
            reply.Status.CommandStatus = 8;
            reply.Status.DeviceStatus = 0x40;
            var responses = Process(converter, request, reply);

            var response = Assert.IsType<Engine.HartTransactionResponse>(Assert.Single(responses));
            Assert.Equal(("t1", (ushort)48), (response.GetTransactionId(), response.GetCommandNumber()));
            // The converter prepends command status then device status: 8 and 0x40 before 0xAA,
            // 0xBB give {8, 0x40, 0xAA, 0xBB}.
            Assert.Equal(new byte[] { 8, 0x40, 0xAA, 0xBB }, response.GetReplyData());
            Assert.Null(response.GetErrorInfo());
        }

        [Fact]
        public void TransactionsConverter_ReportsACommunicationError_WithTheRequestedCommand()
        {
            var converter = _Provider.TransactionsConverter;
            var request = Assert.Single(converter.ConvertTransactionRequest(new[] { new Engine.HartTransactionRequest("t2", 3, new byte[0]) }));
            // The failure carries no command number, so the converter has to take command 3 from
            // the paired request.
            var failure = new DtmCommunicationErrorTransactionResponse("t2", Guid.Empty, new CommunicationError(CommunicationErrors.NoDevice, "E1", "no device answers"));

            var response = Assert.IsType<Engine.HartTransactionResponse>(Assert.Single(Process(converter, request, failure)));

            Assert.Equal((ushort)3, response.GetCommandNumber());
            // A failed transaction gives empty reply data, and its error info keeps the error,
            // code and text.
            Assert.Empty(response.GetReplyData());
            var error = response.GetErrorInfo();
            Assert.Equal((Engine.CommunicationErrors.NoDevice, "E1", "no device answers"), (error.GetError(), error.GetErrorCode(), error.GetErrorDescriptor()));
        }

        [Fact]
        public void TransactionsConverter_TurnsADirectAccessMessageIntoARequest_AndTheReplyIntoReceiveData()
        {
            var converter = _Provider.TransactionsConverter;

            // The REQUEST attribute is hex text: "0102" becomes the bytes {1, 2}, and COMMAND "33"
            // becomes command 33.
            var request = Assert.IsType<HartTransactionRequest>(Assert.Single(converter.XmlToTransactionRequest(
                @"<sendData xmlns=""http://HCF/2012/FDI/PROFILE/HART"" COMMAND=""33"" REQUEST=""0102"" />")));
            // The reply bytes {0, 0x40, 0xAB} go out as the uppercase hex text "0040AB" in REPLY.
            string xml = converter.TransactionResponseToXml(new[] { new Engine.HartTransactionResponse(request.Id, 33, new byte[] { 0, 0x40, 0xAB }, 0, null) });

            Assert.Equal((byte)33, request.CommandNumber);
            Assert.Equal(new byte[] { 1, 2 }, request.CommunicationData);
            var receiveData = System.Xml.Linq.XElement.Parse(xml);
            Assert.Equal(("receiveData", "33", "0040AB"), (receiveData.Name.LocalName, (string)receiveData.Attribute("COMMAND"), (string)receiveData.Attribute("REPLY")));
        }

        [Fact]
        public void RetryRequired_RetriesABusyDevice_UpToTheRetryLimit()
        {
            var busy = new HartTransactionResponse();
            busy.Status.CommandStatus = 32;
            var done = new HartTransactionResponse();
            done.Status.CommandStatus = 0;

            // The status named busy is retried without a delay at retry index 0, but at index 10
            // the limit is reached and the transaction finishes.
            Assert.Equal("retry", Decide(busy, 0));
            Assert.Equal("finished", Decide(busy, 10));
            Assert.Equal("finished", Decide(done, 0));
            // A timeout error response is retried as well.
            Assert.Equal("retry", Decide(new DtmCommunicationErrorTransactionResponse(Guid.Empty, new CommunicationError(CommunicationErrors.Timeout, null, null)), 0));
        }

        [Fact]
        public void RetryRequired_WaitsOnADelayedResponse_UntilTheUserAbortsAfterTheTimeout()
        {
            // The options are stored in the catalog's Option table, where the provider reads them:
            // a delay of 30 and a timeout of 100.
            _Host.SetOption("HART_DELAYED_RESPONSE_DELAY", "30");
            _Host.SetOption("HART_DELAYED_RESPONSE_TIMEOUT", "100");
            _Host.User.Choice = 3;
            _Host.Device.Answer = request => new HartTransactionResponse { Id = request.Id, CommandNumber = 106 };
            var delayed = new HartTransactionResponse { CommandNumber = 48 };
            delayed.Status.CommandStatus = 36;

            // The first decision is a retry after the configured delay of 30.
            Assert.Equal("retry after 30", Decide(delayed, 0));
            // The request to the device arrives after RetryRequired returns, so the test polls for
            // up to 5 seconds.
            Assert.True(SpinWait.SpinUntil(() => _Host.Device.Requests.Count > 0, 5000));

            // While waiting, the provider sends command 106 to the device and shows the user
            // exactly one prompt.
            Assert.Equal(106, ((HartTransactionRequest)Assert.Single(_Host.Device.Requests)).CommandNumber);
            Assert.Single(_Host.User.Prompts);
            // After the user's answer, the next decision on the same delayed response finishes the
            // transaction.
            Assert.Equal("finished", Decide(delayed, 1));
        }

        /// <summary>
        /// Returns "finished" or "retry", or "retry after" with the delay, depending on the
        /// callback RetryRequired invoked. It returns null if neither callback was invoked.
        /// </summary>
        private string Decide(TransactionResponse response, int retryIndex)
        {
            string decision = null;
            _Provider.RetryRequired(new FdtList<TransactionResponse>(response), retryIndex, () => decision = "finished", delay => decision = delay == null ? "retry" : "retry after " + delay);
            return decision;
        }

        /// <summary>
        /// Keys the single request by its Id so that the converter can pair the response with it.
        /// Fails the test if the converter reports an error. Internal and static so that
        /// ProfinetTests can reuse it.
        /// </summary>
        internal static IEnumerable<Engine.TransactionResponse> Process(ITransactionsConverter converter, TransactionRequest request, TransactionResponse response)
        {
            var callback = new Callback();
            converter.ProcessCommunicationResponse(new Dictionary<string, TransactionRequest> { { request.Id, request } }, new FdtList<TransactionResponse>(response), callback, new CallIdentifier("transactions"));
            Assert.Null(callback.Error);
            return callback.Result;
        }

        /// <summary>The engine's side of a transaction call: receives the converted responses.</summary>
        internal sealed class Callback : ICallback<IEnumerable<Engine.TransactionResponse>>
        {
            public IEnumerable<Engine.TransactionResponse> Result { get; private set; }

            public Error Error { get; private set; }

            /// <summary>
            /// Result is set only here, so it stays null when the call fails.
            /// </summary>
            public void OnFinished(CallIdentifier callIdentifier, IEnumerable<Engine.TransactionResponse> result) => Result = result;

            public void OnFailed(CallIdentifier callIdentifier, Error error) => Error = error;
        }
    }
}
