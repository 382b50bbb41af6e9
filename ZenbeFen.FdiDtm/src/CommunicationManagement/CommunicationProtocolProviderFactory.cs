/*
 * Creates and caches one protocol provider per CommunicationProtocol. GetProvider checks the
 * dictionary under its lock and, on the first request for a protocol, creates the provider through
 * IoC; later calls for that protocol return the same object. Release releases every cached
 * provider, empties the cache and then releases the base component.
 */
namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    using System;
    using System.Collections.Generic;
    using ZenbeFen.FdiDtm.Common;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.ProtocolHart;
    using ZenbeFen.FdiDtm.ProtocolProfibus;
    using ZenbeFen.FdiDtm.ProtocolProfinet;
    using ZenbeFen.FdiDtm.ProtocolSupport;
    using ZenbeFen.Infrastructure.LightInject;

    /// <summary>
    /// Gives the protocol provider of a communication protocol (HART, PROFIBUS, PROFINET); each is made once
    /// per DTM instance, and released with the factory.
    /// </summary>
    internal sealed class CommunicationProtocolProviderFactory : DtmServiceComponent, ICommunicationProtocolProviderFactory
    {
        private readonly Dictionary<CommunicationProtocol, ICommunicationProtocolProvider> _Providers = new Dictionary<CommunicationProtocol, ICommunicationProtocolProvider>();

        public CommunicationProtocolProviderFactory([Inject] IDtmEnvironment environment)
            : base(environment)
        {
        }

        public ICommunicationProtocolProvider GetProvider(CommunicationProtocol protocol)
        {
            // The lock stops two threads from both creating a provider for the same protocol, in
            // which case the second Add would throw on the duplicate key.
            lock (_Providers)
            {
                if (!_Providers.TryGetValue(protocol, out var provider))
                {
                    // An unsupported protocol throws here before Add runs, so nothing is cached
                    // and each later request throws again.
                    provider = Create(protocol);
                    _Providers.Add(protocol, provider);
                }
                return provider;
            }
        }

        private ICommunicationProtocolProvider Create(CommunicationProtocol protocol)
        {
            switch (protocol)
            {
                case CommunicationProtocol.HART:
                    return IoC.Create<ProtocolProviderHart>();
                case CommunicationProtocol.Profibus:
                    return IoC.Create<ProtocolProviderProfibus>();
                case CommunicationProtocol.Profinet:
                    return IoC.Create<ProtocolProviderProfinet>();
                default:
                    throw new ArgumentOutOfRangeException(nameof(protocol), protocol, "No protocol provider for this protocol");
            }
        }

        public override void Release()
        {
            // Release takes the same lock as GetProvider. After Clear, a later GetProvider call
            // would create a new provider.
            lock (_Providers)
            {
                foreach (var provider in _Providers.Values)
                {
                    provider.Release();
                }
                _Providers.Clear();
            }
            base.Release();
        }
    }
}
