using System.Runtime.CompilerServices;

// The adapter's UI part uses its frame layer, documents and messages; the tests start the adapter through its test hooks.
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.UserInterface")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.Tests")]
