/*
 * Defines an internal contract for creating, looking up and checking providers keyed by
 * CommunicationProtocol; InitializeProvider receives the bus categories and logger a provider
 * needs.
 */
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.FdiDtm.Common;

using System.Collections.Generic;

namespace ZenbeFen.DtmAdapter.ProtocolSupport
{
    internal interface IDtmAdapterCommunicationProtocolProviderFactory
    {
        IDtmAdapterCommunicationProtocolProvider InitializeProvider(CommunicationProtocol protocol,
            IEnumerable<BusCategory> busCategories,
            IDtmLogger logger);

        IDtmAdapterCommunicationProtocolProvider GetProvider(CommunicationProtocol protocol);

        bool IsProviderInitialized(CommunicationProtocol protocol);
    }
}
