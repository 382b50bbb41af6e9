using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenbeFen.FdiDtm.UserInterface.Tests")]
