/*
 * Builds proxies through DynamicProxyFactory and checks which FDT interfaces they implement. The
 * DTM proxy test compares a proxy made from a listed interface string with one made from null. The
 * channel proxy test wraps a fake channel and initializes the proxy with an id and runtime
 * information. It then checks that connect, channel path and scan calls reach the fake, while
 * connect responses come back to the caller's own events object.
 */
using System;
using Jigfdt.Fdt100;
using Xunit;
using ZenbeFen.DtmTransparentProxy;
using ZenbeFen.DtmTransparentProxy.DynamicProxy;

namespace ZenbeFen.DtmTransparentProxy.Tests;

/// <summary>
/// The class factory's proxy is compiled at run time from the embedded templates; the DTM's registry list
/// FDT12Supported decides which optional FDT 1.2 interfaces a frame finds on it.
/// </summary>
public class DynamicProxyFactoryTests
{
    [Fact]
    public void DtmProxyShowsOnlyTheOptionalInterfacesTheDtmLists()
    {
        // The list mixes separators with and without a space and includes a name that is no
        // interface, which must not stop IDtm2 and IDtmChannel from being found.
        var listed = DynamicProxyFactory.CreateTransparentDynamicProxy("IDtm2; IDtmChannel;IUnknownThing");
        // Null yields a proxy that has the optional interfaces the test checks, IDtmParameter and
        // IDtmApplication among them.
        var all = DynamicProxyFactory.CreateTransparentDynamicProxy(null);

        Assert.IsAssignableFrom<IDtm>(listed);
        Assert.IsAssignableFrom<IDtm2>(listed);
        Assert.IsAssignableFrom<IDtmChannel>(listed);
        // Interfaces missing from the list stay off the proxy, so a type test against them fails.
        Assert.False(listed is IDtmParameter);
        Assert.False(listed is IDtmOnlineParameter);
        Assert.IsAssignableFrom<IDtmParameter>(all);
        Assert.IsAssignableFrom<IDtmApplication>(all);
    }

    [Fact]
    public void CommunicationChannelProxyForwardsConnectAndAnswersThroughItsOwnCallback()
    {
        var channel = new FakeCommunicationChannel();
        // The configuration names IFdtChannelScan, the same name given to
        // CreateChannelDynamicProxy below.
        var runtime = new RuntimeInformation(new RuntimeConfiguration(Guid.NewGuid(), "root", "IFdtChannelScan"));

        var proxy = DynamicProxyFactory.CreateChannelDynamicProxy("IFdtChannelScan");
        proxy.Initialize("7", channel, runtime);
        var events = new RecordingEvents();
        // The fake answers synchronously inside ConnectRequest, so events.Last is already set when
        // the call returns.
        bool accepted = ((IFdtCommunication)proxy).ConnectRequest(events, "inv-1", "{036D1498-387B-11D4-86E1-00E0987270B9}", "<FDT/>");

        Assert.True(accepted);
        // The fake received a callback other than the caller's events, yet the response still
        // reached events, so the proxy places its own callback between them.
        Assert.NotSame(events, channel.Callback);
        Assert.Equal("inv-1|<connected/>", events.Last);
        Assert.Equal("ch/1", ((IFdtChannel)proxy).GetChannelPath());
        Assert.True(((IFdtChannelScan)proxy).ScanRequest("inv-2", "<scan/>"));
        // Without the interface name, the channel proxy does not implement IFdtChannelScan.
        Assert.False(DynamicProxyFactory.CreateChannelDynamicProxy(null) is IFdtChannelScan);
    }

    private sealed class RecordingEvents : IFdtCommunicationEvents
    {
        public string Last;
        public void OnAbort(string communicationReference) => Last = communicationReference;
        public void OnConnectResponse(string invokeId, string response) => Last = invokeId + "|" + response;
        public void OnDisconnectResponse(string invokeId, string response) => Last = invokeId + "|" + response;
        public void OnTransactionResponse(string invokeId, string response) => Last = invokeId + "|" + response;
    }

    /// <summary>
    /// Implements the three channel interfaces the proxy forwards to; only ConnectRequest,
    /// GetChannelPath and ScanRequest return anything the test checks.
    /// </summary>
    private sealed class FakeCommunicationChannel : IFdtChannel, IFdtCommunication, IFdtChannelScan
    {
        /// <summary>
        /// Keeps the callback ConnectRequest received so the test can compare it with the caller's
        /// object.
        /// </summary>
        public IFdtCommunicationEvents Callback;
        public string GetChannelParameters(string parameterPath, string protocolId) => "";
        public bool SetChannelParameters(string parameterPath, string protocolId, string XmlDocument) => false;
        public string GetChannelPath() => "ch/1";

        public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            Callback = callBack;
            callBack.OnConnectResponse(invokeId, "<connected/>");
            return true;
        }

        public bool DisconnectRequest(string invokeId, string fieldbusFrame) => true;
        public bool TransactionRequest(string invokeId, string fieldbusFrame) => true;
        public void Abort(string fieldbusFrame) { }
        public string GetSupportedProtocols() => "";
        public bool SequenceBegin(string fieldbusFrame) => false;
        public bool SequenceStart(string fieldbusFrame) => false;
        public bool SequenceEnd(string fieldbusFrame) => false;
        public bool ScanRequest(string invokeId, string request) => request == "<scan/>";
        public bool CancelAction(string invokeId) => true;
    }
}
