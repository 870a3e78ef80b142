extern alias mobile;

using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using mobile::ValnoVo;
using mobile::ValnoVo.Data;
using Xunit;

namespace MobileClientTests
{
    /// <summary>
    /// Tap detection on the page maps that come with a rendered page, as the binary reply and the
    /// compact XML reply carry them, and after the maps went through the cache.
    /// </summary>
    [Collection("MobileClient")]
    public class PageMapTests
    {
        // One map of the binary reply: a package (id, left, top, width, height, drill-down
        // names), the item count, then per item its type byte and a package with the item.
        internal static byte[] BinaryMap()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            WritePackage(w, p =>
            {
                WriteString(p, "item1");
                p.Write(0); p.Write(0); p.Write(400); p.Write(400);
                p.Write((byte)1); WriteString(p, "Region");
            });
            w.Write(3);
            w.Write((byte)1);       // rectangle
            WritePackage(w, p =>
            {
                WriteString(p, "West: 42"); p.Write((byte)1); WriteString(p, "West");
                p.Write(10); p.Write(10); p.Write(60); p.Write(60);
            });
            w.Write((byte)3);       // circle
            WritePackage(w, p =>
            {
                WriteString(p, "East: 17"); p.Write((byte)2); WriteString(p, "East"); WriteString(p, "2010");
                p.Write(150); p.Write(50); p.Write(4);
            });
            w.Write((byte)9);       // a type this client does not know: skipped whole
            WritePackage(w, p => { WriteString(p, "future"); p.Write(12345); });
            w.Flush();
            return ms.ToArray();
        }

        static void WriteString(BinaryWriter w, string s)
        {
            w.Write(s == null);
            if (s != null)
                w.Write(s);
        }

        static void WritePackage(BinaryWriter w, System.Action<BinaryWriter> fill)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter p = new BinaryWriter(ms);
            fill(p);
            p.Flush();
            w.Write((int)ms.Length);
            w.Write(ms.ToArray());
        }

        static PageMap LoadBinary(byte[] data)
        {
            PageMap map = new PageMap();
            BinLoadPersist pers = new BinLoadPersist(new MemoryStream(data), PersWrapperFlags.Server);
            ((IPersistableWrapper)map).Serialize(false, pers);
            return map;
        }

        [Fact]
        public void BinaryMapFindsTheTappedRectangleAndItsDrillDownValue()
        {
            PageMap map = LoadBinary(BinaryMap());
            PageMapItem item = map.Detect(new Point(30, 30), 24);
            Assert.NotNull(item);
            Assert.Equal("West: 42", item.Title);
            Assert.Equal("West", item.DrillDownValue(0));
            Assert.Equal(new[] { "Region" }, map.DrillDown);
            Assert.Equal("item1", map.ID);
        }

        [Fact]
        public void SmallCircleAcceptsANearMissWithinTheTouchRange()
        {
            PageMap map = LoadBinary(BinaryMap());
            // The circle has radius 4 at (150, 50); a tap 6 pixels away still hits it.
            PageMapItem item = map.Detect(new Point(156, 50), 24);
            Assert.NotNull(item);
            Assert.Equal("East: 17", item.Title);
            Assert.Equal("2010", item.DrillDownValue(1));
        }

        [Fact]
        public void TapsAwayFromEveryItemOrOutsideTheMapFindNothing()
        {
            PageMap map = LoadBinary(BinaryMap());
            Assert.Null(map.Detect(new Point(300, 300), 24));
            Assert.Null(map.Detect(new Point(500, 30), 24));
        }

        [Fact]
        public void MapsKeepTheirHitsThroughTheCacheFormat()
        {
            List<PageMap> maps = new List<PageMap> { LoadBinary(BinaryMap()) };
            MemoryStream cache = new MemoryStream();
            new BinSavePersist(cache).Serialize(null, maps, true);

            List<PageMap> loaded = new List<PageMap>();
            new BinLoadPersist(new MemoryStream(cache.ToArray()), 0).Serialize(null, loaded, true);

            Assert.Single(loaded);
            Assert.Equal("West: 42", loaded[0].Detect(new Point(30, 30), 24).Title);
            Assert.Equal("East: 17", loaded[0].Detect(new Point(156, 50), 24).Title);
            Assert.Null(loaded[0].Detect(new Point(300, 300), 24));
        }

        [Fact]
        public void CompactXmlMapFindsRectanglesAndPolygons()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<map id='m' left='100' top='0' width='300' height='300'>" +
                "<rect title='A' l='10' t='10' w='40' h='40'/>" +
                "<poly title='Triangle' coords='100,100,200,100,100,200'/>" +
                "<other title='ignored'/></map>");
            PageMap map = new PageMap();
            XmlLoadPersistCompact pers = new XmlLoadPersistCompact(doc.DocumentElement, PersWrapperFlags.Server | PersWrapperFlags.Xml);
            ((IPersistableWrapper)map).Serialize(false, pers);

            // Page coordinates: the map starts at x 100.
            Assert.Equal("A", map.Detect(new Point(125, 25), 10).Title);
            Assert.Equal("Triangle", map.Detect(new Point(220, 120), 10).Title);
            // Inside the triangle's box but beyond its slanted edge.
            Assert.Null(map.Detect(new Point(290, 190), 10));
        }
    }
}
