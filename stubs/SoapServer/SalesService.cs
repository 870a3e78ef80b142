// Stands in for a SOAP web service (an ASP.NET .asmx service, document/literal) for ValnoVo's
// web-service data source: GET <url>?wsdl returns the service description, and a SOAP POST of
// GetSales(region, top) returns the rows of a CSV file (columns Name, Amount and optionally Region)
// whose Region matches (an empty region takes every row), at most top of them (0: no limit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ValnoVo.SoapServer
{
	public sealed class SalesService : IDisposable
	{
		public const string Namespace = "urn:valnovo-sales";
		private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		private readonly HttpListener listener = new HttpListener();
		private readonly string csvPath;
		private readonly Thread thread;
		private readonly string url;

		public SalesService(string csvPath, int port)
		{
			this.csvPath = csvPath;
			url = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/sales";
			listener.Prefixes.Add(url + "/");
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>The service address; its WSDL is at Url + "?wsdl".</summary>
		public string Url
		{
			get { return url; }
		}

		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ValnoVo.SoapServer.exe data.csv [port]");
				Environment.Exit(2);
			}
			int port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 8731;
			using (SalesService service = new SalesService(args[0], port))
			{
				Console.WriteLine(service.Url + "?wsdl");
				Thread.Sleep(Timeout.Infinite);
			}
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Reply(context, 500, "text/xml; charset=utf-8", Fault(e.Message));
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			if (request.HttpMethod == "GET")
			{
				if (request.Url.Query.IndexOf("wsdl", StringComparison.OrdinalIgnoreCase) < 0)
				{
					Reply(context, 404, "text/plain", "Add ?wsdl for the service description.");
					return;
				}
				Reply(context, 200, "text/xml; charset=utf-8", Wsdl());
				return;
			}

			XmlDocument envelope = new XmlDocument();
			envelope.XmlResolver = null;
			using (Stream body = request.InputStream)
				envelope.Load(body);
			XmlNamespaceManager names = new XmlNamespaceManager(envelope.NameTable);
			names.AddNamespace("soap", SoapNamespace);
			names.AddNamespace("s", Namespace);
			XmlElement call = (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Body/s:GetSales", names);
			if (call == null)
				throw new InvalidOperationException("Only GetSales is served here.");
			XmlNode regionNode = call.SelectSingleNode("s:region", names);
			XmlNode topNode = call.SelectSingleNode("s:top", names);
			string region = regionNode == null ? null : regionNode.InnerText;
			int top = topNode == null ? 0 : XmlConvert.ToInt32(topNode.InnerText);
			Reply(context, 200, "text/xml; charset=utf-8", Response(Read(region, top)));
		}

		private List<KeyValuePair<string, int>> Read(string region, int top)
		{
			List<KeyValuePair<string, int>> rows = new List<KeyValuePair<string, int>>();
			string[] lines = File.ReadAllLines(csvPath);
			if (lines.Length == 0)
				return rows;
			List<string> header = new List<string>(lines[0].Split(','));
			int name = header.IndexOf("Name"), amount = header.IndexOf("Amount"), regionColumn = header.IndexOf("Region");
			if (name < 0 || amount < 0)
				throw new InvalidDataException(csvPath + ": the columns Name and Amount are needed.");
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
					continue;
				string[] cells = lines[i].Split(',');
				if (!string.IsNullOrEmpty(region) && (regionColumn < 0 || cells[regionColumn].Trim() != region))
					continue;
				rows.Add(new KeyValuePair<string, int>(cells[name].Trim(), int.Parse(cells[amount].Trim(), CultureInfo.InvariantCulture)));
				if (top > 0 && rows.Count == top)
					break;
			}
			return rows;
		}

		private static string Response(List<KeyValuePair<string, int>> rows)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.Append("<soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>");
			sb.Append("<GetSalesResponse xmlns=\"" + Namespace + "\"><GetSalesResult>");
			foreach (KeyValuePair<string, int> row in rows)
			{
				sb.Append("<Sale><Name>").Append(System.Security.SecurityElement.Escape(row.Key)).Append("</Name><Amount>")
					.Append(row.Value.ToString(CultureInfo.InvariantCulture)).Append("</Amount></Sale>");
			}
			sb.Append("</GetSalesResult></GetSalesResponse></soap:Body></soap:Envelope>");
			return sb.ToString();
		}

		private static string Fault(string message)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>"
				+ "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(message)
				+ "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
		}

		private string Wsdl()
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<wsdl:definitions xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:soap=\"http://schemas.xmlsoap.org/wsdl/soap/\""
				+ " xmlns:s=\"http://www.w3.org/2001/XMLSchema\" xmlns:tns=\"" + Namespace + "\" targetNamespace=\"" + Namespace + "\">"
				+ "<wsdl:types><s:schema elementFormDefault=\"qualified\" targetNamespace=\"" + Namespace + "\">"
				+ "<s:element name=\"GetSales\"><s:complexType><s:sequence>"
				+ "<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"region\" type=\"s:string\"/>"
				+ "<s:element minOccurs=\"1\" maxOccurs=\"1\" name=\"top\" type=\"s:int\"/>"
				+ "</s:sequence></s:complexType></s:element>"
				+ "<s:element name=\"GetSalesResponse\"><s:complexType><s:sequence>"
				+ "<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"GetSalesResult\" type=\"tns:ArrayOfSale\"/>"
				+ "</s:sequence></s:complexType></s:element>"
				+ "<s:complexType name=\"ArrayOfSale\"><s:sequence>"
				+ "<s:element minOccurs=\"0\" maxOccurs=\"unbounded\" name=\"Sale\" nillable=\"true\" type=\"tns:Sale\"/>"
				+ "</s:sequence></s:complexType>"
				+ "<s:complexType name=\"Sale\"><s:sequence>"
				+ "<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"Name\" type=\"s:string\"/>"
				+ "<s:element minOccurs=\"1\" maxOccurs=\"1\" name=\"Amount\" type=\"s:int\"/>"
				+ "</s:sequence></s:complexType>"
				+ "</s:schema></wsdl:types>"
				+ "<wsdl:message name=\"GetSalesSoapIn\"><wsdl:part name=\"parameters\" element=\"tns:GetSales\"/></wsdl:message>"
				+ "<wsdl:message name=\"GetSalesSoapOut\"><wsdl:part name=\"parameters\" element=\"tns:GetSalesResponse\"/></wsdl:message>"
				+ "<wsdl:portType name=\"SalesSoap\"><wsdl:operation name=\"GetSales\">"
				+ "<wsdl:input message=\"tns:GetSalesSoapIn\"/><wsdl:output message=\"tns:GetSalesSoapOut\"/></wsdl:operation></wsdl:portType>"
				+ "<wsdl:binding name=\"SalesSoap\" type=\"tns:SalesSoap\"><soap:binding transport=\"http://schemas.xmlsoap.org/soap/http\"/>"
				+ "<wsdl:operation name=\"GetSales\"><soap:operation soapAction=\"" + Namespace + "/GetSales\" style=\"document\"/>"
				+ "<wsdl:input><soap:body use=\"literal\"/></wsdl:input><wsdl:output><soap:body use=\"literal\"/></wsdl:output>"
				+ "</wsdl:operation></wsdl:binding>"
				+ "<wsdl:service name=\"Sales\"><wsdl:port name=\"SalesSoap\" binding=\"tns:SalesSoap\">"
				+ "<soap:address location=\"" + url + "\"/></wsdl:port></wsdl:service>"
				+ "</wsdl:definitions>";
		}

		private static void Reply(HttpListenerContext context, int status, string type, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			context.Response.ContentLength64 = bytes.Length;
			using (Stream output = context.Response.OutputStream)
				output.Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
