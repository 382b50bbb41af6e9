using System.Runtime.CompilerServices;

// Parts that use the internal catalog reader (IDbEngine, DbEngine, the Db* query rows, DbLocalizer, the settings
// and logger interfaces they implement).
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolSupport")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolHart")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfibus")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.ProtocolProfinet")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Data.Tests")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Protocols.Tests")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Tests")]
