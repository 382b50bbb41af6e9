using System.Runtime.CompilerServices;

// The adapter and its UI part use the internal execution groups, XML helpers, service environment and user information.
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.Tests")]
