using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenbeFen.DtmManager.Application.Tests")]
