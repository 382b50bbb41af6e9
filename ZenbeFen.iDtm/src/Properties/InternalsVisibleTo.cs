using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenbeFen.iDtm.Tests")]
