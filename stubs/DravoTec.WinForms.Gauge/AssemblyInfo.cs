// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: assembly identity.
using System.Reflection;

[assembly: AssemblyTitle("DravoTec.WinForms.Gauge")]
[assembly: AssemblyProduct("DravoTec Gauge for WinForms (stand-in)")]
[assembly: AssemblyDescription("Plain stand-in for the gauge library: the members its callers use, drawn plainly.")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
