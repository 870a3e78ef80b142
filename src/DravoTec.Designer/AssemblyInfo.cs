using System.Reflection;

// The chart names this assembly as "DravoTec.Designer, Version=7.0.2755.19355" (Chart.DesignerAssemblyName),
// and the wizard loader asks for DravoTec.Wizard of this same version.
[assembly: AssemblyTitle("DravoTec.Designer")]
[assembly: AssemblyVersion("7.0.2755.19355")]
[assembly: AssemblyFileVersion("7.0.2755.19355")]

// The tests check the designer's own persisters (binary and XML) and helpers.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Tests")]
