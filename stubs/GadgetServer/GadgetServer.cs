// Stands in for the gadget web server of the mobile client (ValnoVo.MobileClient), which is not in
// the repository.
// It serves the gadget files (.pgf) of one folder over HTTP and answers the client's three requests:
// "<folder>/__browse.pgf?global=yes" lists the folder, "<file>.pgf?global=yes" gives the gadget's
// definition (one page per chart of the file, with the chart's refresh interval), and "<file>.pgf?page=n&W=&H=..." renders that page
// with ValnoVo's own code (GlobalInfo.LoadPGF and LoadDataIfNeeded, BaseInfo.PaintToBitmap) as a PNG, or, when the
// client asks for maps, as XML holding the image and the tap map that BaseInfo.Detect gives (or, asked for
// binary maps, the client's binary form, which carries the points' drill-down values).
// A PowerShell gadget that drills down in place (-DrillDown_Parameter without -DrillDown_Script: its own
// command runs again with the point's values) is served as the client's "Refresh" drill-down: its
// drill-down parameters are the gadget's parameters, each map item holds its point's values, and the
// values the client sends back (p_<name>=) are drilled with by ChartInfo.DrillDownPoint.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using ValnoVo.Commands;

namespace ValnoVo
{
    internal sealed class GadgetServer : IDisposable
    {
        private const string BrowseName = "__browse.pgf";
        // the step of the grid on which the page is probed for its tool tips
        private const int MapStep = 4;

        private readonly HttpListener m_listener;
        private readonly string m_folder;
        private readonly string m_user;
        private readonly string m_password;
        private readonly Thread m_thread;

