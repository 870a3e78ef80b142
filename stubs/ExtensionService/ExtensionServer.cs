// Stand-in for the vendor's extension web service (the server behind the chart designer's
// ExtensionService.WebService SOAP client, src/DravoTec.Designer/ExtensionService/WebService.cs). The extension
// manager asks it for the extensions published since its last check; this server answers from
// an XML list of extensions it is given (extensions.xml), over HTTP on loopback.
// Contract (from the client): binding WebServiceSoap, namespace http://tempuri.org/, one
// document/literal/wrapped operation GetExtensionInfo(DateTime lastCheck) -> ExtensionInfo[]
// {name, description, assemblyName, className, moreUrl, uuCodedIcon, newControl, combinable}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace DravoTec.Stubs.ExtensionService
{
	/// <summary>
	/// One extension the service offers, with the date it was published.
	/// </summary>
	public sealed class OfferedExtension
	{
		public string Name;
		public string Description;
		public string AssemblyName;
		public string ClassName;
		public string MoreUrl;
		/// <summary>The icon as base64 of a PNG (the client decodes it so).</summary>
		public string UuCodedIcon;
		public bool NewControl;
		public bool Combinable;
		public DateTime Published;
	}

	/// <summary>
	/// A SOAP 1.1 endpoint answering GetExtensionInfo with the offered extensions published after
	/// the caller's lastCheck.
	/// </summary>
	public sealed class ExtensionServer : IDisposable
	{
		const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
		const string ServiceNs = "http://tempuri.org/";
		const string Action = "http://tempuri.org/GetExtensionInfo";

		readonly HttpListener listener = new HttpListener();
		readonly List<OfferedExtension> extensions;
		readonly string url;
		Thread thread;
		int requests;

		/// <param name="url">The service URL, e.g. http://127.0.0.1:8765/ExtensionService/WebService.asmx</param>
		public ExtensionServer(string url, IEnumerable<OfferedExtension> offered)
		{
			this.url = url;
			extensions = new List<OfferedExtension>(offered);
			Uri uri = new Uri(url);
			listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
		}

		public string Url { get { return url; } }

		/// <summary>GetExtensionInfo calls answered so far.</summary>
		public int Requests { get { return requests; } }

		/// <summary>The lastCheck of the latest call.</summary>
		public DateTime LastCheck { get; private set; }

		public void Start()
		{
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Name = "ExtensionServer";
			thread.Start();
		}

		public void Dispose()
		{
			try { listener.Stop(); } catch (ObjectDisposedException) { }
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					try { WriteFault(context.Response, e.Message); } catch { }
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			if (request.HttpMethod != "POST" || !string.Equals(request.Url.AbsolutePath, new Uri(url).AbsolutePath, StringComparison.OrdinalIgnoreCase))
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
				return;
			}
			string action = (request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
			XmlDocument envelope = new XmlDocument();
			envelope.Load(request.InputStream);
			XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
			ns.AddNamespace("soap", SoapNs);
			ns.AddNamespace("t", ServiceNs);
			XmlNode call = envelope.SelectSingleNode("/soap:Envelope/soap:Body/t:GetExtensionInfo", ns);
			if (call == null || (action.Length != 0 && action != Action))
			{
				WriteFault(context.Response, "Unknown operation: " + action);
				return;
			}
			XmlNode lastCheckNode = call.SelectSingleNode("t:lastCheck", ns);
			DateTime lastCheck = lastCheckNode == null ? DateTime.MinValue : XmlConvert.ToDateTime(lastCheckNode.InnerText, XmlDateTimeSerializationMode.Utc);
			LastCheck = lastCheck;
			Interlocked.Increment(ref requests);
			WriteResult(context.Response, Select(lastCheck));
		}

		/// <summary>The offered extensions published after lastCheck, oldest first.</summary>
		public List<OfferedExtension> Select(DateTime lastCheck)
		{
			List<OfferedExtension> result = new List<OfferedExtension>();
			foreach (OfferedExtension e in extensions)
			{
				if (e.Published.ToUniversalTime() > lastCheck.ToUniversalTime())
					result.Add(e);
			}
			result.Sort(delegate(OfferedExtension a, OfferedExtension b) { return a.Published.CompareTo(b.Published); });
			return result;
		}

		static void WriteResult(HttpListenerResponse response, List<OfferedExtension> result)
		{
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(new StringWriterUtf8(text), settings))
			{
				w.WriteStartElement("soap", "Envelope", SoapNs);
				w.WriteStartElement("soap", "Body", SoapNs);
				w.WriteStartElement("GetExtensionInfoResponse", ServiceNs);
				w.WriteStartElement("GetExtensionInfoResult", ServiceNs);
				foreach (OfferedExtension e in result)
				{
					w.WriteStartElement("ExtensionInfo", ServiceNs);
					Element(w, "name", e.Name);
					Element(w, "description", e.Description);
					Element(w, "assemblyName", e.AssemblyName);
					Element(w, "className", e.ClassName);
					Element(w, "moreUrl", e.MoreUrl);
					Element(w, "uuCodedIcon", e.UuCodedIcon);
					w.WriteElementString("newControl", ServiceNs, XmlConvert.ToString(e.NewControl));
					w.WriteElementString("combinable", ServiceNs, XmlConvert.ToString(e.Combinable));
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			Send(response, 200, text.ToString());
		}

		static void Element(XmlWriter w, string name, string value)
		{
			if (value != null)
				w.WriteElementString(name, ServiceNs, value);
		}

		static void WriteFault(HttpListenerResponse response, string message)
		{
			StringBuilder text = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(new StringWriterUtf8(text)))
			{
				w.WriteStartElement("soap", "Envelope", SoapNs);
				w.WriteStartElement("soap", "Body", SoapNs);
				w.WriteStartElement("soap", "Fault", SoapNs);
				w.WriteElementString("faultcode", "soap:Client");
				w.WriteElementString("faultstring", message);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			Send(response, 500, text.ToString());
		}

		static void Send(HttpListenerResponse response, int status, string body)
		{
			byte[] bytes = new UTF8Encoding(false).GetBytes(body);
			response.StatusCode = status;
			response.ContentType = "text/xml; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		/// <summary>
		/// Reads the offered extensions: &lt;extensions&gt;&lt;extension published="yyyy-MM-dd"
		/// newControl="false" combinable="true"&gt; with child elements name, description,
		/// assemblyName, className, moreUrl and icon (a PNG file name beside the list, or base64).
		/// </summary>
		public static List<OfferedExtension> Load(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			List<OfferedExtension> list = new List<OfferedExtension>();
			foreach (XmlElement e in doc.SelectNodes("/extensions/extension"))
			{
				OfferedExtension x = new OfferedExtension();
				x.Name = Text(e, "name");
				x.Description = Text(e, "description");
				x.AssemblyName = Text(e, "assemblyName");
				x.ClassName = Text(e, "className");
				x.MoreUrl = Text(e, "moreUrl");
				string icon = Text(e, "icon");
				if (icon != null)
				{
					string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), icon);
					x.UuCodedIcon = File.Exists(file) ? Convert.ToBase64String(File.ReadAllBytes(file)) : icon;
				}
				x.NewControl = e.HasAttribute("newControl") && XmlConvert.ToBoolean(e.GetAttribute("newControl"));
				x.Combinable = e.HasAttribute("combinable") && XmlConvert.ToBoolean(e.GetAttribute("combinable"));
				x.Published = DateTime.Parse(e.GetAttribute("published"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
				list.Add(x);
			}
			return list;
		}

		static string Text(XmlElement e, string name)
		{
			XmlNode node = e.SelectSingleNode(name);
			return node == null ? null : node.InnerText;
		}

		sealed class StringWriterUtf8 : StringWriter
		{
			public StringWriterUtf8(StringBuilder sb) : base(sb, CultureInfo.InvariantCulture) { }
			public override Encoding Encoding { get { return new UTF8Encoding(false); } }
		}
	}
}
