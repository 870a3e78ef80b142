using System.Reflection;

// General information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyCultureAttribute("")]
[assembly: AssemblyVersionAttribute("7.0.2755.19355")]
