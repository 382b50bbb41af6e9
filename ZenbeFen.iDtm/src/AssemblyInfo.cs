using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyDescription("Command-line interface of the iDtm CMD Tool")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("ZenbeFen")]
[assembly: AssemblyProduct("ZenbeFen.iDtm")]
[assembly: AssemblyCopyright("Copyright ©  2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("5F9F3F5E-1D91-433E-B241-8A2D52108ACB")]

[assembly: AssemblyVersion("1.8.101.0")]
