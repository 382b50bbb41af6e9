using System.Runtime.CompilerServices;

// The adapter implements the internal provider factory interface.
[assembly: InternalsVisibleTo("ZenbeFen.DtmAdapter")]
