using System.Runtime.CompilerServices;

// Parts that use the internal protocol support (ICommunicationProtocolProvider and its factory, DtmNetworkData,
// SubscriptionHandler, the slow-communication protector, IdentCheckDetail).
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.Core")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolHart")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfibus")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfinet")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Protocols.Tests")]
