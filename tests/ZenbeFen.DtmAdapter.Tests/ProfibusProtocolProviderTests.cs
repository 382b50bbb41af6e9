/*
 * Checks ProtocolProviderProfibus in two places: a disconnect request built from an FDT 2
 * reference alone, and the bus address range check when a parameter document is read. For the
 * disconnect, the provider first sees a connect response and is then expected to recall that
 * connection's bus address and api by its communication reference.
 */
using System;
using System.Xml;
using Fdt;
using Fdt.Communication.Profibus;
using Fdt.Dtm.Network.Profibus;
using Fdt.Profibus;
using Xunit;
using ZenbeFen.DtmAdapter.ProtocolProfibus;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>The PROFIBUS provider's disconnect: FDT 2 gives no address, so the one the channel connected to is put in.</summary>
public class ProfibusProtocolProviderTests
{
    [Fact]
    public void DisconnectFrameCarriesTheBusAddressTheChannelConnectedTo()
    {
        var provider = new ProtocolProviderProfibus(new[] { new BusCategory(ProfibusDpv1Info.ProtocolId, "PROFIBUS DP/V1") }, new NullLogger());
        var reference = Guid.NewGuid();
        var other = Guid.NewGuid();

        // The connect response ties the reference to bus address 17 and api 2, which the
        // disconnect must later reproduce.
        var connected = provider.ConvertToFdt2ConnectResponse(
            "<FDT xmlns=\"x-schema:FDTProfibusDPV1CommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
            $"<ConnectResponse fdt:communicationReference=\"{reference}\" busAddress=\"17\" api=\"2\"/></FDT>");

        var disconnect = provider.BuildFdt1DisconnectRequest(new Dpv1DisconnectRequest(connected.CommunicationReference, false));
        // The other reference never connected, so its request is expected to carry bus address 0.
        var unknown = provider.BuildFdt1DisconnectRequest(new Dpv1DisconnectRequest(other, false));

        Assert.Contains("busAddress=\"17\"", disconnect);
        Assert.Contains("api=\"2\"", disconnect);
        // The disconnect also carries the connected reference itself.
        Assert.Contains(reference.ToString(), disconnect);
        Assert.Contains("busAddress=\"0\"", unknown);
    }

    [Fact]
    public void ParameterDocumentWithBusAddressOutOfRangeReportsTheError()
    {
        var provider = new ProtocolProviderProfibus(new[] { new BusCategory(ProfibusDpv1Info.ProtocolId, "PROFIBUS DP/V1") }, new NullLogger());
        var document = new XmlDocument();
        // A bus address of 300 sits beside a valid configuration part taken from default
        // ProfibusNetworkData, so only the address can cause the error.
        document.LoadXml("<FDT><DtmDevice><BusInformation><MasterSlaveBus busAddress=\"300\" busMasterConfigurationPart=\"" +
            new ProfibusNetworkData().ToBusMasterConfigurationPart() + "\"/></BusInformation></DtmDevice></FDT>");

        provider.ParseParameterXml(document, new XmlNamespaceManager(document.NameTable), out _, out _, out var errors);

        // The error text names the busAddress attribute.
        Assert.Contains("busAddress", errors);
    }
}
