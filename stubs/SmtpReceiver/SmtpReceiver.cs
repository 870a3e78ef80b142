// Stands in for the SMTP server (mail relay) that ValnoVo's Send-Mail hands its messages to
// (src/ValnoVo/Commands/SendMailCommand.cs: System.Net.Mail.SmtpClient on the host of the setting
// GlobalSettings.xml <send-mail><Server>, port 25). It listens on one loopback address, holds the
// SMTP dialogue (EHLO/HELO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, VRFY, HELP, QUIT) and keeps
// every message it accepts: in memory (Messages) and, when a folder is given, as NNNN.eml files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ValnoVo.Stubs.Smtp
{
	/// <summary>One message taken by the receiver: the envelope and the data as sent.</summary>
	public sealed class ReceivedMessage
	{
		internal ReceivedMessage(string from, List<string> recipients, string data, string path)
		{
			From = from;
			Recipients = recipients.AsReadOnly();
			Data = data;
			Path = path;
		}

		/// <summary>The reverse path of MAIL FROM (without the angle brackets).</summary>
		public string From { get; private set; }

		/// <summary>The forward paths of the RCPT TO commands.</summary>
		public IList<string> Recipients { get; private set; }

		/// <summary>Header and body as received, dot-stuffing removed, lines ending in CRLF.</summary>
		public string Data { get; private set; }

		/// <summary>The file the message was stored in, or null without a store folder.</summary>
		public string Path { get; private set; }
	}

	public sealed class SmtpReceiver : IDisposable
	{
		private readonly TcpListener listener;
		private readonly string storeFolder;
		private readonly List<ReceivedMessage> messages = new List<ReceivedMessage>();
		private readonly string hostName;
		private Thread acceptThread;
		private volatile bool stopped;
		private int stored;

		/// <summary>Writes a line for each message taken and each session (null: silent).</summary>
		public TextWriter Log { get; set; }

		public SmtpReceiver(IPAddress address, int port, string storeFolder)
		{
			listener = new TcpListener(address, port);
			this.storeFolder = storeFolder;
			hostName = address.ToString();
			if (storeFolder != null)
			{
				Directory.CreateDirectory(storeFolder);
				stored = Directory.GetFiles(storeFolder, "*.eml").Length;
			}
		}

		public IPEndPoint EndPoint
		{
			get { return (IPEndPoint)listener.LocalEndpoint; }
		}

		/// <summary>The messages taken so far (a copy).</summary>
		public ReceivedMessage[] Messages
		{
			get { lock (messages) return messages.ToArray(); }
		}

		public void Start()
		{
			listener.Start();
			acceptThread = new Thread(AcceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Name = "SMTP receiver";
			acceptThread.Start();
		}

		/// <summary>Waits until at least count messages have been taken; false on timeout.</summary>
		public bool WaitForMessages(int count, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			lock (messages)
			{
				while (messages.Count < count)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					Monitor.Wait(messages, left);
				}
				return true;
			}
		}

		public void Dispose()
		{
			stopped = true;
			listener.Stop();
		}

		private void AcceptLoop()
		{
			while (!stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				Thread session = new Thread(delegate() { Session(client); });
				session.IsBackground = true;
				session.Start();
			}
		}

		private void Session(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
				writer.NewLine = "\r\n";
				writer.AutoFlush = true;
				try
				{
					Dialogue(reader, writer, client.Client.RemoteEndPoint);
				}
				catch (IOException)
				{
				}
			}
		}

		private void Dialogue(StreamReader reader, StreamWriter writer, EndPoint peer)
		{
			string greeted = null;
			string from = null;
			List<string> recipients = new List<string>();
			writer.WriteLine("220 " + hostName + " ESMTP ValnoVo SMTP receiver ready");
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
				string argument = line.Length > 4 ? line.Substring(4).Trim() : string.Empty;
				switch (verb)
				{
				case "EHLO":
				case "HELO":
					if (argument.Length == 0)
					{
						writer.WriteLine("501 Syntax: " + verb + " hostname");
						break;
					}
					greeted = argument;
					from = null;
					recipients.Clear();
					if (verb == "EHLO")
					{
						writer.WriteLine("250-" + hostName + " greets " + argument);
						writer.WriteLine("250-8BITMIME");
						writer.WriteLine("250 HELP");
					}
					else
						writer.WriteLine("250 " + hostName);
					break;
				case "MAIL":
					if (greeted == null)
						writer.WriteLine("503 Send EHLO or HELO first");
					else if (from != null)
						writer.WriteLine("503 Nested MAIL command");
					else if (!argument.StartsWith("FROM:", StringComparison.OrdinalIgnoreCase))
						writer.WriteLine("501 Syntax: MAIL FROM:<address>");
					else
					{
						from = Path(argument.Substring(5));
						writer.WriteLine("250 OK");
					}
					break;
				case "RCPT":
					if (from == null)
						writer.WriteLine("503 Need MAIL before RCPT");
					else if (!argument.StartsWith("TO:", StringComparison.OrdinalIgnoreCase) || Path(argument.Substring(3)).Length == 0)
						writer.WriteLine("501 Syntax: RCPT TO:<address>");
					else
					{
						recipients.Add(Path(argument.Substring(3)));
						writer.WriteLine("250 OK");
					}
					break;
				case "DATA":
					if (recipients.Count == 0)
					{
						writer.WriteLine("503 Need RCPT before DATA");
						break;
					}
					writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
					string data = ReadData(reader);
					if (data == null)
						return;
					ReceivedMessage message = Store(from, recipients, data);
					writer.WriteLine("250 OK queued as " + System.IO.Path.GetFileNameWithoutExtension(message.Path ?? messages.Count.ToString()));
					from = null;
					recipients = new List<string>();
					break;
				case "RSET":
					from = null;
					recipients.Clear();
					writer.WriteLine("250 OK");
					break;
				case "NOOP":
					writer.WriteLine("250 OK");
					break;
				case "VRFY":
					writer.WriteLine("252 Cannot verify the user, but will accept the message");
					break;
				case "HELP":
					writer.WriteLine("214 Commands: EHLO HELO MAIL RCPT DATA RSET NOOP VRFY HELP QUIT");
					break;
				case "QUIT":
					writer.WriteLine("221 " + hostName + " closing connection");
					return;
				default:
					writer.WriteLine("500 Command not recognized");
					break;
				}
			}
		}

		/// <summary>The address of "&lt;addr&gt; [parameters]" (parameters such as BODY=8BITMIME dropped).</summary>
		private static string Path(string text)
		{
			text = text.Trim();
			int open = text.IndexOf('<');
			if (open >= 0)
			{
				int close = text.IndexOf('>', open + 1);
				return close < 0 ? text.Substring(open + 1) : text.Substring(open + 1, close - open - 1);
			}
			int blank = text.IndexOf(' ');
			return blank < 0 ? text : text.Substring(0, blank);
		}

		/// <summary>Lines up to the one holding a single dot; a leading dot of a line is dropped (RFC 5321 4.5.2).</summary>
		private static string ReadData(StreamReader reader)
		{
			StringBuilder data = new StringBuilder();
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line == ".")
					return data.ToString();
				if (line.StartsWith(".", StringComparison.Ordinal))
					line = line.Substring(1);
				data.Append(line).Append("\r\n");
			}
			return null;
		}

		private ReceivedMessage Store(string from, List<string> recipients, string data)
		{
			string path = null;
			lock (messages)
			{
				if (storeFolder != null)
				{
					stored++;
					path = System.IO.Path.Combine(storeFolder, stored.ToString("D4") + ".eml");
					File.WriteAllText(path, data, Encoding.ASCII);
				}
				ReceivedMessage message = new ReceivedMessage(from, new List<string>(recipients), data, path);
				messages.Add(message);
				Monitor.PulseAll(messages);
				TextWriter log = Log;
				if (log != null)
					log.WriteLine("message from <{0}> to <{1}>, {2} bytes{3}", from, string.Join(">, <", recipients.ToArray()), data.Length, path == null ? "" : ": " + path);
				return message;
			}
		}
	}
}
