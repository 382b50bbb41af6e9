using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591
[assembly: ComVisible(false)]
[assembly: Guid("eab80379-36d8-4e5d-9101-8ac4a6a1b905")]
[assembly: AssemblyCompany("ELREVIA Development")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © ELREVIA Development GmbH 2020")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyFileVersion("1.8.101.0")]
[assembly: AssemblyProduct("ELREVIA")]
[assembly: AssemblyTitle("ZenbeFen.DtmAdapter")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("1.8.101.0")]
[assembly: NeutralResourcesLanguageAttribute("en")]
#pragma warning restore 1591
