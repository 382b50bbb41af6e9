using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Tests")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface.Tests")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Protocols.Tests")]
