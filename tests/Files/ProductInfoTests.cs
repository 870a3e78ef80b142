using System;
using System.IO;
using DravoTec.WinForms.Internal;
using Microsoft.Win32;
using Xunit;

namespace DravoTec.WinForms.Tests.Files
{
	/// <summary>
	/// The install folder the core reads from the machine registry (ProductInfo, through
	/// RegistryPersister), under Mono's registry.
	/// </summary>
	public class ProductInfoTests
	{
		[Fact]
		public void InstallFolderComesFromTheRegistryOrIsEmpty()
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductInfo.RegistryPath);
			object before = key.GetValue("PathName");
			try
			{
				// No value: an empty folder, so that callers still get a relative path.
				key.DeleteValue("PathName", false);
				Assert.Equal(string.Empty, ProductInfo.GetSubdirectory("bin"));
				string root = Path.Combine(Path.GetTempPath(), "dravotec");
				key.SetValue("PathName", root);
				Assert.Equal(Path.Combine(root, "bin"), ProductInfo.GetSubdirectory("bin"));
				Assert.Equal(root, ProductInfo.GetSubdirectory(null));
			}
			finally
			{
				if (before != null)
					key.SetValue("PathName", before);
				else
					key.DeleteValue("PathName", false);
				key.Close();
			}
		}
	}
}
