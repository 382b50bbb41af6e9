/*
 * Declares the lookup of the protocol provider for a communication protocol value.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using ZenbeFen.FdiDtm.Common;

    internal interface ICommunicationProtocolProviderFactory
    {
        ICommunicationProtocolProvider GetProvider(CommunicationProtocol protocol);
    }
}
