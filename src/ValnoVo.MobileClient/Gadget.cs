/*
 * Keeps the local record of one server-hosted item (URL, credentials, caption, pages, parameters,
 * icons) and fetches its rendered pages over HTTP. A static list, filled by Load(IList) from
 * gadgets.xml and written back by SaveList, holds every item; each item's full settings live in
 * its own gadget{ID}.xml, read lazily by Load() and written by Save(). BeginUpdate, BeginGetImage
 * and BeginDownloadFolder start asynchronous GET requests; their callbacks fill a
 * GadgetEventState's Args with a result or exception and then call Notify. Fetched images and page
 * maps are cached under Cache with names built from ID, page index, orientation and rotation, so a
 * later LoadCachedImage or LoadCachedMap can reuse them. Two flags drive persistence: the static
 * DirtyList for the shared list file and the per-item m_dirty for the item file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net ;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
namespace ValnoVo
{
    using Data;
    /// <summary>
    /// Implements IPersistableWrapper so the same Serialize body can read from local XML, read from
    /// a server reply, or write to a file; the flags on the persister choose which fields take
    /// part.
    /// </summary>
    public class Gadget : IPersistableWrapper
    {
        /// <summary>
        /// Set whenever something stored in gadgets.xml changes; SaveList does nothing while it is
        /// false and clears it before writing.
        /// </summary>
        internal static bool DirtyList;

        string m_caption;
        public string Caption
        {
            get { return m_caption; }
            // Caption is written both to the list file (SerializeInList) and to the item file, so
            // both flags are raised.
            set { m_caption = value; DirtyList = true; m_dirty = true; }
        }
        string m_url ;
        public string URL
        {
            get { return m_url; }
            set { m_url = value; }
        }

bool m_rotate;
public bool Rotate
{
    get { return m_rotate; }
    // Rotate is stored only in the item file, so only m_dirty is raised and the list file is left
    // alone.
    set { m_rotate = value; m_dirty = true; }
}

        bool m_userChecked ;
        public bool UserChecked
        {
            get { return m_userChecked; }
            set { m_userChecked = value; }
        }

        /// <summary>
        /// Page order matters: the index sent as page= and used in cache names is the position in
        /// this list, and MainPage is taken from element 0 after each load.
        /// </summary>
        List<GadgetPage> m_pages;
        /// <summary>
        /// Server timestamp read through Serialize and sent back as lastmodified in BeginGetImage.
        /// </summary>
        long m_modified;
        public long Modified { get { return m_modified; } }
        List<ValnoVo.Data.Parameter> m_parameters;
        public List<ValnoVo.Data.Parameter> Parameters
        {
            get { return m_parameters; }
        }
        public List<GadgetPage> Pages
        {
            get { return m_pages; }
        }

        List<UserIcon> m_userIcons;
        internal List<UserIcon> UserIcons
        {
            get { return m_userIcons; }
        }

        string m_user;
        string m_password;
        int m_id;

        string m_mainPage;
        public string MainPage
        {
            get { return m_mainPage; }
        }

        /// <summary>
        /// True when in-memory settings differ from gadget{ID}.xml; Save writes only when set, and
        /// Load() refuses to read while it is set.
        /// </summary>
        bool m_dirty;
        /// <summary>
        /// Set once the item file has been read, so Load() reads it at most once per instance.
        /// </summary>
        bool m_loaded;

        int m_parent;
        public int Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }
        public void ForceDirty()
        {
            m_dirty = true;
        }

        /// <summary>
        /// Highest ID seen; Load(IList) rebuilds it from the file and UpdateID hands out the next
        /// value, so IDs from UpdateID stay above all loaded IDs only if Load(IList) ran first.
        /// </summary>
        static int m_maxID = 0;

        /// <summary>
        /// Every known item, including children (Parent != 0) that are not put in the list passed
        /// to Load; Find, Add, Delete and SaveList all work on it.
        /// </summary>
        static List<Gadget> m_allGadgets;

        public Gadget()
        {
            m_pages = new List<GadgetPage>();
        }

        /// <summary>
        /// Picks the smallest icon strictly larger than targetSize, falling back to the largest
        /// icon when none is larger. With sizes 16, 32 and 48: target 20 gives 32, target 32 gives
        /// 48, target 64 gives 48. Returns null when there are no icons.
        /// </summary>
        internal UserIcon UserIconForSize(int targetSize)
        {
            if (m_userIcons == null || m_userIcons.Count == 0)
            {
                return null;
            }
            else
            {
                UserIcon lowerMatch = null;
                UserIcon bestMatch = null;
                foreach (UserIcon ico in m_userIcons)
                {
                    if (ico.Size > targetSize)
                    {
                        if (lowerMatch == null || ico.Size < lowerMatch.Size)
                            lowerMatch = ico;
                    }
                    if (bestMatch == null || ico.Size > bestMatch.Size)
                        bestMatch = ico;
                }
                // No icon exceeded the target, so the largest one is the closest available.
                if (lowerMatch == null)
                    lowerMatch = bestMatch;
                return lowerMatch;
            }
        }


        public string User
        {
            get { return m_user; }
            set { m_user = value; }
        }
        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
        public int ID { get { return m_id; } }

        /// <summary>
        /// Returns the cached PNG for a page in a given orientation and rotation, or null if the
        /// cache folder or file is absent or the image cannot be read; read errors are swallowed.
        /// </summary>
        public Image LoadCachedImage(int item, bool isLandscape, bool rotate)
        {
            if (!Settings.DirectoryExists("Cache"))
                return null;
            // This name must match the one SaveCachedOutput builds and the Img{ID}-* pattern Delete
            // uses.
            string outFile = Path.Combine("Cache", string.Format("Img{0}-{1}{2}{3}.png", m_id, item, isLandscape ? "L" : "P", rotate ? "R" : ""));
            if (Settings.FileExists(outFile))
            {
                try
                {
                    Stream src = Settings.FileOpen(outFile);
                    try
                    {
                        return Compatibility.ImageFromStream(src);
                    }
                    finally
                    {
                        src.Close();
                    }
                }
                catch
                {
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the page maps stored beside a cached image; returns null when maps are turned off
        /// in Settings, when nothing is cached, or when reading fails.
        /// </summary>
        internal List<PageMap> LoadCachedMap(int item, bool isLandscape, bool rotate)
        {
            if (!Settings.UseMaps)
                return null;

            if (!Settings.DirectoryExists("Cache"))
                return null;
            // Same naming as the image cache, for example ID 3, page 2, landscape, rotated gives
            // Cache\Map3-2LR.bin, portrait unrotated gives Cache\Map3-2P.bin.
            string outFile = Path.Combine("Cache", string.Format("Map{0}-{1}{2}{3}.bin", m_id, item, isLandscape ? "L" : "P", rotate ? "R" : ""));

            if (Settings.FileExists(outFile))
            {
                try
                {
                    Stream src = Settings.FileOpen(outFile);
                    try
                    {
                        BinLoadPersist lp = new BinLoadPersist(src, 0);
                        List<PageMap> maps = new List<PageMap>();
                        lp.Serialize(null, maps, true);
                        return maps;
                    }
                    finally
                    {
                        src.Close();
                    }
                }
                catch
                {
                }
            }
            return null;
        }
        /// <summary>
        /// Copies the image bytes from stream into the cache, writes or removes the matching map
        /// file, records the page as updated for this orientation, and returns the image file path
        /// so callers can reopen it.
        /// </summary>
        string SaveCachedOutput(int item, bool isLandscape, bool rotate, Stream stream, List<PageMap> maps)
        {
            if (!Settings.DirectoryExists("Cache"))
                Settings.DirectoryCreate("Cache");
            string outFile = Path.Combine("Cache", string.Format("Img{0}-{1}{2}{3}.png", m_id, item, isLandscape ? "L" : "P", rotate ? "R" : ""));


            Stream outStream = Settings.FileCreate(outFile);
            BinaryWriter bw = new BinaryWriter(outStream);
            byte[] buffer = new byte[1024];
            int count;
            do
            {
                // The loop ends on the first read that returns 0; writing that final zero-length
                // chunk adds nothing to the file.
                count = stream.Read(buffer, 0, buffer.Length);
                bw.Write(buffer, 0, count);
            } while (count > 0);
            bw.Flush();
            bw.Close();
            outStream.Close();
            // When maps are on but none came with this image, the old map file is removed so
            // LoadCachedMap cannot return regions from an earlier image.
            if (Settings.UseMaps)
            {
                string outMap = Path.Combine("Cache", string.Format("Map{0}-{1}{2}{3}.bin", m_id, item, isLandscape ? "L" : "P", rotate ? "R" : ""));

                if (maps == null)
                {
                    Settings.FileDelete(outMap);
                }
                else
                {
                    outStream = Settings.FileCreate(outMap);
                    BinSavePersist bp = new BinSavePersist(outStream);
                    bp.Serialize(null, maps, true);
                    outStream.Close();
                }
            }
            // Marks the item dirty because the page's update state is part of what Save writes.
            m_pages[item].ChangeUpdated(isLandscape, rotate);
            m_dirty = true;
            return outFile;
        }
        void AddKnownServer(HttpWebResponse response)
        {

        }
        /// <summary>
        /// Handles an XML reply: a ValnoVoBrowse root is a folder listing handed back through
        /// xmlFolder; a ValnoVo root refreshes this item's settings; with updateAndImage the
        /// embedded maps and base64 image are also taken and cached.
        /// </summary>
        internal void LoadFromResponse(GadgetEventArgs args, HttpWebResponse response, bool updateAndImage, ImageOutput imageOutput,out XmlDocument xmlFolder)
        {
            // Parses the reply as XML; the caller must already know it is XML, since no content
            // type is checked here.
            xmlFolder = null;
            Stream src = response.GetResponseStream();
            XmlDocument doc = Compatibility.XmlFromStream(src);
            XmlElement topElement = Compatibility.XmlRootElement(doc);

            string tag = Compatibility.XmlName(topElement);
            // A folder listing is returned without touching this item's settings.
            if (tag == "ValnoVoBrowse")
            {
                xmlFolder = doc;
                AddKnownServer(response);
                return;
            }

            // Server flag makes Serialize skip local-only fields (URL, user, password, ID, parent)
            // and mark the item dirty.
            XmlLoadPersist pers = new XmlLoadPersist(topElement, ValnoVo.Data.PersWrapperFlags.Server | PersWrapperFlags.Xml);
            if (tag == "ValnoVo")
            {
                ((IPersistableWrapper)this).Serialize(false, pers);
                DirtyList = true;
                m_dirty = true;
            }
      


            // Only the image path passes true; updates pass false and stop after the settings
            // refresh.
            if (updateAndImage)
            {
                string data = null;


                // Maps are collected before the image is saved so SaveCachedOutput can write them
                // alongside it.
                foreach (XmlElement child in Compatibility.XmlChildren(topElement))
                {
                    if (child.Name == "Maps")
                    {
                        foreach (XmlElement map in Compatibility.XmlChildren(child))
                        {
                            if (map.Name == "map")
                            {
                                PageMap pageMap = new PageMap();
                                XmlLoadPersistCompact mapPers = new XmlLoadPersistCompact(map, PersWrapperFlags.Server | PersWrapperFlags.Xml);
                                ((IPersistableWrapper)pageMap).Serialize(false, mapPers);
                                if (imageOutput.Maps == null)
                                {
                                    imageOutput.Maps = new List<PageMap>();
                                }
                                imageOutput.Maps.Add(pageMap);
                            }
                        }
                    }
                }

                // The image travels as base64 text in an Image field of the same reply; an empty
                // or missing field leaves imageOutput.Image unset.
                pers.Serialize("Image", ref data);
                if (!string.IsNullOrEmpty(data))
                {
                    byte[] bin = Convert.FromBase64String(data);
                    MemoryStream ms = new MemoryStream(bin, false);
                    int pos = args.Position;
                    GadgetPage page = m_pages[pos];
                    // Position, Landscape and Rotate come from the args filled in BeginGetImage,
                    // so the cache name matches the request.
                    SaveCachedOutput(pos,args.Landscape,args.Rotate,  ms, imageOutput.Maps);
                    // SaveCachedOutput read the stream to its end; rewinding lets the same bytes
                    // be decoded into the returned image.
                    ms.Position = 0;
                    imageOutput.Image = Compatibility.ImageFromStream(ms);
                    ms.Close();
                }
            }
            src.Close();
        }


        static string FixUrlForBrowsing(string url, bool fromUser)
        {
            if (fromUser && url.EndsWith(".pgf", StringComparison.InvariantCultureIgnoreCase))
                return url; // a direct file
            // it's probably a link to a folder
            if (!url.EndsWith("/"))
                url += '/';
            return url + "__browse.pgf";
        }

        /// <summary>
        /// Gives this item a new ID one above the largest in use; m_maxID is shared by all
        /// instances.
        /// </summary>
        public void UpdateID()
        {
            m_id = (++m_maxID);
        }

        /// <summary>
        /// Completes BeginUpdate. A non-OK status leaves both Result and Exception null; a ValnoVo
        /// reply refreshes settings and gives a null Result, while a ValnoVoBrowse reply gives the
        /// parsed folder document as Result.
        /// </summary>
        void OnUpdateCallback(IAsyncResult result)
        {
            GadgetEventState state = (GadgetEventState)result.AsyncState;
            try
            {
                HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(result);
                XmlDocument xmlFolder = null ;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    LoadFromResponse(state.Args, response, false ,null   , out xmlFolder);
                }
                response.Close();
                // xmlFolder stays null unless the reply root was ValnoVoBrowse.
                state.Args.Result = xmlFolder;
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
            }
            state.Notify();
        }

        /// <summary>
        /// Starts a settings refresh from the item URL. If building or starting the request throws,
        /// the handler is notified at once and null is returned, so callers must accept a null
        /// IAsyncResult.
        /// </summary>
        internal IAsyncResult BeginUpdate(System.Windows.Forms.Control owner, GadgetEventHandler handler)
        {
            GadgetEventState state = new GadgetEventState(owner, handler, null);
            try
            {
                string url = FixUrlForBrowsing(m_url, true);

                // global=yes and the device language are the only query values; no page or size is
                // sent for an update.
                url += string.Format("?global=yes&lang={0}", DeviceSettings.Language);

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url, UriKind.Absolute));
                {
                    // Credentials are attached only when a user name is set; the password is sent
                    // even if empty.
                    if (!string.IsNullOrEmpty(m_user))
                    {

                        request.Credentials = new NetworkCredential(m_user, m_password);
                    }
                    request.Method = "GET";
                }
                state.Request = request;
                return request.BeginGetResponse(new AsyncCallback(OnUpdateCallback), state);
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
                state.Notify();
                return null;
            }
        }


        /// <summary>
        /// Completes BeginGetImage and decodes the reply by content type: a plain PNG, XML carrying
        /// base64 image and maps, or a binary stream of a length-prefixed image followed by tagged
        /// maps. Any other content type yields an output with no image and no error.
        /// </summary>
        public void OnGetImageCallback(IAsyncResult result)
        {
            
            GadgetEventState state = (GadgetEventState)result.AsyncState;
            GadgetEventArgs args = state.Args;
            try
            {
                HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(result);

                ImageOutput output = new ImageOutput();
                int pos = args.Position;
                GadgetPage page = m_pages[pos];
                // The server's coherence ID is kept on the page and sent back as coherenceID on
                // the next request for that page.
                if (Settings.UseCoherence)
                {
                    page.Coherence = response.Headers["pg-coherenceID"];
                }
                if (response.ContentType == "image/png")
                {
                    Stream stream = response.GetResponseStream();

                    // The image is written to the cache first and then reopened from the file, so
                    // the response stream is read only once.
                    string outFile = SaveCachedOutput(pos, args.Landscape, args.Rotate, stream, null);

                    Stream src = Settings.FileOpen(outFile);
                    output.Image = Compatibility.ImageFromStream(src);
                    src.Close();
                    stream.Close();

                }
                else if (response.ContentType.StartsWith("text/xml"))
                {
                    // XML replies also refresh the item settings, because LoadFromResponse treats
                    // a ValnoVo root as server data.
                    XmlDocument xmlFolder;
                    LoadFromResponse(args, response, true, output,out xmlFolder);
                }
                else if (response.ContentType == "application/octet-stream")
                {
                    Stream stream = response.GetResponseStream();
                    BinLoadPersist bp = new BinLoadPersist(stream, PersWrapperFlags.Server);
                    int length = 0;
                    // The binary layout starts with an int image length, then that many image
                    // bytes, then records each prefixed by an int tag where 1 means a page map
                    // follows.
                    bp.Serialize(null, ref length, 0);
                    if (length < 0)
                        throw new IOException("Invalid image length");
                    MemoryStream ms = new MemoryStream();
                    // The buffer is at most 4096 bytes; for a length of 10000 the reads take 4096,
                    // 4096 and then 1808 bytes.
                    byte[] buffer = new byte[Math.Min(length, 4096)];
                    int read = 0;
                    // A short stream ends the copy early without error, leaving fewer bytes than
                    // the stated length.
                    while (read < length)
                    {
                        int count = stream.Read(buffer, 0, Math.Min(buffer.Length, length - read));
                        if (count <= 0)
                            break;
                        ms.Write(buffer, 0, count);
                        read += count;
                    }
                    ms.Position = 0;
                    List<PageMap> maps = null;
                    // Any tag other than 1 ends the map list.
                    int tag = 0;
                    while (true)
                    {
                        bp.Serialize(null, ref tag, 0);
                        if (tag != 1)
                            break;

                        PageMap pageMap = new PageMap();
                        ((IPersistableWrapper)pageMap).Serialize(false, bp);
                        if (maps == null)
                            maps = new List<PageMap>();
                        maps.Add(pageMap);

                    }
                    // ms is at position 0 so SaveCachedOutput copies the full image into the cache
                    // before it is decoded for display.
                    SaveCachedOutput(pos, args.Landscape, args.Rotate, ms, maps);
                    ms.Position = 0;
                    output.Image = Compatibility.ImageFromStream(ms);
                    ms.Close();
                    output.Maps = maps;
                    stream.Close();

                }
                response.Close();
                state.Args.Result = output;
            }
            catch (WebException e)
            {
                // check if a PG exception
                HttpWebResponse response = e.Response as HttpWebResponse;
                // A server error whose status text looks like "pgl-12-…" becomes a
                // PGLicenseException with reason 12; anything else is reported as the original
                // WebException.
                if (response != null)
                {
                    string prefix = "pgl-";
                    if (response.StatusCode == HttpStatusCode.InternalServerError && response.StatusDescription.StartsWith(prefix))
                    {
                        string key = response.StatusDescription;
                        if (key.StartsWith(prefix))
                        {
                            int pos0 = prefix.Length;
                            // The reason is the text between the prefix and the next dash; without
                            // a second dash no license exception is made.
                            int pos1 = key.IndexOf('-', pos0);
                            if (pos1 != -1)
                            {
                                try
                                {
                                    // If the number does not parse, Exception stays null and the
                                    // WebException is reported below.
                                    int reason = int.Parse(key.Substring(pos0, pos1 - pos0));
                                    state.Args.Exception = new PGLicenseException(reason);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                if (state.Args.Exception == null)
                    state.Args.Exception = e;
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
            }
           
            state.Notify();
        }

        /// <summary>
        /// Builds the page request from the size, rotation, DPI and settings, and records Position,
        /// Landscape, Rotate and Context in the args so the callback can name cache files and the
        /// handler can match the reply. Failures before the request starts notify at once and
        /// return null.
        /// </summary>
        internal IAsyncResult BeginGetImage(int item, Size size,  bool rotate , float dpi , System.Windows.Forms.Control owner, GadgetEventHandler handler, object context)
        {
            GadgetEventState state = new GadgetEventState(owner, handler, null);
            GadgetEventArgs args = state.Args;
            // A square size counts as portrait, since only a strictly wider size is landscape.
            args.Landscape = size.Width > size.Height;
            args.Position = item;
            args.Rotate = rotate;
            args.Context = context;
            
            try
            {
                // Invariant culture keeps the DPI and numbers formatted with '.' and no grouping,
                // whatever the device culture.
                IFormatProvider format = CultureInfo.InvariantCulture;

                GadgetPage page = m_pages[item];

                StringBuilder builder = new StringBuilder();
                builder.Append(m_url);
                builder.AppendFormat(format, "?page={0}&W={1}&H={2}&lastmodified={3}&deviceDpi={4}&deviceID={5}&deviceInfo={6}&lang={7}", 
                    item, size.Width, size.Height, m_modified, dpi,
                    DeviceSettings.DeviceID, DeviceSettings.DeviceInfo, DeviceSettings.Language);
                if ( Settings.UseMaps )
                {
                    if (Settings.BinaryMaps)
                        builder.Append("&map=binary");
                    else
                        builder.Append("&map=combined");
                }

                if (args.Rotate)
                {
                    builder.Append("&rotate=yes");
                }
                // Zero turns DPI adjustment off. Above 96 only the excess is scaled: dpi 192 with
                // factor 0.5 sends 96 + 48 = 144; at or below 96 the whole value is scaled, so 72
                // with 0.5 sends 36. The cast truncates toward zero.
                if (Settings.AdjustDPI != 0)
                {
                    int adjDpi;
                    if (dpi > 96)
                        adjDpi = 96 + (int)((dpi - 96) * Settings.AdjustDPI);
                    else
                        adjDpi = (int)(dpi * Settings.AdjustDPI);
                    builder.AppendFormat(format, "&dpi={0}", adjDpi);
                }
                if (Settings.ShowTime)
                {
                    builder.Append("&showTime=yes");
                }
                if (Settings.UseCoherence )
                {
                    builder.AppendFormat(format, "&coherenceID={0}", page.Coherence);
                }

                // The page chooses which parameters apply; a null list sends none.
                List<Parameter> parameters = page.UsedParameters(this);
                if (parameters != null)
                {
                    foreach (Parameter param in parameters)
                    {
                        // Only parameters whose source ranks at or above Personalized and that have a
                        // value are sent; values are escaped, names are not.
                        if (param.Source >= ValnoVo.Data.ParameterSource.Personalized  && param.CurrentValue != null )
                        {
                            builder.AppendFormat(format, "&p_{0}={1}", param.Name, Uri.EscapeDataString(param.CurrentValue.ToString()));
                        }
                    }
                }
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(builder.ToString(), UriKind.Absolute));
                {
                    if (!string.IsNullOrEmpty(m_user))
                    {

                        request.Credentials = new NetworkCredential(m_user, m_password);
                    }
                    request.Method = "GET";

                }
                state.Request = request;
                return request.BeginGetResponse(new AsyncCallback(OnGetImageCallback), state);
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
                state.Notify();
                return null;
            }
        }

        /// <summary>
        /// Completes BeginDownloadFolder; on OK the parsed XML becomes Result, otherwise Result
        /// stays null, and exceptions go to Args.Exception.
        /// </summary>
        public void OnDownloadFolderCallback(IAsyncResult result)
        {
            GadgetEventState state = (GadgetEventState)result.AsyncState;
            try 
            {
                HttpWebResponse response = (HttpWebResponse)state.Request.EndGetResponse(result);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream stream = response.GetResponseStream();
                    state.Args.Result = Compatibility.XmlFromStream(stream);
                }
                response.Close();
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
            }
            state.Notify();
        }
        /// <summary>
        /// Fetches a folder listing for any URL, without credentials and without needing an
        /// existing item; fromUser is false, so even a .pgf URL gets __browse.pgf appended.
        /// </summary>
        internal static IAsyncResult BeginDownloadFolder(string url, System.Windows.Forms.Control owner, GadgetEventHandler handler)
        {
            GadgetEventState state = new GadgetEventState(owner, handler , null);
            try
            {
                url = FixUrlForBrowsing(url, false);

                url += string.Format("?global=yes&lang={0}", DeviceSettings.Language);

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url, UriKind.Absolute));
                {
                    request.Method = "GET";
                }
                state.Request = request ;
                // The callback reads only its state argument, so a fresh instance is enough to
                // supply the delegate target.
                Gadget dummy = new Gadget();
                return request.BeginGetResponse(new AsyncCallback(dummy.OnDownloadFolderCallback), state);
            }
            catch (Exception e)
            {
                state.Args.Exception = e;
                state.Notify();
                return null;
            }
        }

        /// <summary>
        /// Reads gadgets.xml into the static list and adds only top-level items (Parent 0) to list.
        /// m_allGadgets is reset first, so Find and Add work even when the file is absent; all
        /// errors are swallowed, leaving whatever was read so far.
        /// </summary>
        public static void Load(System.Collections.IList list)
        {
            try
            {
                m_allGadgets = new List<Gadget>();

                if (!Settings.FileExists("gadgets.xml"))
                    return;
                Stream src = Settings.FileOpen("gadgets.xml");
                XmlDocument doc;
                try
                {
                    doc = Compatibility.XmlFromStream(src);
                }
                finally
                {
                    src.Close();
                }
                XmlElement topElement = Compatibility.XmlRootElement(doc);
                XmlLoadPersist pers = new XmlLoadPersist(topElement, ValnoVo.Data.PersWrapperFlags.Personalization);
                pers.SecureText = new DpapiText();

                // m_maxID is rebuilt from the stored IDs so UpdateID continues above them.
                m_maxID = 0;

                foreach (XmlElement child in Compatibility.XmlChildren(topElement))
                {
                    Gadget gadget = new Gadget();
                    pers.CurrentNode = child;
                    gadget.SerializeInList(false, pers);
                    m_allGadgets.Add(gadget);
                    m_maxID = Math.Max(m_maxID, gadget.ID);
                    // Children stay reachable through Find but are not shown in the top-level
                    // list.
                    if (gadget.Parent == 0)
                        list.Add(gadget);
                }
            }
            catch
            {
                // anything failed; silently ignored.

            }
        }

        /// <summary>
        /// Reads this item's own settings file once. It returns early when already loaded, and also
        /// when dirty, because reading would overwrite changes that Save has not written yet.
        /// </summary>
        public void Load()
        {
            if (m_loaded || m_dirty)
                return;

            m_loaded = true;

            Stream src = Settings.FileOpen(string.Format("gadget{0}.xml", m_id));
            XmlDocument doc;
            try
            {
                doc = Compatibility.XmlFromStream(src);
            }
            finally
            {
                src.Close();
            }
            XmlElement topElement = Compatibility.XmlRootElement(doc);
            XmlLoadPersist pers = new XmlLoadPersist(topElement, ValnoVo.Data.PersWrapperFlags.Personalization);
            pers.SecureText = new DpapiText();

            ((IPersistableWrapper)this).Serialize(false, pers);

        }
        /// <summary>
        /// Writes the item file only when dirty; Serialize with saving true also clears m_dirty.
        /// </summary>
        public void Save()
        {
            if (!m_dirty)
                return;
            m_dirty = false;

            Stream src = Settings.FileCreate(string.Format("gadget{0}.xml", m_id));
            StreamWriter sw = new StreamWriter(src);
            // The persister writes only the inner fields, so the root element is written by hand
            // around it.
            sw.WriteLine("<ValnoVo>");
            XmlStringPersist pers = new XmlStringPersist(sw, ValnoVo.Data.PersWrapperFlags.Personalization);
            ((IPersistWrapper)pers).SecureText = new DpapiText();
            ((IPersistableWrapper)this).Serialize(true, pers);
            sw.WriteLine("</ValnoVo>");
            sw.Flush();
            
            src.Close();
        }

        internal void ResetCoherence()
        {
            if (m_pages != null)
            {
                foreach (GadgetPage page in m_pages)
                {
                    page.ResetCoherence();
                }
            }
        }

        /// <summary>
        /// Rewrites gadgets.xml with one PGItem per item in m_allGadgets, children included, in
        /// list order. SerializeInList calls Save on each, so any dirty item files are written too.
        /// Errors are swallowed, and DirtyList is already cleared by then.
        /// </summary>
        public static void SaveList()
        {
            if (!DirtyList)
                return;
            DirtyList = false;

            try
            {
                Stream src = Settings.FileCreate("gadgets.xml");
                StreamWriter sw = new StreamWriter(src);
                sw.WriteLine("<ValnoVo>");
                XmlStringPersist pers = new XmlStringPersist(sw, ValnoVo.Data.PersWrapperFlags.Personalization);
                ((IPersistWrapper)pers).SecureText = new DpapiText();
                foreach (Gadget gadget in m_allGadgets)
                {
                    sw.Write("<PGItem>");
                    gadget.SerializeInList(true, pers);
                    sw.Write("</PGItem>");
                }
                sw.WriteLine("</ValnoVo>");
                sw.Flush();
                src.Close();
            }
            catch
            {
                // anything failed; silently ignored.

            }
        }

        /// <summary>
        /// Removes the item from the shared list, its settings file and every cached image and map
        /// with its ID. DirtyList is not raised here, so the list file changes only after some
        /// other change sets it.
        /// </summary>
        public void Delete()
        {
            m_allGadgets.Remove(this);
            Settings.FileDelete(string.Format("gadget{0}.xml", m_id));
            if (!Settings.DirectoryExists("Cache"))
                return;
            // The wildcard picks all pages, orientations and rotations for this ID.
            foreach (string cached in Settings.DirectoryContents("Cache", string.Format("Img{0}-*.png", m_id) ))
            {
                Settings.FileDelete(cached);
            }
            foreach (string cached in Settings.DirectoryContents("Cache", string.Format("Map{0}-*.bin", m_id)))
            {
                Settings.FileDelete(cached);
            }
        }
        /// <summary>
        /// Linear search by ID; returns null if no item has that ID.
        /// </summary>
        public static Gadget Find(int key)
        {
            foreach (Gadget gadget in m_allGadgets)
            {
                if (gadget.ID == key)
                    return gadget;
            }
            return null;
        }

        /// <summary>
        /// Registers a new item and marks the list file for rewriting; giving it an ID via UpdateID
        /// is left to the caller.
        /// </summary>
        public static void Add(Gadget gadget)
        {
            m_allGadgets.Add(gadget);
            DirtyList = true;

        }
        /// <summary>
        /// Maps an item type to a bundled icon name: several gauge styles share Gauge, and unknown
        /// types use File. Sizes up to 32 pick the 32 icon, larger ones 48; for example "Radial" at
        /// 40, selected, gives "Gauge48Selected".
        /// </summary>
        public static Image ImageFromType(string type, int targetImageSize , bool selected)
        {
            string imageName = null;
            switch (type)
            {
                case "Chart":
                    imageName = "Chart";
                    break;
                case "Gauge":
                case "Radial":
                case "Vertical":
                case "Horizontal":
                case "Digital":
                    imageName = "Gauge";
                    break;
                case "Map":
                    imageName = "Map";
                    break;
                default:
                    imageName = "File";
                    break;
            }
            if (targetImageSize <= 32)
            {
                imageName += "32";
            }
            else
            {
                imageName += "48";
            }
            if (selected)
            {
                imageName += "Selected";
            }
            return DeviceSettings.Instance.GetImage(imageName);
        }

        /// <summary>
        /// Reads or writes the fields kept in the list file. When saving, it also writes the item's
        /// own file through Save, which returns at once if nothing changed.
        /// </summary>
        public void SerializeInList(bool saving, ValnoVo.Data.IPersistWrapper pers)
        {
            pers.Serialize("ID", ref m_id, 0);
            pers.Serialize("Caption", ref m_caption);
            pers.Serialize("MainPage", ref m_mainPage);
            pers.Serialize("Parent", ref m_parent, 0);

            Utils.SerializeList("UserIcons", "UserIcon", saving, pers, ref m_userIcons);
            if (saving)
                Save();
        }


        /// <summary>
        /// Reads or writes the full item. Local data (no Server flag) covers caption, URL,
        /// credentials, rotation, ID and parent; server data skips those, sets the caption only if
        /// none exists, and always marks the item dirty. Both share Modified, parameters, icons and
        /// pages.
        /// </summary>
        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
        {
            // Saving clears the dirty flag; a local read marks the file as loaded, while a server
            // read leaves m_loaded unchanged.
            if (saving)
            {
                m_dirty = false ;
            }
            else if ((pers.Flags & PersWrapperFlags.Server) != 0)
            {
                m_dirty = true ;// server data - always refresh
            }
            else
            {
                m_loaded = true;
            }

            // Local-only fields; the password goes through the secure text handler set on the
            // persister.
            if ((pers.Flags & PersWrapperFlags.Server) == 0)
            {
                pers.Serialize("Caption", ref m_caption);
                pers.Serialize("URL", ref m_url);
                pers.Serialize("User", ref m_user);
                pers.SerializeSecure("Password", ref m_password);
                pers.Serialize("Rotate" ,ref m_rotate , false);
                pers.Serialize("ID", ref m_id, 0);
                pers.Serialize("Parent", ref m_parent, 0);

            }
            else if (!saving && (string.IsNullOrEmpty(m_caption)))
            {

                pers.Serialize("Caption", ref m_caption);
                // A missing caption, or one equal to the root element name, is replaced by the URL
                // file name with its first letter capitalized: ".../sales.pgf" becomes "Sales".
                if (string.IsNullOrEmpty(m_caption) || m_caption == "ValnoVo") // unsaved items gets ugly name
                {
                    m_caption = System.IO.Path.GetFileNameWithoutExtension(m_url);
                    m_caption = char.ToUpper(m_caption[0]) + m_caption.Substring(1);
                }
            }
            // Shared by local and server data so the server's timestamp is kept and sent back
            // later as lastmodified.
            pers.Serialize("Modified", ref m_modified, (long)0);



            Utils.SerializeList("Parameters", "Parameter", saving, pers, ref m_parameters);
            Utils.SerializeList("UserIcons", "UserIcon", saving, pers, ref m_userIcons);

            Utils.SerializeList("Pages", "Page", saving, pers, ref m_pages);
            // After any read the first page's type becomes MainPage, so a read is expected to
            // produce at least one page.
            if (!saving)
            {
                m_mainPage = m_pages[0].Type;
            }
            

        }
    }
}
