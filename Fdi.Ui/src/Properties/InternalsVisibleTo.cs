using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Fdi.Ui.Tests")]
