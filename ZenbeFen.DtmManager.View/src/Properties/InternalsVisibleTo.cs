using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenbeFen.DtmManager.View.Tests")]
