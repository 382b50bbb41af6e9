using System;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profinet;
using Fdt.Dtm;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profinet;
using Fdt.Dtm.Profinet;
using FrameHost.Frame;
using Xunit;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.ProtocolProfinet;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.Tests;
using Engine = Fdi.DeviceModelServices.Managed.Communication;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>
    /// The PROFINET protocol provider: identification and record transactions; a DTM instance of the device type with
    /// the stand-in device behind its parent channel.
    /// </summary>
    public sealed class ProfinetTests : IDisposable
    {
        private readonly DtmHost _Host = new DtmHost();
        private readonly ProtocolProviderProfinet _Provider;
        private readonly EddGuid _DeviceType;

        public ProfinetTests()
        {
            _Provider = new ProtocolProviderProfinet(_Host.Environment);
            // Later assertions compare against these stored ids and this revision.
            _DeviceType = _Host.AddDeviceType(CommunicationProtocol.Profinet, 0x2A, 0x0102, "profinet_io", new[] { "2.1.3" });
            _Host.Activate(_DeviceType);
        }

        public void Dispose()
        {
            _Provider.Release();
            _Host.Dispose();
        }

        [Fact]
        public void Identification_MatchesTheVendor_DeviceAndTheMajorSoftwareRevision()
        {
            // Reads the type as the component gives it to the frame: one bus category with one
            // ident info.
            var typeConfiguration = _Host.Component.GetDeviceType(_Host.Component.ActiveDeviceType);
            var category = Assert.Single(typeConfiguration.BusCategories);

            var ident = Assert.IsType<DeviceIdentInfo<PnDeviceIdentInfo>>(Assert.Single(typeConfiguration.GetDeviceIdentInfos(category))).ProtocolSpecificIdentInfo;

            Assert.Equal((0x2Au, 0x0102u), (ident.VendorId.Value, ident.DeviceId.Value));
            // "V2.7" matches the stored "2.1.3" and "V3.0" does not, so a different major revision
            // is rejected.
            Assert.True(ident.SoftwareRevision.Match("V2.7", out _));
            Assert.False(ident.SoftwareRevision.Match("V3.0", out _));
        }

        [Fact]
        public void AnInstance_ConnectsToTheStationOfItsAddress_AndGivesItsNetworkData()
        {
            // This component is separate from the one Activate made. Its parent channel holds a
            // fieldbus device so that the instance can connect.
            var component = _Host.Dtm.NewComponent(deviceType: _DeviceType, channel: new ParentChannel(new FieldbusDevice(0x2A)));
            var deviceModel = _Host.Dtm.NewInstance(component);
            var station = new PnDeviceAddress { NameOfStation = "valve-1", MacAddress = new byte[6] };
            // One station is at local index 1, named "valve-1", with a MAC address of six zero
            // bytes.
            deviceModel.NetworkData.SetAddressInfo(new AddressInfo { ProtocolId = Fdt.Profinet.ProfinetInfo.ProtocolId, DeviceAddresses = new FdtList<DeviceAddress> { new DeviceAddress<PnDeviceAddress>(1, station) } });

            // Going online sends the connect request through the component's parent channel.
            Dtm.GoOnline(deviceModel, component);

            var connect = Assert.IsType<PnConnectRequest>(Assert.Single(component.Channel.ConnectRequests));
            // The connect takes the station name and local index from the address info, and the
            // manufacturer and device type ids from the stored type.
            Assert.Equal((component.DtmSystemTag, "valve-1", (ushort)0x2A, (ushort)0x0102, 1), (connect.DtmSystemTag, connect.Address.NameOfStation, connect.ManufacturerId, connect.DeviceTypeId, connect.LocalIndex));
            // The network data holds exactly one PROFINET item.
            var data = Assert.IsType<NetworkData<PnDeviceNetworkData>>(Assert.Single(deviceModel.NetworkData.GetNetworkDataInfo(Fdt.Profinet.ProfinetInfo.ProtocolId).NetworkDataItems)).ProtocolSpecificNetworkData;
            Assert.Equal(((ushort)0x2A, "Test Manufacturer", (ushort)0x0102, "Test Transmitter"), (data.VendorID, data.VendorName, data.DeviceID, data.DeviceName));
            // The instance is released before the host is disposed.
            Dtm.Release(deviceModel);
        }

        [Fact]
        public void NewConnectRequest_BeforeTheNetworkDataIsRead_UsesTheDefaultAddress()
        {
            var dtmSystemTag = Guid.NewGuid();

            var connect = Assert.IsType<PnConnectRequest>(_Provider.NewConnectRequest(dtmSystemTag));

            // With no network data read, the request still carries the tag and the stored vendor
            // and device ids.
            Assert.Equal((dtmSystemTag, (ushort)0x2A, (ushort)0x0102), (connect.DtmSystemTag, connect.ManufacturerId, connect.DeviceTypeId));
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
            // The converted read asks for a length of 4096.
            Assert.Equal(("r", (ushort)1, (ushort)2, (ushort)0x100, 4096u), (read.Id, read.Slot, read.Subslot, read.Index, read.Length));
            Assert.Equal(("w", (ushort)1, (ushort)3, (ushort)0x101), (write.Id, write.Slot, write.Subslot, write.Index));
            Assert.Equal(new byte[] { 4 }, write.CommunicationData);

            // Read reply bytes pass through unchanged, and a successful read has no response
            // codes.
            var readReply = Assert.IsType<Engine.ProfinetReadResponse>(Assert.Single(HartTests.Process(converter, read, new PnReadResponse { Id = "r", CommunicationData = new byte[] { 1, 2, 3 } })));
            Assert.Equal(new byte[] { 1, 2, 3 }, readReply.GetReplyData());
            Assert.Empty(readReply.GetResponseCodes());
            var writeReply = Assert.IsType<Engine.ProfinetWriteResponse>(Assert.Single(HartTests.Process(converter, write,
                new PnWriteResponse { Id = "w", ResponseError = new PnResponseError { ErrorCode1 = 0xB0, ErrorCode2 = 0x0A, ErrorDecode = 0x80 } })));
            // The write's PROFINET error becomes three response codes in this order: ErrorCode1,
            // ErrorCode2, ErrorDecode.
            Assert.Equal(new byte[] { 0xB0, 0x0A, 0x80 }, writeReply.GetResponseCodes());
        }

        [Fact]
        public void TransactionsConverter_ReportsAFailedRead_AsAReadResponseWithTheError()
        {
            var converter = _Provider.TransactionsConverter;
            var read = Assert.Single(converter.ConvertTransactionRequest(new[] { new Engine.ProfinetReadRequest("r", 1, 2, 0x100, 0) }));
            // A timeout with code "T" and no descriptor.
            var failure = new DtmCommunicationErrorTransactionResponse("r", Guid.Empty, new CommunicationError(CommunicationErrors.Timeout, "T", null));

            var reply = Assert.IsType<Engine.ProfinetReadResponse>(Assert.Single(HartTests.Process(converter, read, failure)));

            var error = reply.GetErrorInfo();
            // A timeout is reported as Failed, the code "T" is kept, and the missing descriptor is
            // replaced by the extension's fixed message.
            Assert.Equal((Engine.CommunicationErrors.Failed, "T", ZenbeFen.FdiDtm.ProtocolSupport.Extensions.ProtocolSupportExtensions.ErrorDescriptorMissingMessage), (error.GetError(), error.GetErrorCode(), error.GetErrorDescriptor()));
            Assert.Empty(reply.GetReplyData());
        }
    }
}
