using System;
using System.Threading;
using ValnoVo.IPC;
using Xunit;

namespace ValnoVo.PresenterTests
{
	/// <summary>The rules underneath the presenter: the spec, the channel and the recorded pipeline.</summary>
	[Collection("Presenter")]
	public class PresenterRuleTests
	{
		private sealed class EchoHandler : IIpcHandler
		{
			internal int Peeks;
			internal string Last;

			public string OnCallback(string str)
			{
				Last = str;
				return str == "*gadgets" ? "e-g:one|two" : string.Empty;
			}

			public void OnPeekMessage()
			{
				Interlocked.Increment(ref Peeks);
			}
		}

		[Fact]
		public void RecentFilesComeBackFromTheUsersRegistryNewestFirst()
		{
			// the list of recently opened gadget files, kept under HKCU (Mono's registry here)
			string key = Settings.RegistryKeyName + "\\RecentTest" + Guid.NewGuid().ToString("N");
			try
			{
				ValnoVo.Configuration.RecentFilesMenu recent = new ValnoVo.Configuration.RecentFilesMenu(3, key);
				foreach (string file in new string[] { "a.pgf", "b.pgf", "c.pgf", "a.pgf", "d.pgf" })
					recent.AddFile(file);
				recent.SaveToRegistry();

				ValnoVo.Configuration.RecentFilesMenu read = new ValnoVo.Configuration.RecentFilesMenu(3, key);
				Assert.Equal(3, read.GetCount());
				// a second open moves a file to the top; the oldest falls out of a full list
				Assert.Equal(new string[] { "d.pgf", "a.pgf", "c.pgf" }, new string[] { read.GetFileAt(0), read.GetFileAt(1), read.GetFileAt(2) });
			}
			finally
			{
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key, false);
			}
		}

		[Fact]
		public void AFivePartSpecGivesGroupNameIdentifierSourceAndActions()
		{
			PresenterSpec spec = PresenterSpec.Parse("Sales|Q1|Chart|/tmp/x.tmp|Add, Tool");
			Assert.Equal("Sales", spec.Group);
			Assert.Equal("Q1", spec.Name);
			Assert.Equal("Chart", spec.Identifier);
			Assert.Equal("/tmp/x.tmp", spec.Source);
			Assert.Equal(PresenterActions.Add | PresenterActions.Tool, spec.Actions);
		}

		[Fact]
		public void ATwoPartSpecGivesIdentifierAndSource()
		{
			PresenterSpec spec = PresenterSpec.Parse("Gauge|/tmp/g.tmp");
			Assert.Equal("Gauge", spec.Identifier);
			Assert.Equal("/tmp/g.tmp", spec.Source);
			Assert.Null(spec.Group);
		}

		[Fact]
		public void TheChannelCarriesRequestsAndRepliesBetweenClientAndService()
		{
			string name = "ValnoVo.Test." + Guid.NewGuid().ToString("N");
			EchoHandler handler = new EchoHandler();
			IpcChannel.RegisterService(handler, name);
			using (SharedMemoryClient client = new SharedMemoryClient(name))
			{
				Assert.True(client.TryMap());
				client.SendMessage("G|N|Chart|f|Add");
				Assert.Equal(string.Empty, client.Receive());
				Assert.Equal("G|N|Chart|f|Add", handler.Last);
				client.SendMessage("*gadgets");
				Assert.Equal("e-g:one|two", client.Receive());
				client.SendMessage(Settings.CloseArgument);
			}
			for (int i = 0; i < 50 && handler.Last != Settings.CloseArgument; i++)
				Thread.Sleep(100);
			Assert.Equal(Settings.CloseArgument, handler.Last);
			// A second client gets a conversation of its own.
			using (SharedMemoryClient client = new SharedMemoryClient(name))
			{
				client.Map();
				client.SendMessage("second");
				Assert.Equal(string.Empty, client.Receive());
			}
			Assert.Equal(2, handler.Peeks);
		}

		[Fact]
		public void TheEarlierCommandsAreRecoveredFromTheInvocationLineAndTravelWithTheGadget()
		{
			string group = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string csv = System.IO.Path.Combine(System.IO.Path.GetTempPath(), group + ".csv");
			System.IO.File.WriteAllText(csv, "Name,Value\na,1\n");
			// A '|' inside a quoted argument of Out-Chart is not a pipe.
			PresenterHost.Run("Import-Csv '" + csv + "'  | Out-Chart -Values Value -Label Name -Group " + group + " -Caption \"a|b\"");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			string prevCommands = PresenterHost.OnUi(() =>
			{
				object source = PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo.DataSource;
				object state = source.GetType().GetField("invocationInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(source);
				return ((ValnoVo.Commands.CommandState)state).PrevCommands;
			});
			Assert.Equal("Import-Csv '" + csv + "'", prevCommands);
			System.IO.File.Delete(csv);
		}

		[Fact]
		public void NoServiceMeansTryMapFailsAndMapThrowsTheIpcException()
		{
			using (SharedMemoryClient client = new SharedMemoryClient("ValnoVo.Nobody." + Guid.NewGuid().ToString("N")))
			{
				Assert.False(client.TryMap());
				NamedPipeException e = Assert.Throws<IpcConnection>(() => client.Map());
				Assert.False(e.Connected);
			}
		}
	}
}
