// Stands in for the gadget web server of the mobile client (017), which is not in the repository.
// It serves the gadget files (.pgf) of one folder over HTTP and answers the client's three requests:
// "<folder>/__browse.pgf?global=yes" lists the folder, "<file>.pgf?global=yes" gives the gadget's
// definition (one page per chart of the file, with the chart's refresh interval), and "<file>.pgf?page=n&W=&H=..." renders that page
// with ValnoVo's own code (GlobalInfo.LoadPGF and LoadDataIfNeeded, BaseInfo.PaintToBitmap) as a PNG, or, when the
// client asks for maps, as XML holding the image and the tap map that BaseInfo.Detect gives.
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
            MemoryStream png = new MemoryStream();
            // a rotated page is drawn on its side (height by width) and turned to fill the screen
            bool rotate = context.Request.QueryString["rotate"] == "yes";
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
            // maps go in the XML form, which the client reads whichever form it asked for
            // (the map is probed first: the definition goes through every chart of the gadget)
            XmlElement map = Map(new XmlDocument(), item, position, width, height, rotate);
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
                XmlElement items = doc.CreateElement("PageItems");
                page.AppendChild(items);
                Add(items, "Count", "1");
                Add(Add(items, "PageItem0", null), "id", i.ToString(CultureInfo.InvariantCulture));
            }
            return doc;
        }

        /// <summary>
        /// The page's tap map: the page is probed on a grid with the item's own hit test, and each
        /// tool tip it gives becomes the rectangle that bounds the points where it was found.
        /// </summary>
        private static XmlElement Map(XmlDocument doc, BaseInfo item, int position, int width, int height, bool rotate)
        {
            List<string> titles = new List<string>();
            List<Rectangle> bounds = new List<Rectangle>();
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
                    int i = titles.IndexOf(hit.Title);
                    if (i < 0)
                    {
                        titles.Add(hit.Title);
                        bounds.Add(cell);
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
                map.AppendChild(rect);
            }
            return map;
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
