using System.Runtime.CompilerServices;

// The adapter's protocol provider factory creates the internal PROFINET provider.
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter.Tests")]