        public GadgetServer(string folder, int port, string user, string password)
        {
            m_folder = Path.GetFullPath(folder);
            m_user = user;
            m_password = password;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://localhost:{0}/", port));
            if (!string.IsNullOrEmpty(user))
                m_listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
            m_listener.Start();
            // the gadgets' controls are made and painted on this one thread
            m_thread = new Thread(Serve);
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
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
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    // a client that went away leaves no response to send the error on
                    try
                    {
                        Send(context, HttpStatusCode.InternalServerError, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            if (m_user != null)
            {
                HttpListenerBasicIdentity identity = context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity;
                if (identity == null || identity.Name != m_user || identity.Password != m_password)
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"ValnoVo\"");
                    Send(context, HttpStatusCode.Unauthorized, "text/plain", new byte[0]);
                    return;
                }
            }
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(m_folder, relative.Replace('/', Path.DirectorySeparatorChar)));
            if (!path.StartsWith(m_folder, StringComparison.Ordinal))
            {
                Send(context, HttpStatusCode.Forbidden, "text/plain", new byte[0]);
                return;
            }
            if (Path.GetFileName(path) == BrowseName && Directory.Exists(Path.GetDirectoryName(path)))
            {
                SendXml(context, Browse(Path.GetDirectoryName(path)));
                return;
            }
            if (!File.Exists(path))
            {
                Send(context, HttpStatusCode.NotFound, "text/plain", new byte[0]);
                return;
            }
            GlobalInfo info = Load(path);
            string page = context.Request.QueryString["page"];
            if (page == null)
            {
                SendXml(context, Definition(info, path));
                return;
            }
            int position = int.Parse(page, CultureInfo.InvariantCulture);
            int width = int.Parse(context.Request.QueryString["W"], CultureInfo.InvariantCulture);
            int height = int.Parse(context.Request.QueryString["H"], CultureInfo.InvariantCulture);
            if (position > 0)
                info.CurrentChart = position;
            // the data are read as a gadget window reads them once it shows
            info.LoadDataIfNeeded();
            BaseInfo item = info.m_currBaseInfo;
            string[] names = DrillParameters(item);
            string[] values = names == null ? null : new string[names.Length];
            bool drill = false;
            for (int i = 0; values != null && i < values.Length; i++)
            {
                values[i] = context.Request.QueryString["p_" + names[i]];
                drill |= values[i] != null;
            }
            MemoryStream png = new MemoryStream();
            // a rotated page is drawn on its side (height by width) and turned to fill the screen
            bool rotate = context.Request.QueryString["rotate"] == "yes";
            // the values are drilled with as a double click on a point that held them does (the
            // drill-down reads the values of row 0)
            if (drill)
            {
                PowershellSource.DataBlob blob = (PowershellSource.DataBlob)item.m_dataSource.DataBlob;
                blob.DrillDownValues = values;
                item.m_dataSource.DataBlob = blob;
                ((ChartInfo)item).DrillDownPoint(0);
            }
            using (Bitmap bitmap = rotate ? item.PaintToBitmap(height, width, false) : item.PaintToBitmap(width, height, false))
            {
                if (rotate)
                    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                bitmap.Save(png, ImageFormat.Png);
            }
            context.Response.AddHeader("pg-coherenceID", File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture));
            if (context.Request.QueryString["map"] == null)
            {
                Send(context, HttpStatusCode.OK, "image/png", png.ToArray());
                return;
            }
            // the binary form: the image's length and bytes, then each map after the tag 1, then 0
            XmlElement map = Map(new XmlDocument(), item, position, width, height, rotate);
            if (context.Request.QueryString["map"] == "binary")
            {
                MemoryStream binary = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(binary);
                writer.Write((int)png.Length);
                writer.Write(png.ToArray());
                writer.Write(1);
                WriteMap(writer, map, names);
                writer.Write(0);
                writer.Flush();
                Send(context, HttpStatusCode.OK, "application/octet-stream", binary.ToArray());
                return;
            }
            // the XML form (the map is probed first: the definition goes through every chart of the gadget)
            XmlDocument reply = Definition(info, path);
            XmlElement maps = reply.CreateElement("Maps");
            maps.AppendChild(reply.ImportNode(map, true));
            reply.DocumentElement.AppendChild(maps);
            Add(reply.DocumentElement, "Image", Convert.ToBase64String(png.ToArray()));
            SendXml(context, reply);
        }

        private static GlobalInfo Load(string path)
        {
            PresenterSpec spec = new PresenterSpec();
            spec.Source = path;
            return new GlobalInfo(spec, null);
        }

        private static XmlDocument Browse(string folder)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ValnoVoBrowse");
            doc.AppendChild(root);
            foreach (string directory in Directory.GetDirectories(folder))
            {
                XmlElement entry = doc.CreateElement("Folder");
                entry.SetAttribute("name", Path.GetFileName(directory));
                root.AppendChild(entry);
            }
            foreach (string file in Directory.GetFiles(folder, "*" + Settings.GadgetExtension))
            {
                if (Path.GetFileName(file) == BrowseName)
                    continue;
                GlobalInfo info = Load(file);
                XmlElement entry = doc.CreateElement("Gadget");
                entry.SetAttribute("name", Path.GetFileName(file));
                entry.SetAttribute("mainPage", info.m_currBaseInfo.Identifier);
                root.AppendChild(entry);
            }
            return doc;
        }

        /// <summary>
        /// The gadget's definition in the client's form: its time stamp and one page for each
        /// chart of the file, typed by the chart's kind (Chart, Map or the gauge's type). A gadget
        /// file holds no caption, so the client names it after the file.
        /// </summary>
        private static XmlDocument Definition(GlobalInfo info, string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ValnoVo");
            doc.AppendChild(root);
            Add(root, "Modified", File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture));
            XmlElement pages = doc.CreateElement("Pages");
            root.AppendChild(pages);
            // the gadget's parameters: the drill-down parameters of its pages, each name once
            List<string> parameters = new List<string>();
            int count = Math.Max(1, info.NumCharts);
            Add(pages, "Count", count.ToString(CultureInfo.InvariantCulture));
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                    info.CurrentChart = i;
                XmlElement page = doc.CreateElement("Page" + i.ToString(CultureInfo.InvariantCulture));
                pages.AppendChild(page);
                Add(page, "Type", info.m_currBaseInfo.Identifier);
                // the item's own refresh (BaseInfo.RefreshEnabled/RefreshInterval) is the page's, in milliseconds
                if (info.m_currBaseInfo.RefreshEnabled && info.m_currBaseInfo.RefreshInterval > TimeSpan.Zero)
                {
                    Add(page, "RefreshEnabled", "true");
                    Add(page, "RefreshInterval", ((int)info.m_currBaseInfo.RefreshInterval.TotalMilliseconds).ToString(CultureInfo.InvariantCulture));
                }
                if (info.NumCharts > 0 && info.Items[i].Name != null)
                    Add(page, "PageTitle", info.Items[i].Name);
                string[] names = DrillParameters(info.m_currBaseInfo) ?? new string[0];
                Add(page, "ParameterCount", names.Length.ToString(CultureInfo.InvariantCulture));
                for (int n = 0; n < names.Length; n++)
                {
                    if (!parameters.Contains(names[n]))
                        parameters.Add(names[n]);
                    Add(page, "Parameter" + n.ToString(CultureInfo.InvariantCulture), parameters.IndexOf(names[n]).ToString(CultureInfo.InvariantCulture));
                }
                XmlElement items = doc.CreateElement("PageItems");
                page.AppendChild(items);
                Add(items, "Count", "1");
                XmlElement pageItem = Add(items, "PageItem0", null);
                Add(pageItem, "id", i.ToString(CultureInfo.InvariantCulture));
                // a double tap on a point gives its values to these parameters and asks again
                if (names.Length > 0)
                {
                    Add(pageItem, "DrillDownStyle", "Refresh");
                    XmlElement drill = Add(pageItem, "DrillDownParameters", null);
                    Add(drill, "Count", names.Length.ToString(CultureInfo.InvariantCulture));
                    for (int n = 0; n < names.Length; n++)
                    {
                        XmlElement parameter = Add(drill, "DrillDownParameter" + n.ToString(CultureInfo.InvariantCulture), null);
                        Add(parameter, "Name", names[n]);
                        Add(parameter, "Value", names[n]);
                    }
                }
            }
            if (parameters.Count > 0)
            {
                XmlElement list = doc.CreateElement("Parameters");
                root.InsertBefore(list, pages);
                Add(list, "Count", parameters.Count.ToString(CultureInfo.InvariantCulture));
                for (int n = 0; n < parameters.Count; n++)
                {
                    XmlElement parameter = Add(list, "Parameter" + n.ToString(CultureInfo.InvariantCulture), null);
                    Add(parameter, "Name", parameters[n]);
                    Add(parameter, "Type", typeof(string).FullName);
                }
            }
            return doc;
        }

        /// <summary>
        /// The page's tap map: the page is probed on a grid with the item's own hit test, and each
        /// tool tip of a chart point it gives becomes the rectangle that bounds the places where it
        /// was found, holding the point's drill-down values.
        /// </summary>
        private static XmlElement Map(XmlDocument doc, BaseInfo item, int position, int width, int height, bool rotate)
        {
            List<string> titles = new List<string>();
            List<Rectangle> bounds = new List<Rectangle>();
            // the point of each tool tip, whose drill-down values its rectangle carries
            List<int> points = new List<int>();
            ChartInfo chart = item as ChartInfo;
            // the page drawn on its side is probed as drawn; its rectangles turn with it below
            int drawnWidth = rotate ? height : width;
            int drawnHeight = rotate ? width : height;
            for (int y = 0; y < drawnHeight; y += MapStep)
            {
                for (int x = 0; x < drawnWidth; x += MapStep)
                {
                    ItemSettings hit = item.Detect(new Point(x, y), false);
                    if (hit == null || string.IsNullOrEmpty(hit.Title))
                        continue;
                    Rectangle cell = new Rectangle(x, y, MapStep, MapStep);
                    // points of the same tool tip keep their own rectangles (and drill-down values)
                    int point = chart == null ? -1 : chart.m_chart.HitTest(x, y, true).Point;
                    int i = titles.Count - 1;
                    while (i >= 0 && (titles[i] != hit.Title || points[i] != point))
                        i--;
                    if (i < 0)
                    {
                        titles.Add(hit.Title);
                        bounds.Add(cell);
                        points.Add(point);
                    }
                    else
                        bounds[i] = Rectangle.Union(bounds[i], cell);
                }
            }
            XmlElement map = doc.CreateElement("map");
            map.SetAttribute("id", position.ToString(CultureInfo.InvariantCulture));
            map.SetAttribute("left", "0");
            map.SetAttribute("top", "0");
            map.SetAttribute("width", width.ToString(CultureInfo.InvariantCulture));
            map.SetAttribute("height", height.ToString(CultureInfo.InvariantCulture));
            for (int i = 0; i < titles.Count; i++)
            {
                // a quarter turn clockwise: the drawn (x, y) shows at (drawnHeight - y, x)
                if (rotate)
                    bounds[i] = new Rectangle(drawnHeight - bounds[i].Bottom, bounds[i].Left, bounds[i].Height, bounds[i].Width);
                XmlElement rect = doc.CreateElement("rect");
                rect.SetAttribute("title", titles[i].Replace("<br/>", "\n"));
                rect.SetAttribute("l", bounds[i].Left.ToString(CultureInfo.InvariantCulture));
                rect.SetAttribute("t", bounds[i].Top.ToString(CultureInfo.InvariantCulture));
                rect.SetAttribute("w", bounds[i].Width.ToString(CultureInfo.InvariantCulture));
                rect.SetAttribute("h", bounds[i].Height.ToString(CultureInfo.InvariantCulture));
                foreach (string value in DrillValues(item, points[i]))
                    Add(rect, "drill", value);
                map.AppendChild(rect);
            }
            return map;
        }

        /// <summary>
        /// The client names of the item's drill-down parameters when it drills down in place with
        /// them (PowershellSource: -DrillDown_Parameter without -DrillDown_Script); else null. A
        /// parameter "$_.Region" is named Region, any other script Parameter1, Parameter2, ...
        /// </summary>
        private static string[] DrillParameters(BaseInfo item)
        {
            PowershellSource source = item.m_dataSource as PowershellSource;
            if (!(item is ChartInfo) || source == null || source.DrillDownParameters == null || source.DrillDownScript != null)
                return null;
            string[] names = new string[source.DrillDownParameters.Length];
            for (int i = 0; i < names.Length; i++)
            {
                string name = source.DrillDownParameters[i].Trim().TrimStart('{').TrimEnd('}').Trim();
                bool simple = name.StartsWith("$_.", StringComparison.Ordinal) && name.Length > 3;
                for (int c = 3; simple && c < name.Length; c++)
                    simple = char.IsLetterOrDigit(name[c]) || name[c] == '_';
                names[i] = simple ? name.Substring(3) : "Parameter" + (i + 1).ToString(CultureInfo.InvariantCulture);
            }
            return names;
        }

        /// <summary>The drill-down values of a point, as the data source keeps them for each row ("" where it has none).</summary>
        private static string[] DrillValues(BaseInfo item, int point)
        {
            string[] names = DrillParameters(item);
            if (names == null)
                return new string[0];
            string[] rows = ((PowershellSource.DataBlob)item.m_dataSource.DataBlob).DrillDownValues;
            string[] values = new string[names.Length];
            for (int i = 0; i < values.Length; i++)
            {
                int index = point * names.Length + i;
                values[i] = rows != null && point >= 0 && index < rows.Length && rows[index] != null ? rows[index] : "";
            }
            return values;
        }

        /// <summary>One map in the client's binary form (its BinLoadPersist): a package with the map's
        /// place and drill-down names, the item count, then each rectangle (type 1) in its package.</summary>
        private static void WriteMap(BinaryWriter writer, XmlElement map, string[] names)
        {
            names = names ?? new string[0];
            WritePackage(writer, package =>
            {
                WriteString(package, map.GetAttribute("id"));
                foreach (string side in new[] { "left", "top", "width", "height" })
                    package.Write(int.Parse(map.GetAttribute(side), CultureInfo.InvariantCulture));
                package.Write((byte)names.Length);
                foreach (string name in names)
                    WriteString(package, name);
            });
            XmlNodeList rects = map.SelectNodes("rect");
            writer.Write(rects.Count);
            foreach (XmlElement rect in rects)
            {
                writer.Write((byte)1);
                WritePackage(writer, package =>
                {
                    WriteString(package, rect.GetAttribute("title"));
                    XmlNodeList drill = rect.SelectNodes("drill");
                    package.Write((byte)drill.Count);
                    foreach (XmlElement value in drill)
                        WriteString(package, value.InnerText);
                    foreach (string side in new[] { "l", "t", "w", "h" })
                        package.Write(int.Parse(rect.GetAttribute(side), CultureInfo.InvariantCulture));
                });
            }
        }

        private static void WriteString(BinaryWriter writer, string text)
        {
            writer.Write(text == null);
            if (text != null)
                writer.Write(text);
        }

        private static void WritePackage(BinaryWriter writer, Action<BinaryWriter> fill)
        {
            MemoryStream package = new MemoryStream();
            BinaryWriter inner = new BinaryWriter(package);
            fill(inner);
            inner.Flush();
            writer.Write((int)package.Length);
            writer.Write(package.ToArray());
        }

        private static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            if (text != null)
                element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        private static void SendXml(HttpListenerContext context, XmlDocument doc)
        {
            Send(context, HttpStatusCode.OK, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(doc.OuterXml));
        }

        private static void Send(HttpListenerContext context, HttpStatusCode status, string contentType, byte[] body)
        {
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
