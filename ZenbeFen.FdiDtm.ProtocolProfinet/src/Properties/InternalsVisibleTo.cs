using System.Runtime.CompilerServices;

// The DTM creates the internal protocol provider and transactions converter of this part (through its protocol
// provider factory).
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm")]
[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.Protocols.Tests")]
