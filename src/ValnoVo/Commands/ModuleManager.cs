/*
 * The window of the process that hosts the cmdlets (the PowerShell console): the owner of the
 * modal chart window and of the viewer dialog, and the window brought back to the foreground when
 * a command ends.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ValnoVo.Commands
{
	internal static class ModuleManager
	{
		/// <summary>
		/// The main window of the current process, or null when the process has none (a console
		/// host without a window handle, or a host run without a desktop).
		/// </summary>
		internal static IWin32Window Presenter
		{
			get
			{
				IntPtr handle;
				using (Process process = Process.GetCurrentProcess())
				{
					handle = process.MainWindowHandle;
				}
				if (handle == IntPtr.Zero)
					return null;
				return new HostWindow(handle);
			}
		}

		private sealed class HostWindow : IWin32Window
		{
			private readonly IntPtr handle;

			public HostWindow(IntPtr handle)
			{
				this.handle = handle;
			}

			public IntPtr Handle
			{
				get { return handle; }
			}
		}
	}
}
