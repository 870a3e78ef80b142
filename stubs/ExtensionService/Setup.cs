// Stand-in for the product installer's registry entries that the chart designer's extension
// manager reads (src/DravoTec.Designer/ExtensionManager.cs): under HKLM\Software\Example Vendor\DravoTec for .NET\7.0
// (ProductInfo.RegistryPath) the value PathName (also under the core's key), and the key
// Extensions with the service URL (ServiceUrl, CheckForNew) and one subkey per installed
// extension (Description, Assembly, ClassName, Platform, Combinable, NewControl). The installed
// extensions are found in a folder: the chart assemblies holding public component classes that
// implement the chart's IExtensionX.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace DravoTec.Stubs.ExtensionService
{
	public static class Setup
	{
		/// <summary>The product key (DravoTec.Designer.ProductInfo.RegistryPath).</summary>
		public const string ProductKey = @"Software\Example Vendor\DravoTec for .NET\7.0";
		/// <summary>
		/// The chart core's product key (DravoTec.WinForms.Internal.ProductInfo.RegistryPath): the chart
		/// and its extensions read the install folder (PathName) there, the maps their library.
		/// </summary>
		public const string CoreProductKey = @"Software\SysaVo, Inc.\DravoTec for .NET\7.0";
		const string ExtensionInterface = "DravoTec.WinForms.Internal.IExtensionX";
		const string Namespace = "DravoTec.WinForms.";

		/// <summary>One installed extension as the extension manager lists it.</summary>
		public sealed class InstalledExtension
		{
			public string Name;
			public string Description;
			/// <summary>Assembly name without "DravoTec.WinForms." (the manager adds the prefix).</summary>
			public string Assembly;
			/// <summary>Class name without "DravoTec.WinForms.".</summary>
			public string ClassName;
		}

		/// <summary>
		/// The extension classes in the chart assemblies (DravoTec.WinForms.*.dll) of a folder.
		/// </summary>
		public static List<InstalledExtension> FindExtensions(string folder)
		{
			List<InstalledExtension> found = new List<InstalledExtension>();
			foreach (string file in Directory.GetFiles(folder, Namespace + "*.dll"))
			{
				Assembly assembly;
				try
				{
					assembly = System.Reflection.Assembly.LoadFrom(file);
				}
				catch (BadImageFormatException) { continue; }
				catch (FileLoadException) { continue; }
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || !type.IsPublic || type.IsAbstract || !typeof(IComponent).IsAssignableFrom(type))
						continue;
					if (type.GetInterface(ExtensionInterface) == null || type.GetConstructor(Type.EmptyTypes) == null)
						continue;
					string assemblyName = assembly.GetName().Name;
					if (!assemblyName.StartsWith(Namespace) || !type.FullName.StartsWith(Namespace))
						continue;
					InstalledExtension x = new InstalledExtension();
					// named as the service names the extension (and its ExtensionInfo.Name): by its assembly
					x.Name = assemblyName.Substring(Namespace.Length);
					x.Assembly = assemblyName.Substring(Namespace.Length);
					x.ClassName = type.FullName.Substring(Namespace.Length);
					DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(type, typeof(DescriptionAttribute));
					x.Description = description != null && description.Description.Length != 0
						? description.Description
						: string.Format("{0} extension of the chart ({1}).", type.Name, assemblyName);
					found.Add(x);
				}
			}
			return found;
		}

		/// <summary>
		/// Writes the installer's entries: PathName (when given), the service URL (when given) and
		/// one Extensions subkey per installed extension. Returns the extensions written.
		/// </summary>
		public static List<InstalledExtension> Install(string folder, string serviceUrl, string pathName)
		{
			List<InstalledExtension> extensions = folder == null ? new List<InstalledExtension>() : FindExtensions(folder);
			using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
			{
				if (pathName != null)
				{
					product.SetValue("PathName", pathName);
					using (RegistryKey core = Registry.LocalMachine.CreateSubKey(CoreProductKey))
						core.SetValue("PathName", pathName);
				}
				using (RegistryKey root = product.CreateSubKey("Extensions"))
				{
					if (serviceUrl != null)
					{
						root.SetValue("ServiceUrl", serviceUrl);
						root.SetValue("CheckForNew", "True");
					}
					foreach (InstalledExtension x in extensions)
					{
						using (RegistryKey key = root.CreateSubKey(x.Name))
						{
							key.SetValue("Description", x.Description);
							key.SetValue("Assembly", x.Assembly);
							key.SetValue("ClassName", x.ClassName);
							key.SetValue("Platform", "WinForms");
							key.SetValue("Combinable", "True");
							key.SetValue("NewControl", "False");
						}
					}
				}
			}
			return extensions;
		}
	}
}
