using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using DravoTec.WinForms.Tests;
using ValnoVo.Commands;
using Xunit;

namespace ValnoVo.Tests.Cmdlets
{
	/// <summary>
	/// Tests begin behind ValnoVo's licence check. Without a licence string (the HKCR licence key)
	/// the check stays in force and Out-Chart/Out-Gauge/Out-Map stop with the code's message. A test
	/// that needs the work behind the check calls Enter, which, here among the tests alone, enters
	/// the chart's licensed state (LicensedChart) and records ValnoVo's check as done without error,
	/// by reflection on ChartLicense's cached result. No key is made or stored.
	/// </summary>
	internal static class LicensedValnoVo
	{
		private static readonly Type License = typeof(OutChartCommand).Assembly.GetType("ValnoVo.ChartLicense", true);

		public static void Enter()
		{
			LicensedChart.Enter();
			// the static constructor reads the registry and loads Settings; it must run before the
			// cached result is set, as the code's own first call would
			RuntimeHelpers.RunClassConstructor(License.TypeHandle);
			SetField("licenseChecked", true);
			SetField("licenseError", null);
		}

		/// <summary>Forgets the cached result, so the next command runs the code's own check again.</summary>
		public static void Leave()
		{
			RuntimeHelpers.RunClassConstructor(License.TypeHandle);
			SetField("licenseChecked", false);
			SetField("licenseError", null);
			LicensedChart.Leave();
		}

		private static void SetField(string name, object value)
		{
			License.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		}
	}

	/// <summary>
	/// Runs a pipeline of ValnoVo's cmdlets as the PowerShell stand-in's host (stubs/PSHost) does:
	/// a runspace with ValnoVo's assembly (and the tests' probe cmdlets), the pipeline as script
	/// text, the input objects given to its first command. Error records are merged into the output.
	/// </summary>
	internal sealed class CmdletHost : IDisposable
	{
		public CmdletHost()
		{
			Folder = Path.Combine(Path.GetTempPath(), "valnovo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
		}

		public string Folder { get; private set; }

		public string PathOf(string name)
		{
			return Path.Combine(Folder, name);
		}

		public string Write(string name, string text)
		{
			string path = PathOf(name);
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>Runs the pipeline; what it writes comes back, error records included.</summary>
		public Collection<PSObject> Run(string script, IEnumerable input)
		{
			RunspaceConfiguration configuration = RunspaceConfiguration.Create();
			foreach (Assembly assembly in new Assembly[] { typeof(OutChartCommand).Assembly, typeof(CmdletHost).Assembly })
				configuration.Assemblies.Append(new AssemblyConfigurationEntry(assembly.FullName, assembly.Location));
			string current = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Folder);
			try
			{
				using (Runspace runspace = RunspaceFactory.CreateRunspace(configuration))
				{
					runspace.Open();
					using (Pipeline pipeline = runspace.CreatePipeline())
					{
						pipeline.Commands.AddScript(script);
						pipeline.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
						return pipeline.Invoke(input);
					}
				}
			}
			finally
			{
				Directory.SetCurrentDirectory(current);
			}
		}

		/// <summary>Runs the pipeline and fails on any error record it writes.</summary>
		public List<object> RunClean(string script, IEnumerable input)
		{
			List<object> output = new List<object>();
			List<string> errors = new List<string>();
			foreach (PSObject item in Run(script, input))
			{
				object o = item == null ? null : item.BaseObject;
				if (o is ErrorRecord)
					errors.Add(o.ToString());
				else
					output.Add(o);
			}
			Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors.ToArray()));
			return output;
		}

		/// <summary>Objects with one note property per name/value pair, as Import-Csv gives them.</summary>
		public static PSObject Row(params object[] pairs)
		{
			PSObject row = new PSObject();
			for (int i = 0; i < pairs.Length; i += 2)
				row.Properties.Add(new PSNoteProperty((string)pairs[i], pairs[i + 1]));
			return row;
		}

		/// <summary>Three rows: Region North/Middle/South with Sales 30, 50, 20 and Cost 10, 20, 15.</summary>
		public static List<object> Sales()
		{
			return new List<object>
			{
				Row("Region", "North", "Sales", 30, "Cost", 10),
				Row("Region", "Middle", "Sales", 50, "Cost", 20),
				Row("Region", "South", "Sales", 20, "Cost", 15),
			};
		}

		/// <summary>The number of distinct colours of a picture (a blank picture has one).</summary>
		public static int Colours(Bitmap bitmap)
		{
			HashSet<int> colours = new HashSet<int>();
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					colours.Add(bitmap.GetPixel(x, y).ToArgb());
			return colours.Count;
		}

		public static int Count(Bitmap bitmap, Color color)
		{
			int argb = color.ToArgb();
			int n = 0;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == argb)
						n++;
			return n;
		}

		/// <summary>Loads a picture without keeping its file open.</summary>
		public static Bitmap Load(string path)
		{
			using (Bitmap file = new Bitmap(path))
				return new Bitmap(file);
		}

		/// <summary>A free loopback address on the SMTP port (Send-Mail's SmtpClient uses port 25).</summary>
		public static IPAddress LoopbackAddress()
		{
			Random random = new Random();
			return new IPAddress(new byte[] { 127, (byte)random.Next(1, 250), (byte)random.Next(1, 250), (byte)random.Next(2, 250) });
		}

		public void Dispose()
		{
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}

	/// <summary>
	/// Out-Chart as the host runs it, keeping the command object so that a test can look at the
	/// chart the command built (test code only: its own verb, found in the tests' assembly).
	/// </summary>
	[Cmdlet("Probe", "Chart")]
	public class ProbeChartCommand : OutChartCommand
	{
		internal static ProbeChartCommand Last;

		protected override void EndProcessing()
		{
			Last = this;
			base.EndProcessing();
		}
	}

	/// <summary>
	/// Begins behind the licence check in a host process of its own (test code only, loaded with
	/// the host's --assembly): enters as LicensedValnoVo does and passes its input on.
	/// </summary>
	[Cmdlet("Enter", "Licensed")]
	public class EnterLicensedCommand : Cmdlet
	{
		[Parameter(ValueFromPipeline = true)]
		public PSObject InputObject { get; set; }

		protected override void BeginProcessing()
		{
			LicensedValnoVo.Enter();
		}

		protected override void ProcessRecord()
		{
			WriteObject(InputObject);
		}
	}

	/// <summary>Out-Map as the host runs it, keeping the command object (test code only).</summary>
	[Cmdlet("Probe", "Map")]
	public class ProbeMapCommand : OutMapCommand
	{
		internal static ProbeMapCommand Last;

		/// <summary>The map extension of the command's chart.</summary>
		internal DravoTec.WinForms.Maps.Map Map
		{
			get { return FindMap(); }
		}

		protected override void EndProcessing()
		{
			Last = this;
			base.EndProcessing();
		}
	}
}
