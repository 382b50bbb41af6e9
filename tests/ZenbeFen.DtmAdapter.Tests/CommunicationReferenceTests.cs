/*
 * Checks that a transaction request goes out with the communication reference spelled exactly as
 * the channel's connect response wrote it. The test builds that response with an uppercase GUID
 * and converts it, then keeps the raw spelling through CommunicationReferenceHelper. It builds the
 * request from the parsed reference and swaps the kept spelling back in.
 */
using System;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Hart;
using Xunit;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.ProtocolHart;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The transaction job's rule on the communication reference: it goes out to the frame's channel as the channel wrote
/// it in its connect response.
/// </summary>
public class CommunicationReferenceTests
{
    [Fact]
    public void TransactionsGoOutWithTheChannelsSpellingOfTheCommunicationReference()
    {
        var provider = new ProtocolProviderHart(new[] { HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device) }, new NullLogger());
        var reference = Guid.NewGuid();
        // The uppercase form differs from Guid.ToString's lowercase output, so the assertions can
        // tell which spelling ended up in the request.
        var channelSpelling = reference.ToString().ToUpperInvariant();
        var connectFrame = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                           "<ConnectResponse fdt:communicationReference=\"" + channelSpelling + "\"/></FDT>";

        var connected = provider.ConvertToFdt2ConnectResponse(connectFrame);
        var kept = CommunicationReferenceHelper.FromConnectResponse(connectFrame, connected);
        // Built from the parsed reference with an empty HART payload, so on its own it would carry
        // the lowercase spelling.
        var request = provider.BuildFdt1TransactionRequest(new FdtList<TransactionRequest>(new HartTransactionRequest(0) { CommunicationData = new byte[0] }), connected.CommunicationReference);
        var sent = CommunicationReferenceHelper.Replace(request, kept);

        Assert.Equal(channelSpelling, kept);
        Assert.Contains(channelSpelling, sent);
        // Proves that Replace removed the lowercase spelling and did not merely add the channel's
        // spelling next to it.
        Assert.DoesNotContain(reference.ToString(), sent);
    }
}
