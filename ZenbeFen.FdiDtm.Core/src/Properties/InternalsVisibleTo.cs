using System.Runtime.CompilerServices;

// Parts that derive from or call the internal DTM service base (DtmService ctor, ServiceEnv, Alize,
// DtmServiceComponent, DtmMessageProcessor/Interceptor, DeadlocklessManualDtmOperation).
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.Core")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolHart")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfibus")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfinet")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Core.Tests")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Tests")]
