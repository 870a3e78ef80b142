/*
 * Serves as the console host for script test runs, writing output into a RichTextBox and mapping
 * console colours to drawing colours. Writes from another thread are passed to the box's thread
 * through WriteDelegate. Each piece of text is placed by tracking the line and column reached
 * since the last reset. WriteLine resets that position and calls the finished-test-run handler on
 * the box's thread. SetEnabled(false) stops both the writing and that callback.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using ValnoVo;
using System.Security.Principal;
using Microsoft.Win32;
using ValnoVo.Commands;

namespace ValnoVo.Configuration.Data {
	internal class RichTextHostUi : IConsoleHost {
		#region Variables

		private System.Windows.Forms.RichTextBox richTextBox;
		private RichTextHostUi.WriteDelegate appendToRichTextBox;
		/// <summary>
		/// Line and column where the next write goes; WriteLine resets both.
		/// </summary>
		private int linesWritten;
		private int charsWritten;
		/// <summary>
		/// Length at which a write ends its line: the window width minus one, so 79 or 67.
		/// </summary>
		private int maxChars;
		private EventHandler finishedTestRun;
		private bool allowAppending;
		private bool readingInput;

		#endregion

		#region Initialization

		public RichTextHostUi(System.Windows.Forms.RichTextBox richTextBox, EventHandler finishedTestRun) {
			this.richTextBox = richTextBox;
			appendToRichTextBox = new RichTextHostUi.WriteDelegate(WriteColored);
			maxChars = WindowSize.Width - 1;
			this.finishedTestRun = finishedTestRun;
			allowAppending = true;
		}

		#endregion

		#region Properties

		internal bool IsEnabled 
		{
			get 
			{
				return allowAppending;
			}
		}

		internal void SetEnabled(bool value) 
		{
			allowAppending = value;
		}

		public bool IsReadable() 
		{
			return readingInput;
		}

		public void SetReadingInput(bool value) 
		{
			readingInput = value;
		}

		void IConsoleHost.SetReadable(bool value) 
		{
			SetReadingInput(value);
		}

		#endregion

		#region Methods

		private System.Drawing.Color ConsoleColorToColor(System.ConsoleColor c) 
		{
			switch( c ) {
				case System.ConsoleColor.Black: return System.Drawing.Color.Black;
				case System.ConsoleColor.Blue: return System.Drawing.Color.Blue;
				case System.ConsoleColor.Cyan: return System.Drawing.Color.Cyan;
				case System.ConsoleColor.DarkBlue: return System.Drawing.Color.DarkBlue;
				case System.ConsoleColor.DarkCyan: return System.Drawing.Color.DarkCyan;
				case System.ConsoleColor.DarkGray: return System.Drawing.Color.DarkGray;
				case System.ConsoleColor.DarkGreen: return System.Drawing.Color.DarkGreen;
				case System.ConsoleColor.DarkMagenta: return System.Drawing.Color.DarkMagenta;
				case System.ConsoleColor.DarkRed: return System.Drawing.Color.DarkRed;
				// System.Drawing has no DarkYellow, so Brown is used.
				case System.ConsoleColor.DarkYellow: return System.Drawing.Color.Brown;
				case System.ConsoleColor.Gray: return System.Drawing.Color.Gray;
				case System.ConsoleColor.Green: return System.Drawing.Color.Green;
				case System.ConsoleColor.Magenta: return System.Drawing.Color.Magenta;
				case System.ConsoleColor.Red: return System.Drawing.Color.Red;
				case System.ConsoleColor.White: return System.Drawing.Color.White;
				case System.ConsoleColor.Yellow: return System.Drawing.Color.Yellow;
			}
			// Values outside the enum come out black.
			return System.Drawing.Color.Black;
		}

		public void WriteColored(System.ConsoleColor foregroundColor, System.ConsoleColor backgroundColor, string value, OptionFlags flags) 
		{
			if( !allowAppending ) {
				return;
			}

			// Empty text is skipped unless it carries Sync, which still ends the line.
			if( (value == null || value.Length == 0) && (flags & OptionFlags.Sync) == 0 ) {
				return;
			}

			if( richTextBox.InvokeRequired ) {
				richTextBox.Invoke(appendToRichTextBox, new object[] { foregroundColor, backgroundColor, value, flags });
				return;
			}

			int index = richTextBox.GetFirstCharIndexFromLine( linesWritten ) + charsWritten;
			richTextBox.Select(index, 1);
			richTextBox.SelectionColor = ConsoleColorToColor(foregroundColor);
			// With maxChars at 79, a value exactly 79 characters long counts as a full line.
			if( value != null && value.Length == maxChars ) {
				flags |= OptionFlags.Sync; // if we wrote all characters of the value, add a new line
			}
			if( (flags & OptionFlags.Sync) != 0 ) {
				value += "\n";
			}
			richTextBox.SelectedText = value;
			if( (flags & OptionFlags.Sync) != 0 ) {
				++linesWritten;
				charsWritten = 0;
			}
			else {
				charsWritten += value.Length;
			}
		}

		public Size WindowSize 
		{
			get
			{
				return new Size(GadgetHelper.IsWin2003 ? 80 : 68, 25);
			}
		}

		/// <summary>
		/// Writes no text: it resets the write position and, while enabled, runs the finished
		/// callback on the box's thread; any exception from that call is ignored.
		/// </summary>
		public void WriteLine(string commandToRun) 
		{
			linesWritten = 0;
			charsWritten = 0;
			if( allowAppending ) {
				try {
					richTextBox.Invoke( finishedTestRun, new object [] { this, EventArgs.Empty } );
				} catch {}
			}
		}

		#endregion

		internal delegate void WriteDelegate(System.ConsoleColor foregroundColor, System.ConsoleColor backgroundColor, string value, OptionFlags flags);
	}
}
