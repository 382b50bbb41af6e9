/*
 * Exercises the PROFIBUS protocol provider against a DtmHost holding a device type whose
 * description is the GSD text kept in Gsd. The constructor registers and activates that device
 * type and builds the provider on the host's environment. xUnit runs each test on a new instance,
 * and Dispose releases the provider before the host. Tests either call the provider directly
 * (network data, bus master parameters, connect requests, transaction conversion) or create a DTM
 * instance through NewInstance, whose parent channel reaches a FieldbusDevice that records the
 * reads it answers. Each instance made in a test is released before the test ends.
 */
using System;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Profibus;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Profibus;
using Fdt.Dtm.Profibus;
using Fdt.Profibus;
using FrameHost.Frame;
using Xunit;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.ProtocolProfibus;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.Tests;
using Engine = Fdi.DeviceModelServices.Managed.Communication;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>
    /// The PROFIBUS protocol provider: the device type's GSD file from the catalog, and the DP/V1 transactions; a DTM
    /// instance of the device type with the stand-in device behind its parent channel.
    /// </summary>
    public sealed class ProfibusTests : IDisposable
    {
        /// <summary>A GSD file of a modular DP/V1 slave: two slots, three modules, user parameters with a text list.</summary>
        private const string Gsd = @"#Profibus_DP
; test device
GSD_Revision = 5
Vendor_Name = ""Test Vendor""
Ident_Number = 0x1234
DPV1_Slave = 1
C1_Read_Write_supp = 1
C1_Max_Data_Len = 200
Max_Data_Len = 240
Max_Diag_Data_Len = 20
Modular_Station = 1
Max_Module = 2
Max_Input_Len = 10
Max_Output_Len = 10
Ext_User_Prm_Data_Const(0) = 0x01,0x02
Ext_User_Prm_Data_Ref(2) = 1
Ext_User_Prm_Data_Const(4) = 0x05
PrmText = 1
Text(0) = ""Off""
Text(1) = ""On""
EndPrmText
ExtUserPrmData = 1 ""Mode""
Unsigned8 1 0-1
Prm_Text_Ref = 1
EndExtUserPrmData
Module = ""AI 1 word"" 0x50
1
EndModule
Module = ""AO 1 word"" 0x60
2
EndModule
Module = ""AI 2 words"" 0x51
3
EndModule
SlotDefinition
Slot(1) = ""Inputs"" 1 1,3
Slot(2) = ""Outputs"" 2 2
EndSlotDefinition
; end
";

        /// <summary>
        /// Each test gets its own host, since xUnit builds a new instance of the class for every
        /// test.
        /// </summary>
        private readonly DtmHost _Host = new DtmHost();
        private readonly ProtocolProviderProfibus _Provider;
        private readonly EddGuid _DeviceType;

        public ProfibusTests()
        {
            _Provider = new ProtocolProviderProfibus(_Host.Environment);
            // The values 0x26 and 0x1234 match the FieldbusDevice used by the tests and the GSD's
            // Ident_Number; the file is registered as device.gse, the name the network data later
            // points back to.
            _DeviceType = _Host.AddDeviceType(CommunicationProtocol.Profibus, 0x26, 0x1234, "profibus_dp", new[] { "1.0" }, "device.gse", Gsd);
            _Host.Activate(_DeviceType);
        }

        public void Dispose()
        {
            // The provider is released before the host whose environment it was built on.
            _Provider.Release();
            _Host.Dispose();
        }

        /// <summary>A DTM instance of <paramref name="deviceType"/> whose parent channel leads to <paramref name="device"/>.</summary>
        private (IDeviceModel DeviceModel, FrameComponent Component) NewInstance(EddGuid deviceType, FieldbusDevice device)
        {
            // The component carries the device type and a ParentChannel to the given device, and
            // is returned as well so tests can inspect its channel.
            var component = _Host.Dtm.NewComponent(deviceType: deviceType, channel: new ParentChannel(device));
            return (_Host.Dtm.NewInstance(component), component);
        }

        [Fact]
        public void NetworkData_OfAnInstance_IsMadeFromTheGsdFileOfThePackage()
        {
            var (deviceModel, _) = NewInstance(_DeviceType, new FieldbusDevice(0x26));

            // Network data is read for the DP/V1 protocol id and must hold exactly one item, typed
            // for PROFIBUS.
            var networkDataInfo = deviceModel.NetworkData.GetNetworkDataInfo(ProfibusDpv1Info.ProtocolId);

            var data = Assert.IsType<NetworkData<ProfibusNetworkData>>(Assert.Single(networkDataInfo.NetworkDataItems)).ProtocolSpecificNetworkData;
            // The ident number, DP/V1 flags and most lengths come from the GSD keys: Ident_Number
            // 0x1234, DPV1_Slave, Max_Diag_Data_Len 20, Max_Module 2, Max_Input_Len 10 and
            // Max_Data_Len 240. The alarm length 14 and channel data length 244 are the values the
            // provider must produce for this file.
            Assert.Equal((ushort)0x1234, data.PrmDataIdentNumber);
            Assert.True(data.SlaveFlagDpv1Slave);
            Assert.True(data.PrmDataDpv1Enable);
            Assert.Equal(((byte)20, (byte)14, (byte)244), (data.MaxDiagDataLen, data.MaxAlarmLen, data.MaxChannelDataLen));
            Assert.Equal(((ushort)2, (ushort)10, (ushort)240), (data.MaxModules, data.MaxInputLen, data.MaxDataLen));
            // Bytes 0-1 and byte 4 are the Ext_User_Prm_Data_Const values, and bytes 2 and 3 are
            // expected to be zero.
            Assert.Equal(new byte[] { 0x01, 0x02, 0x00, 0x00, 0x05 }, data.ExtPrmData);
            // Each slot takes its default module, slot 1 module 1 (0x50) and slot 2 module 2
            // (0x60), giving one input word and one output word, hence 2 bytes each.
            Assert.Equal(new byte[] { 0x50, 0x60 }, data.CfgData);
            Assert.Equal(((ushort)2, (ushort)2), (data.CurrentInputLen, data.CurrentOutputLen));
            Assert.EndsWith("device.gse", data.DeviceDescriptionReference.Reference.LocalPath);
            Dtm.Release(deviceModel);
        }

        [Fact]
        public void NetworkData_TakesTheUserParameterBytes_AndTheRequiredAlarm_FromTheGsdFile()
        {
            // The replacement adds a User_Prm_Data list continued onto a second line after a
            // backslash and a trailing comment, plus Diagnostic_Alarm_required; the new device
            // type has its own ident 0x5678 and file name.
            var gsd = Gsd.Replace("Max_Module = 2", "Max_Module = 2\nUser_Prm_Data = 0x00,\\ ; reserved\n0x0A\nDiagnostic_Alarm_required = 1");
            var deviceType = _Host.AddDeviceType(CommunicationProtocol.Profibus, 0x26, 0x5678, "profibus_dp", new[] { "1.0" }, "user.gse", gsd);
            var (deviceModel, _) = NewInstance(deviceType, new FieldbusDevice(0x26));

            var networkDataInfo = deviceModel.NetworkData.GetNetworkDataInfo(ProfibusDpv1Info.ProtocolId);

            var data = ((NetworkData<ProfibusNetworkData>)networkDataInfo.NetworkDataItems[0]).ProtocolSpecificNetworkData;
            // The continued list must yield both bytes, 0x00 from the first line and 0x0A from the
            // second.
            Assert.Equal(new byte[] { 0x00, 0x0A }, data.PrmDataUsrPrmData);
            Assert.True(data.PrmDataDiagnosticAlarmRequired);
            Dtm.Release(deviceModel);
        }

        [Fact]
        public void GsdParser_KeepsTheAllowedValuesOfAParameterDefinedWithASet()
        {
            // The GSD is parsed from a temporary file, which is deleted again before the
            // assertions.
            var path = System.IO.Path.GetTempFileName();
            // Parameter 1 becomes a bit area over bits 2-4 with allowed values 1, 3 and 5. A
            // second parameter, an Unsigned8 allowed only 0, 2 and 4, is inserted before the text
            // list.
            System.IO.File.WriteAllText(path, Gsd.Replace("Unsigned8 1 0-1", "BitArea(2-4) 1 1,3,5")
                .Replace("PrmText = 1", "ExtUserPrmData = 2 \"Level\"\nUnsigned8 2 0,2,4\nEndExtUserPrmData\nPrmText = 1"));

            var infos = ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser.Parser.Parse(path).ExtUserPrmDataInfos;
            System.IO.File.Delete(path);

            // For both parameter kinds, a set, unlike a range such as 0-1, must come back as its
            // exact list of allowed values.
            Assert.Equal(new byte[] { 1, 3, 5 }, ((ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser.BitAreaExtParam)infos.Single(i => i.ReferenceNumber == 1).Value).AllowedValues);
            Assert.Equal(new byte[] { 0, 2, 4 }, ((ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser.GsdExtParam<byte>)infos.Single(i => i.ReferenceNumber == 2).Value).AllowedValues);
        }

        [Fact]
        public void ProcessData_OfAnInstance_HasOneSignalPerModuleElement_WithItsSlotAndBitPosition()
        {
            var (deviceModel, _) = NewInstance(_DeviceType, new FieldbusDevice(0x26));
            _ = deviceModel.NetworkData.GetNetworkDataInfo(ProfibusDpv1Info.ProtocolId); // the frame asks for the network data first, which reads the GSD file

            var processData = deviceModel.ProcessData;
            // The Begin/End pair is used synchronously: End is called straight away on Begin's
            // result.
            var signals = processData.EndGetProcessData(processData.BeginGetProcessData(ProfibusDpv1Info.ProtocolId, null, null))
                .ProcessDataItems.Cast<IOSignalInfo<Dpv1IOSignalInfo>>().ToList();

            // Slot 1's module 1 yields an input and slot 2's module 2 an output, each labelled
            // with its slot's name.
            Assert.Equal(new[] { "S1M1P0", "S2M2P0" }, signals.Select(s => s.Id));
            Assert.Equal(new[] { "Input", "Output" }, signals.Select(s => s.SignalType.ToString()));
            Assert.Equal(new[] { "Inputs", "Outputs" }, signals.Select(s => s.Label));
            var input = signals[0].ProtocolSpecificInfo;
            // The one-word input starts at bit 0 of slot 1 and spans 16 bits, or 2 bytes.
            Assert.Equal(((byte)1, 0u, 16u, 2u), (input.Slot, input.BitPosition, input.BitLength, input.DatatypeInfo.ByteLength));
            Dtm.Release(deviceModel);
        }

        [Fact]
        public void ChoosingAnotherModule_ChangesTheConfigurationData()
        {
            var networkData = _Provider.NetworkData;
            // The first bus master parameter is taken as slot 1; its value is replaced by module
            // 3, keeping the id, name and item list.
            var slot = _Provider.GetBusMasterParameters()[0];

            _Provider.SetBusMasterParameters(new System.Collections.Generic.List<UiParameterData> { new UiParameterData(slot.Id, slot.Name, "3", slot.Items, false) });

            var data = ((NetworkData<ProfibusNetworkData>)networkData.GetNetworkDataInfo(ProfibusDpv1Info.ProtocolId).NetworkDataItems[0]).ProtocolSpecificNetworkData;
            // Module 3 (0x51) replaces 0x50 in slot 1 and slot 2 keeps 0x60; the network data
            // object was fetched before the change, so it must reflect the change when read again.
            Assert.Equal(new byte[] { 0x51, 0x60 }, data.CfgData);
        }

        [Fact]
        public void HardwareScan_OfAPaDevice_ReadsTheManufacturerFromThePhysicalBlock_AndTheTypeCheckComparesIt()
        {
            // The PA device type reuses the GSD text under 0x2A, the value the FieldbusDevice
            // below is created with.
            var paDeviceType = _Host.AddDeviceType(CommunicationProtocol.Profibus, 0x2A, 0x1234, "profibus_pa", new[] { "1.0" }, "device.gse", Gsd);
            var device = new FieldbusDevice(0x2A);
            var (deviceModel, _) = NewInstance(paDeviceType, device);
            deviceModel.CommunicationController.StartCommunication(ConnectMode.AutoConnectOnDemand);

            // The scan's progress callback does nothing, and Begin/End are again used
            // synchronously.
            var scanInfo = deviceModel.HardwareInformation.EndHardwareScan(deviceModel.HardwareInformation.BeginHardwareScan(ProfibusDpv1Info.ProtocolId, (p, s) => { }, null, null));

            // The directory object's header and entries (slot 1), then the physical block's manufacturer id (slot 0, index 16 + 10).
            Assert.Equal(new[] { (1, 0, 0), (1, 0, 1), (0, 0, 26) }, device.Reads);
            // The value 0x2A read from the device comes back as the scanned manufacturer.
            Assert.Equal((ushort)0x2A, Assert.IsType<DeviceScanInfo<ProfibusDeviceScanInfo>>(scanInfo).ProtocolSpecificScanInfo.ManufacturerId);
            Dtm.Release(deviceModel);

            // A second device created with 0x2B differs from the type's 0x2A. Once connected, the
            // type check must abort and the channel must see exactly one disconnect; WaitFor polls
            // because this happens after StartCommunication returns.
            var (otherModel, other) = NewInstance(paDeviceType, new FieldbusDevice(0x2B));
            otherModel.CommunicationController.StartCommunication(ConnectMode.StayConnected);
            Assert.True(Dtm.WaitFor(() => other.Channel.DeviceTypeCheckResults.Contains(DeviceTypeCheckResult.Abort) && other.Channel.Disconnects == 1));
            Dtm.Release(otherModel);
        }

        [Fact]
        public void ConnectAndDisconnectRequests_UseTheBusAddress()
        {
            var networkData = _Provider.NetworkData;
            // Bus address 5 is set through the network data for DP/V1 before the provider builds
            // any request.
            var address = new AddressInfo { ProtocolId = ProfibusDpv1Info.ProtocolId, DeviceAddresses = new FdtList<DeviceAddress> { new DeviceAddress<ProfibusDeviceAddress>(1, new ProfibusDeviceAddress(5)) } };
            networkData.SetAddressInfo(address);
            var dtmSystemTag = Guid.NewGuid();

            var connect = Assert.IsType<Dpv1ConnectRequest>(_Provider.NewConnectRequest(dtmSystemTag));

            // The connect request carries the given system tag and the address taken from the
            // network data.
            Assert.Equal((dtmSystemTag, (byte)5), (connect.DtmSystemTag, connect.Address.BusAddress));
            var reference = Guid.NewGuid();
            var disconnect = Assert.IsType<Dpv1DisconnectRequest>(_Provider.NewDisconnectRequest(reference));
            // The disconnect request carries the given communication reference and has Abort set.
            Assert.Equal((reference, true), (disconnect.CommunicationReference, disconnect.Abort));
        }

        [Fact]
        public void TransactionsConverter_TurnsEngineReadsAndWritesIntoDpv1Requests_AndTheRepliesBack()
        {
            var converter = _Provider.TransactionsConverter;

            // One engine read (slot 1, index 16) and one write (slot 2, index 17, one data byte)
            // become DP/V1 requests in the same order, keeping their ids.
            var requests = converter.ConvertTransactionRequest(new Engine.TransactionRequest[]
            {
                new Engine.ProfibusReadRequest("r", 1, 16), new Engine.ProfibusWriteRequest("w", 2, 17, new byte[] { 9 }),
            });

            var read = Assert.IsType<Dpv1ReadRequest>(requests[0]);
            var write = Assert.IsType<Dpv1WriteRequest>(requests[1]);
            Assert.Equal(("r", (byte)1, (byte)16), (read.Id, read.Slot, read.Index));
            Assert.Equal(("w", (byte)2, (byte)17), (write.Id, write.Slot, write.Index));
            Assert.Equal(new byte[] { 9 }, write.CommunicationData);

            // A read reply whose three error code bytes are zero yields the data and no error
            // info; the write reply only has to carry its id back.
            var readReply = Assert.IsType<Engine.ProfibusReadResponse>(Assert.Single(HartTests.Process(converter, read,
                new Dpv1ReadResponse { Id = "r", Slot = 1, Index = 16, CommunicationData = new byte[] { 7, 8 }, ErrorCode = new byte[] { 0, 0, 0 } })));
            Assert.Equal(new byte[] { 7, 8 }, readReply.GetReplyData());
            Assert.Null(readReply.GetErrorInfo());
            var writeReply = Assert.IsType<Engine.ProfibusWriteResponse>(Assert.Single(HartTests.Process(converter, write, new Dpv1WriteResponse { Id = "w", Slot = 2, Index = 17 })));
            Assert.Equal("w", writeReply.GetTransactionId());
        }

        [Fact]
        public void TransactionsConverter_ReportsAFailedWrite_AsAWriteResponseWithTheError()
        {
            var converter = _Provider.TransactionsConverter;
            var write = Assert.Single(converter.ConvertTransactionRequest(new[] { new Engine.ProfibusWriteRequest("w", 2, 17, new byte[] { 9 }) }));
            // The failure is a communication error response for the write's id with AccessLocked,
            // not a DP/V1 write response.
            var failure = new DtmCommunicationErrorTransactionResponse("w", Guid.Empty, new CommunicationError(CommunicationErrors.AccessLocked, "L", "locked"));

            var reply = Assert.IsType<Engine.ProfibusWriteResponse>(Assert.Single(HartTests.Process(converter, write, failure)));

            // The error must map to the engine's AccessLocked, with no response codes attached.
            Assert.Equal(Engine.CommunicationErrors.AccessLocked, reply.GetErrorInfo().GetError());
            Assert.Empty(reply.GetResponseCodes());
        }
    }
}
