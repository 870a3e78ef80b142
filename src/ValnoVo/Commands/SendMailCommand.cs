/*
 * Sends mail from a PowerShell pipeline and provides helper types for the charting commands. The
 * cmdlet collects each non-null pipeline value in ProcessRecord and does all of its work in
 * EndProcessing. There it resolves the server and sender, parses the addresses, builds the body
 * from the collected values, adds file attachments and sends. The helpers are a read-only script
 * viewer for a data source editor, a chart point filler that decides each point's selection by
 * running a script block, and a console host that buffers asynchronous output and passes it to a
 * handler on a control's thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Net.Mail;
using System.Windows.Forms;
using DravoTec.WinForms;
using ValnoVo.Data;

#pragma warning disable 618

namespace ValnoVo.Commands {

	class ScriptSettings {
		public ScriptBlock Script;
		public bool IsEnabled;
	}

	class PowershellSourceEditor : IDataSourceEditor {
		PowershellSource source;
		TextBox script;

		public PowershellSourceEditor(PowershellSource source) {
			this.source = source;
		}

		string IDataSourceEditor.Title {
			get { return "PowerShell Script:"; }
		}

		/// <summary>
		/// The text box is created on the first call and reused after that. Each call places it 2
		/// pixels below the top of the bounds at a fixed height of 80, refreshes its text and adds
		/// it to the parent.
		/// </summary>
		void IDataSourceEditor.AddControls(Control parent, System.Drawing.Rectangle bounds) {
			if (script == null) {
				script = new TextBox();
				script.Font = new System.Drawing.Font(Settings.FontMonospaced, 8);
				script.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				script.BackColor = System.Drawing.Color.FromArgb(1, 36, 86);
				script.ForeColor = System.Drawing.Color.White;
				script.Multiline = true;
				script.ScrollBars = ScrollBars.Vertical;
				script.ReadOnly = true;
			}
			script.Location = new System.Drawing.Point(bounds.X, bounds.Y + 2);
			script.Size = new System.Drawing.Size(bounds.Width, 80);
			UpdateControls();
			parent.Controls.Add(script);
		}

		void IDataSourceEditor.RemoveControls(Control parent) {
			parent.Controls.Remove(script);
		}

		void IDataSourceEditor.UpdateControls() {
			UpdateControls();
		}

		/// <summary>
		/// Needs AddControls to have run first, because the text box is only created there.
		/// </summary>
		void UpdateControls() {
			script.Text = source.PrevCommands;
		}
	}

	class ChartPointFiller {
		PointAttributes selectedAttr;
		PointAttributes defAttr;
		CommandHelpers.ScriptBlockInvoker script;
		bool firstCall;
		bool useIndexes;
		List<int> pointIndexes;
		RunspaceInvoke runspace;

		/// <summary>
		/// defAttr stays null here and is only set by the first FillPoints call.
		/// </summary>
		internal ChartPointFiller(ScriptBlock block, PointAttributes attr, CommandState state) {
			selectedAttr = attr;
			firstCall = true;
			script = new CommandHelpers.ScriptBlockInvoker(block);
			string scriptText;
			this.runspace = CommandHelpers.CreateRunspaceInvoke(null, state, null, out scriptText);
		}

		/// <summary>
		/// The first result fixes the mode for every later call. If it wraps an int, each result's
		/// text is parsed as a point index and collected. Otherwise each result's text is parsed as
		/// a bool, and true gives the point selectedAttr. For example, a script that returns true
		/// for point 3 sets Points[0, 3] to selectedAttr.
		/// </summary>
		public void FillPoints(object sender, ChartPointArgs args) {
			object o = script.Invoke(args.Value);
			if (firstCall) {
				firstCall = false;
				PSObject po = o as PSObject;
				if (po != null)
					useIndexes = po.BaseObject is int;
				// The list is handed to args only once. Indexes added on later calls reach the
				// caller through that same list.
				if (useIndexes) {
					pointIndexes = new List<int>();
					args.SelectedIndices = pointIndexes;
				} else
					defAttr = new PointAttributes();
			}
			string pointValue;
			if (o != null)
				pointValue = o.ToString();
			else
				pointValue = null;

			if (useIndexes) {
				int value;
				if (int.TryParse(pointValue, out value))
					pointIndexes.Add(value);
				return;
			}
			bool b;
			// Any result that does not parse to true, including null, gets the default attributes.
			if (bool.TryParse(pointValue, out b) && b) {
				args.Points[0, args.Index] = selectedAttr;
				return;
			}
			args.Points[0, args.Index] = defAttr;
		}
	}

	class HostConsoleWriter : IConsoleHost {
		bool hasError;
		StringBuilder sb;
		Control control;
		ExceptionHandler handler;

		public HostConsoleWriter() {
		}

		public HostConsoleWriter(Control control, ExceptionHandler handler) {
			this.control = control;
			this.handler = handler;
		}

		/// <summary>
		/// Only writes flagged Async are buffered, and the colors are ignored. Adding the Sync flag
		/// appends a line break after the value.
		/// </summary>
		void IConsoleHost.WriteColored(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value, OptionFlags flags) {
			if ((flags & OptionFlags.Async) != 0) {
				if (sb == null)
					sb = new StringBuilder();
				if ((flags & OptionFlags.Sync) != 0)
					sb.AppendLine(value);
				else
					sb.Append(value);
			}
		}

		System.Management.Automation.Host.Size IConsoleHost.WindowSize {
			get { return new System.Management.Automation.Host.Size(80, 25); }
		}

		/// <summary>
		/// When an error was written, the buffered text is passed to the handler wrapped in an exception;
		/// otherwise the handler gets null. The call runs on the control's thread.
		/// </summary>
		void IConsoleHost.WriteLine(string str) {
			// Built with the parameterless constructor, the writer never notifies anyone.
			if (control == null || handler == null)
				return;
			Exception x = null;
			if (hasError)
				x = new Exception(sb == null ? null : sb.ToString());
			control.Invoke(handler, this, x);
		}

		/// <summary>
		/// This flag is the error state that WriteLine checks before wrapping the buffer in an
		/// exception.
		/// </summary>
		public bool IsReadable() {
			return hasError;
		}

		public void SetReadable(bool value) {
			hasError = value;
		}

		/// <summary>
		/// Stays null until an Async write has happened.
		/// </summary>
		public string CapturedOutput { get { return sb == null ? null : sb.ToString(); } }
	}

	[Cmdlet("Send", "Mail")]
	public class SendMailCommand : PowerGadgetCmdlet {
		string to;
		string subject;
		string text;
		object data;
		IList<PSObject> images;
		string[] attachments;
		string server;
		string from;
		PSCredential credential;

		[Parameter(Position = 0, Mandatory = true)]
		public string To { get { return to; } set { to = value; } }

		[Parameter(Position = 1, Mandatory = true)]
		public string Subject { get { return subject; } set { subject = value; } }

		[Parameter(Position = 2)]
		public string Text { get { return text; } set { text = value; } }

		[Parameter(ValueFromPipeline = true)]
		public object Data { get { return data; } set { data = value; } }

		[Parameter]
		public string[] Attachments { get { return attachments; } set { attachments = value; } }

		[Parameter]
		public string Server { get { return server; } set { server = value; } }

		[Parameter]
		public string From { get { return from; } set { from = value; } }

		[Parameter, Credential]
		public PSCredential Credential { get { return credential; } set { credential = value; } }

		/// <summary>
		/// A fresh list is created for each pipeline run, so values from earlier runs are not
		/// carried over.
		/// </summary>
		protected override void BeginProcessing() {
			base.BeginProcessing();
			images = new List<PSObject>();
		}

		protected override void ProcessRecord() {
			if (data != null)
				images.Add(PSObject.AsPSObject(data));
		}

		/// <summary>
		/// Accepts either a bare address or "display name &lt;address&gt;", with [ ] also allowed
		/// as brackets. For "Name &lt;box&gt;", the display name is "Name " and the address is
		/// "box". A missing closing bracket takes the rest of the string. On failure the method
		/// writes a non-terminating error and returns null.
		/// </summary>
		MailAddress ParseAddress(string smtp) {
			string displayName = null;
			int idx, p2;
			MailAddress address = null;
			try {
				idx = smtp.IndexOfAny(new char[] { '[', '<' });
				if (idx == -1) {
					address = new MailAddress(smtp);
				} else {
					displayName = smtp.Substring(0, idx);
					++idx;
					p2 = smtp.IndexOfAny(new char[] { ']', '>' }, idx);
					if (p2 == -1)
						p2 = smtp.Length;
					smtp = smtp.Substring(idx, p2 - idx);
					address = new MailAddress(smtp, displayName);
				}
			} catch (Exception ex) {
				Exception error = new Exception(string.Format(Resources.MailAddressError, smtp, ex.Message));
				WriteError(new ErrorRecord(error, null, ErrorCategory.InvalidArgument, this));
				address = null;
			}
			return address;
		}

		/// <summary>
		/// Counts every CRLF but records only the positions of the first index.Length of them, so
		/// the count can exceed the array. For "a\r\nb\r\n", it returns 2 with index[0]=1 and
		/// index[1]=4.
		/// </summary>
		static int FindNewLines(string text, int[] index) {
			int count, p;
			count = 0;
			p = 0;
			while ((p = text.IndexOf("\r\n", p)) != -1) {
				if (count < index.Length)
					index[count] = p;
				count++;
				p += 2;
			}
			return count;
		}

		protected override void EndProcessing() {
			Collection<FieldDescription> fields;
			Dictionary<string, PSObject> dic;
			ChartLicense.Initialize();
			MailSettings mail = Settings.CurrentInstance.Mail;
			// An empty or missing parameter falls back to the mail settings. If a value is still
			// missing, the host prompts for only the missing fields, keyed by name.
			string server = string.IsNullOrEmpty(this.server) ? mail.Server : this.server;
			string sender = string.IsNullOrEmpty(this.from) ? mail.From : this.from;
			if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(sender)) {
				fields = new Collection<FieldDescription>();
				if (string.IsNullOrEmpty(server))
					fields.Add(new FieldDescription("Server"));
				if (string.IsNullOrEmpty(sender))
					fields.Add(new FieldDescription("From"));

				PSHostUserInterface ui = CommandRuntime.Host.UI;
				dic = ui.Prompt("You can customize GlobalSettings.xml to store these default values", "Supply values for the following parameters:", fields);
				if (string.IsNullOrEmpty(server))
					server = dic["Server"].ToString();
				if (string.IsNullOrEmpty(sender))
					sender = dic["From"].ToString();
			}
			// Every address is parsed before aborting, so each bad address gets its own error and
			// nothing is sent.
			bool invalid = false;
			SmtpClient client = new SmtpClient(server);
			if (credential != null)
				client.Credentials = credential.GetNetworkCredential();

			MailMessage message = new MailMessage();
			MailAddress address = ParseAddress(sender);
			if (address != null)
				message.From = address;
			else
				invalid = true;

			// An empty segment, such as one left by a trailing ';', fails to parse and marks the
			// message invalid.
			string[] addresses = to.Split(';');
			foreach (string a in addresses) {
				address = ParseAddress(a);
				if (address != null)
					message.To.Add(address);
				else
					invalid = true;
			}
			if (invalid)
				return;

			message.Subject = subject;
			if (this.images.Count == 0) {
				message.Body = this.text;
			} else if (this.images.Count == 1 && this.images[0].BaseObject is System.Drawing.Image) {
				System.Drawing.Image img = (System.Drawing.Image)this.images[0].BaseObject;
				// The stream is rewound so the attachment reads the PNG from the start. It is
				// disposed with the message.
				MemoryStream ms = new MemoryStream();
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				ms.Position = 0;
				message.Attachments.Add(new Attachment(ms, new System.Net.Mime.ContentType("image/x-png")));
				message.Body = this.text;
			} else {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(this.text);
				ScriptBlock write = null;
				// When the first formatted value has exactly six CRLFs, it is treated as a table
				// with a header. For example, with CRLFs at 0, 12, 24, 36, 38 and 40, the first
				// value keeps text [0, 36), which holds the header, the dashes and the first row.
				// Each later value keeps only the text between the third and fourth CRLF, which is
				// its row.
				int[] indexes = new int[6];
				bool hasHeader = false;
				foreach (PSObject image in this.images) {
					// Attachment objects from the pipeline go straight onto the message and are
					// not printed in the body.
					Attachment attachment = image.BaseObject as Attachment;
					if (attachment != null) {
						message.Attachments.Add(attachment);
						continue;
					}
					string output;
					if (write == null) {
						// The first non-attachment value creates the formatter. Its output decides
						// hasHeader for every later value.
						write = CommandHelpers.CreateScriptBlock("$args[0] | out-string", this, null);
						output = write.InvokeReturnAsIs(image).ToString();
						if (FindNewLines(output, indexes) == 6) {
							output = output.Substring(0, indexes[4] - 2);
							hasHeader = true;
						}
					} else {
						output = write.InvokeReturnAsIs(image).ToString();
						if (hasHeader) {
							FindNewLines(output, indexes);
							output = output.Substring(indexes[2] + 2, indexes[3] - (indexes[2] + 2));
							if (output.EndsWith("\r\n"))
								output = output.Substring(0, output.Length - 2);
						}
					}
					sb.AppendLine(output);
				}
				message.Body = sb.ToString();
			}
			// Relative paths are resolved against the script directory. That directory is looked
			// up once, and only when a relative path first appears.
			if (this.attachments != null) {
				string directory = null;
				foreach (string attachmentPath in this.attachments) {
					string path = attachmentPath;
					if (!Path.IsPathRooted(path)) {
						if (directory == null) {
							CommandState state = new CommandState();
							state.Initialize(this, null);
							directory = state.GetScriptDirectory();
						}
						path = Path.Combine(directory, path);
					}
					message.Attachments.Add(new Attachment(path));
				}
			}
			try {
				client.Send(message);
			} catch (Exception ex) {
				// A failure with the generic wrapper message is reported through its inner
				// exception, which holds the specific cause. The error is non-terminating, and the
				// finally block disposes the message, its attachments and the client.
				if (ex.InnerException != null && ex.Message == "Failure sending mail.")
					ex = ex.InnerException;
				WriteError(new ErrorRecord(ex, null, ErrorCategory.InvalidArgument, this));
			} finally {
				message.Dispose();
				client.Dispose();
			}
		}
	}
}
