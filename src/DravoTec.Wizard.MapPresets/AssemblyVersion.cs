// The wizard rebuilds a preset assembly from its configuration when the file is missing or its
// version is below the wizard's own (ChartCodeBuilder.BuildAssembly), so the shipped one carries
// the wizard's version.
[assembly: System.Reflection.AssemblyVersion("7.0.2755.19355")]
