// Stands in for WPF's PresentationCore under Mono: the assembly version of the original (4.0.0.0).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
