using System;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profinet;
using Fdt.Dtm;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profinet;
using Fdt.Dtm.Profinet;
using Xunit;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.ProtocolProfinet;
using ZenbeFen.FdiDtm.ProtocolSupport;
using Engine = Fdi.DeviceModelServices.Managed.Communication;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>The PROFINET protocol provider: identification, connect requests and record transactions.</summary>
    public sealed class ProfinetTests : IDisposable
    {
        private readonly DtmHost _Host = new DtmHost();
        private readonly ProtocolProviderProfinet _Provider;

        public ProfinetTests()
        {
            _Provider = new ProtocolProviderProfinet(_Host.Environment);
            _Host.Activate(_Host.AddDeviceType(CommunicationProtocol.Profinet, 0x2A, 0x0102, "profinet_io", new[] { "2.1.3" }));
        }

        public void Dispose()
        {
            _Provider.Release();
            _Host.Dispose();
        }

        [Fact]
        public void Identification_MatchesTheVendor_DeviceAndTheMajorSoftwareRevision()
        {
            var typeConfiguration = _Host.Component.GetDeviceType(_Host.Component.ActiveDeviceType);
            var category = Assert.Single(typeConfiguration.BusCategories);

            var ident = Assert.IsType<DeviceIdentInfo<PnDeviceIdentInfo>>(Assert.Single(typeConfiguration.GetDeviceIdentInfos(category))).ProtocolSpecificIdentInfo;

            Assert.Equal((0x2Au, 0x0102u), (ident.VendorId.Value, ident.DeviceId.Value));
            Assert.True(ident.SoftwareRevision.Match("V2.7", out _));
            Assert.False(ident.SoftwareRevision.Match("V3.0", out _));
        }

        [Fact]
        public void ConnectAndDisconnectRequests_UseTheStationAndTheActiveDeviceType()
        {
            var networkData = _Provider.NetworkData;
            var station = new PnDeviceAddress { NameOfStation = "valve-1", MacAddress = new byte[6] };
            networkData.SetAddressInfo(new AddressInfo { ProtocolId = Fdt.Profinet.ProfinetInfo.ProtocolId, DeviceAddresses = new FdtList<DeviceAddress> { new DeviceAddress<PnDeviceAddress>(1, station) } });
            var dtmSystemTag = Guid.NewGuid();

            var connect = Assert.IsType<PnConnectRequest>(_Provider.NewConnectRequest(dtmSystemTag));

            Assert.Equal((dtmSystemTag, "valve-1", (ushort)0x2A, (ushort)0x0102, 1), (connect.DtmSystemTag, connect.Address.NameOfStation, connect.ManufacturerId, connect.DeviceTypeId, connect.LocalIndex));
            var reference = Guid.NewGuid();
            var disconnect = Assert.IsType<PnDisconnectRequest>(_Provider.NewDisconnectRequest(reference));
            Assert.Equal((reference, true), (disconnect.CommunicationReference, disconnect.Abort));
        }

        [Fact]
        public void TransactionsConverter_TurnsEngineRecordReadsAndWritesIntoPnRequests_AndTheRepliesBack()
        {
            var converter = _Provider.TransactionsConverter;

            var requests = converter.ConvertTransactionRequest(new Engine.TransactionRequest[]
            {
                new Engine.ProfinetReadRequest("r", 1, 2, 0x100, 0), new Engine.ProfinetWriteRequest("w", 1, 3, 0x101, 0, new byte[] { 4 }),
            });

            var read = Assert.IsType<PnReadRequest>(requests[0]);
            var write = Assert.IsType<PnWriteRequest>(requests[1]);
            Assert.Equal(("r", (ushort)1, (ushort)2, (ushort)0x100, 4096u), (read.Id, read.Slot, read.Subslot, read.Index, read.Length));
            Assert.Equal(("w", (ushort)1, (ushort)3, (ushort)0x101), (write.Id, write.Slot, write.Subslot, write.Index));
            Assert.Equal(new byte[] { 4 }, write.CommunicationData);

            var readReply = Assert.IsType<Engine.ProfinetReadResponse>(Assert.Single(HartTests.Process(converter, read, new PnReadResponse { Id = "r", CommunicationData = new byte[] { 1, 2, 3 } })));
            Assert.Equal(new byte[] { 1, 2, 3 }, readReply.GetReplyData());
            Assert.Empty(readReply.GetResponseCodes());
            var writeReply = Assert.IsType<Engine.ProfinetWriteResponse>(Assert.Single(HartTests.Process(converter, write,
                new PnWriteResponse { Id = "w", ResponseError = new PnResponseError { ErrorCode1 = 0xB0, ErrorCode2 = 0x0A, ErrorDecode = 0x80 } })));
            Assert.Equal(new byte[] { 0xB0, 0x0A, 0x80 }, writeReply.GetResponseCodes());
        }

        [Fact]
        public void TransactionsConverter_ReportsAFailedRead_AsAReadResponseWithTheError()
        {
            var converter = _Provider.TransactionsConverter;
            var read = Assert.Single(converter.ConvertTransactionRequest(new[] { new Engine.ProfinetReadRequest("r", 1, 2, 0x100, 0) }));
            var failure = new DtmCommunicationErrorTransactionResponse("r", Guid.Empty, new CommunicationError(CommunicationErrors.Timeout, "T", null));

            var reply = Assert.IsType<Engine.ProfinetReadResponse>(Assert.Single(HartTests.Process(converter, read, failure)));

            var error = reply.GetErrorInfo();
            Assert.Equal((Engine.CommunicationErrors.Failed, "T", ZenbeFen.FdiDtm.ProtocolSupport.Extensions.ProtocolSupportExtensions.ErrorDescriptorMissingMessage), (error.GetError(), error.GetErrorCode(), error.GetErrorDescriptor()));
            Assert.Empty(reply.GetReplyData());
        }
    }
}
