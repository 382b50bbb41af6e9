/*
 * Creates and hands out one communication protocol provider for each supported protocol (HART,
 * Profibus and Profinet) and keeps each in its own field for the life of the factory.
 * InitializeProvider must run once per protocol before GetProvider is used. A second
 * initialization of the same protocol throws, and GetProvider throws until the first one has run.
 * IsProviderInitialized lets a caller check first. Both lookups go through GetProviderInternal,
 * which maps the protocol to its field.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Common;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.DtmAdapter.ProtocolHart;
using ZenbeFen.DtmAdapter.ProtocolProfibus;
using ZenbeFen.DtmAdapter.ProtocolProfinet;
using ZenbeFen.DtmAdapter.ProtocolSupport;

namespace ZenbeFen.DtmAdapter
{
    /// <summary>
    /// IDtmAdapterCommunicationProtocolProviderFactory implementation
    /// </summary>
    internal class DtmAdapterCommunicationProtocolProviderFactory : IDtmAdapterCommunicationProtocolProviderFactory
    {
        /// <summary>
        /// Each field stays null until InitializeProvider builds its provider and is never reset
        /// here, so each protocol is initialized at most once per factory instance.
        /// </summary>
        private ProtocolProviderHart _HartProtocolProvider;
        private ProtocolProviderProfibus _ProfibusProtocolProvider;
        private ProtocolProviderProfinet _ProfinetProtocolProvider;


        public DtmAdapterCommunicationProtocolProviderFactory()
        {
            _HartProtocolProvider = null;
            _ProfibusProtocolProvider = null;
            _ProfinetProtocolProvider = null;
        }


        /// <summary>
        /// Creates an instance of <see cref="IDtmAdapterCommunicationProtocolProvider"/> for the protocol by given busCategories 
        /// and initializes the respective channels </summary>
        /// <param name="protocol"></param>
        /// <param name="busCategories"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public IDtmAdapterCommunicationProtocolProvider InitializeProvider(CommunicationProtocol protocol,
                                                                           IEnumerable<BusCategory> busCategories,
                                                                           IDtmLogger logger)
        {
            // Stays null unless this call creates a provider; the check after the switch turns
            // that null into the already-initialized error.
            IDtmAdapterCommunicationProtocolProvider provider = null;

            switch (protocol)
            {
                case CommunicationProtocol.HART:

                    // Example: the first HART call finds the field null, builds the provider from
                    // busCategories and logger, and returns it. A second HART call skips this
                    // block, so provider stays null and the existing provider is left untouched.
                    if (_HartProtocolProvider == null)
                    {
                        _HartProtocolProvider = new ProtocolProviderHart(busCategories, logger);
                        provider = _HartProtocolProvider;
                    }
                    break;


                case CommunicationProtocol.Profibus:

                    if (_ProfibusProtocolProvider == null)
                    {
                        _ProfibusProtocolProvider = new ProtocolProviderProfibus(busCategories, logger);
                        provider = _ProfibusProtocolProvider;
                    }
                    break;

                case CommunicationProtocol.Profinet:

                    if (_ProfinetProtocolProvider == null)
                    {
                        _ProfinetProtocolProvider = new ProtocolProviderProfinet(busCategories, logger);
                        provider = _ProfinetProtocolProvider;
                    }
                    break;


                default:
                    // Any enum value outside the three cases, such as one cast from an integer,
                    // fails here before any field is changed.
                    throw new ArgumentOutOfRangeException("protocol", $"Protocol provider for '{protocol}' not found!", null);
            }

            if (provider == null)
            {
                throw new InvalidOperationException($"The protocol provider for '{protocol}' is already initialized!");
            }

            return provider;
        }


        /// <summary>
        /// Returns the initialized <see cref="IDtmAdapterCommunicationProtocolProvider"/> for the protocol
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public IDtmAdapterCommunicationProtocolProvider GetProvider(CommunicationProtocol protocol)
        {
            // Throws instead of returning null, so callers get a provider only after
            // InitializeProvider has succeeded for this protocol.
            IDtmAdapterCommunicationProtocolProvider provider = GetProviderInternal(protocol);

            if (provider == null)
            {
                throw new InvalidOperationException($"The protocol provider for '{protocol}' is not initialized!");
            }

            return provider;

        }


        /// <summary>
        /// Returns <see langword="true"/> if the provider is already initialized or <see langword="false"/> otherwise
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public bool IsProviderInitialized(CommunicationProtocol protocol)
        {
            // Unknown protocols still throw from GetProviderInternal rather than returning false.
            return GetProviderInternal(protocol) != null;
        }


        /// <summary>
        /// Shared lookup for GetProvider and IsProviderInitialized; returns null for a known
        /// protocol that is not yet initialized.
        /// </summary>
        private IDtmAdapterCommunicationProtocolProvider GetProviderInternal(CommunicationProtocol protocol)
        {
            IDtmAdapterCommunicationProtocolProvider provider;

            switch (protocol)
            {
                case CommunicationProtocol.HART:
                    provider = _HartProtocolProvider;
                    break;

                case CommunicationProtocol.Profibus:
                    provider = _ProfibusProtocolProvider;
                    break;

                case CommunicationProtocol.Profinet:
                    provider = _ProfinetProtocolProvider;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("protocol", $"Protocol provider for '{protocol}' not found!", null);
            }

            return provider;
        }

    }
}
