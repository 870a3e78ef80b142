/*
 * Holds LabelLink entries that map text found in the map's SVG to alternative data text and
 * display text, and can load them from a separate XML file. Entries arrive through Add/AddRange,
 * the indexer, or LoadFromXml via LoadLinkNode. Each change marks the collection dirty, which asks
 * the owning MapGallery to repaint its maps, and clears the sorted flag. LookupDisplayText sorts
 * the inner list lazily and binary-searches it by SvgText or DataText, following the SortBySvgText
 * mode, while FindLink and FindDataText scan the list in order. Serialization restores the flags
 * and the file path and, when reading, can reload links from that file.
 */
using System;
using System.Collections;
using DravoTec.WinForms.Internal;

using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

namespace DravoTec.WinForms.Maps {
    /// <summary>
    /// Part of MapGallery Models.
    /// A collection of LabelLink objects which associate alternative data text and custom display text
    /// with text found in the Maps SVG Xml file (SVGText).
    /// Storage when serialized is in a separate file in Xml format.
    /// </summary>
    public sealed class LabelLinkCollection :
        CollectionBase,
        IList, IMapState, IPersistable {

        /// <summary>
        /// Set through IsDirty, which also repaints, and persisted in Serialize.
        /// </summary>
        bool dirty = false;
        string labelLinkFile = null;
        MapGallery mapGallery;
        /// <summary>
        /// Cleared by every add and by a change of sort mode; FindSortedIndex re-sorts before
        /// searching whenever it is false.
        /// </summary>
        bool sorted = false;
        CultureInfo culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// True means lookups sort and search by SvgText, false means by DataText.
        /// </summary>
        bool svgTextSort = true;
        /// <summary>
        /// Sticky flag: once any added link reports DiffDisplayText it stays true until it is set
        /// through IMapState.HasDisplayText.
        /// </summary>
        bool diffDisplayText = false;

        /// <summary>
        /// Default LabelLinkCollection Constructor
        /// </summary>
        public LabelLinkCollection() {
        }

        /// <summary>
        /// Constructor with MapGallery parameter
        /// </summary>
        /// <param name="mapGallery">The MapGallery that this LabelLinkCollection is associated with.</param>
        internal LabelLinkCollection(MapGallery mapGallery) {
            this.mapGallery = mapGallery;
        }

        /// <summary>
        /// The MapGallery that this LabelLinkCollection is associated with.
        /// </summary>
        public MapGallery MapGallery {
            get { return mapGallery; }
            set { mapGallery = value; }
        }

        /// <summary>
        /// Culture used by this LabelLinkCollection.
        /// </summary>
        public CultureInfo Culture {
            get { return culture; }
            // A null value falls back to the invariant culture, so new LabelLink instances always
            // receive a non-null culture.
            set {
                if (value == null) {
                    culture = System.Globalization.CultureInfo.InvariantCulture;
                } else {
                    culture = value;
                }
            }
        }

        internal bool IsDirty {
            get { return dirty; }
            // Every write, even false, asks the owning gallery to repaint its maps; without a
            // gallery only the flag changes.
            set {
                dirty = value;
                if (mapGallery != null) {
                    mapGallery.Repaint(RepaintFlags.RepaintMaps);
                }
            }
        }

        #region IList Members

        /// <summary>
        /// Index operator to return the LabelLink at a specific index location.
        /// </summary>
        public LabelLink this[int i] {
            get {
                // Reading past the end does not throw, because BackFill first appends blank links
                // so that the index exists.
                BackFill(i);
                return (LabelLink)List[i];
            }

            set {
                BackFill(i);
                List[i] = value;
                IsDirty = true;
                sorted = false;
                // The stored link is attached to this collection as its owner.
                value.owner = this;
                if (!diffDisplayText)
                    diffDisplayText = value.DiffDisplayText;
            }
        }

        private void BackFill(int index) {
            // Appends blank links until Count reaches index + 1; for index 4 and Count 2 it adds
            // three. j is a local copy of Count. A negative or in-range index adds nothing. List
            // is the collection itself as IList, so each List.Add goes through the explicit
            // IList.Add below and marks the collection dirty.
            for (int i = index + 1, j = Count; i > j; j++) {
                LabelLink newLabelLink = new LabelLink(culture);
                newLabelLink.owner = this;
                List.Add(newLabelLink);
            }
        }

        /// <summary>
        /// Untyped adds skip the owner assignment, the Handle call and the display-text flag that
        /// the typed Add applies.
        /// </summary>
        int IList.Add(object value) {
            IsDirty = true;
            sorted = false;
            return InnerList.Add(value);
        }

        /// <summary>
        /// Unlike Add, inserting does not mark the collection dirty.
        /// </summary>
        void IList.Insert(int index, object value) {
            InnerList.Insert(index, value);
            sorted = false;
        }

        #endregion

        /// <summary>
        /// Adds one or more LabelLink objects to the this collection.
        /// </summary>
        /// <param name="items">Array of LabelLink objects to add to the collection.</param>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void AddRange(LabelLink[] items) {
            // Items go straight into the inner list, and IsDirty is set once for the whole batch,
            // so the gallery repaints once rather than once per item.
            InnerList.AddRange(items);
            IsDirty = true;
            sorted = false;
            foreach (LabelLink item in items) {
                if (!diffDisplayText)
                    diffDisplayText = item.DiffDisplayText;
                ((IMapStateHandler)item).Handle(this);
            }
        }

        /// <summary>
        /// Adds a LabelLink object to the this collection.
        /// </summary>
        /// <param name="labelLink">LabelLink object to add to the collection.</param>
        public void Add(LabelLink labelLink) {
            AddRange(new LabelLink[] { labelLink });
        }

        internal void SortLinks() {
            // A fresh LabelLink serves as the IComparer and carries this collection's culture.
            InnerList.Sort(new LabelLink(Culture));
            sorted = true;
        }

        internal int FindSortedIndex(string findText) {
            // Sorting reorders the inner list, so an index obtained before a lookup may point at a
            // different link afterwards.
            if (!sorted) SortLinks();
            LabelLink linkText = new LabelLink(Culture);
            // The probe link fills only the field that matches the current sort mode.
            if (svgTextSort) {
                linkText.SvgText = findText;
            } else {
                linkText.DataText = findText;
            }
            ((IMapStateHandler)linkText).Handle(this);
            LabelLink linkIndex = new LabelLink(Culture);
            ((IMapStateHandler)linkIndex).Handle(this);
            // Returns the index of a match, or a negative number when there is none, following
            // BinarySearch.
            return InnerList.BinarySearch(linkText, linkIndex);
        }

        /// <summary>
        /// Searches this collection for a LabelLink by SvgText or DataText, depending on the sort mode.
        /// </summary>
        /// <param name="findText">text to search LabelLinks for</param>
        /// <returns>
        /// string containing:
        /// DataText when sorted by SvgText, otherwise DisplayText of the found LabelLink.
        /// findText if no LabelLink or no DisplayText was found.
        /// </returns>
        internal string LookupDisplayText(string findText) {
            int foundAt = FindSortedIndex(findText);
            // With no match the search text comes back unchanged; for example, "Texas" with no
            // link stays "Texas".
            if (foundAt < 0) {
                return findText;
            }
            // In SvgText mode the DataText is returned as stored, even when it is null.
            if (svgTextSort) {
                return this[foundAt].DataText;
            }
            if (this[foundAt].DisplayText == null) {
                return findText;
            } else {
                return this[foundAt].DisplayText;
            }
        }

        #region IMapState Members

        bool IMapState.SortBySvgText {
            get { return svgTextSort; }
            set {
                // Changing the mode invalidates the current order, so the next lookup re-sorts by
                // the other key.
                svgTextSort = value;
                sorted = false;
            }
        }

        bool IMapState.HasDisplayText {
            get { return diffDisplayText; }
            set { diffDisplayText = value; }
        }

        void IMapState.Reset() {
            // Reset only marks the collection dirty, which triggers a repaint.
            IsDirty = true;
        }

        #endregion

        #region IPersistable Members

        /// <summary>
        /// The same method reads and writes: each ref field is filled when reading and emitted when
        /// writing, so the key names and their order must stay stable for stored data.
        /// </summary>
        void IPersistable.Serialize(bool writing, IPersistBase pb) {

            pb.Serialize("IsDirty", ref dirty, false);
            pb.Serialize("SvgTextSort", ref svgTextSort, false);
            pb.Serialize("DiffDisplayText", ref diffDisplayText, false);
            pb.Serialize("LabelLinkFile", ref labelLinkFile);

            if (!writing) {
                // After reading, links that came back without an owner are handed to this
                // collection.
                foreach (LabelLink item in this) {
                    if (item.owner == null)
                        ((IMapStateHandler)item).Handle(this);
                }
                // Loads from the file only when a path is set, the caller passed the
                // SetAxisOptions flag and no links were restored, so restored entries are not
                // duplicated.
                if ((labelLinkFile != null) && ((pb.Flags & PersFlags.SetAxisOptions) > 0) && (Count == 0)) {
                    LoadFromXml();
                }
            }
        }

        #endregion

        internal void SetLinkFilePath(string value) {
            // Stores the path without loading anything, unlike the LabelLinkFile setter.
            labelLinkFile = value;
        }

        /// <summary>
        /// Path and File Name of Xml file containing LabelLinks.
        /// </summary>
        internal string LabelLinkFile {
            get { return labelLinkFile; }
            set {
                labelLinkFile = value;
                // In design mode the path is kept but the file is not read.
                if (mapGallery != null && mapGallery.Map.IsDesignMode) return;
                if (value == null) return;
                LoadFromXml();
            }
        }

        private void LoadFromXml() {
            // Tries the path as given, then joined with the startup path; if neither exists it
            // throws FileNotFoundException naming the path as given.
            if (string.IsNullOrEmpty(labelLinkFile)) return;
            string fileName = labelLinkFile;
            bool fileExists = false;
            fileExists = File.Exists(fileName);
            //
            if (!fileExists) {
                fileName = MapGallery.CombineWithStartupPath(fileName);
                fileExists = File.Exists(fileName);
            }
            //
            if (!fileExists) {
                throw new FileNotFoundException("LabelLink File " + labelLinkFile + " Not Found.");
            }
            //
            XmlDocument doc = default(XmlDocument);
            XmlElement docEl = default(XmlElement);
            try {
                doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(fileName);
                docEl = doc.DocumentElement;
                if (docEl == null) return;
                // Element names are matched case-insensitively; a root other than LabelLinks, or
                // one with no children, adds nothing.
                if (docEl.Name.ToUpperInvariant() != "LABELLINKS") return;
                if (!docEl.HasChildNodes) return;
                //
                foreach (XmlNode xNode in docEl.ChildNodes) {
                    if (xNode.Name.ToUpperInvariant() == "LABELLINK") {
                        LoadLinkNode(xNode);
                    }
                }
            } catch (XmlException) {
                // A malformed file makes Load throw, and that exception is swallowed here, so no
                // links are added from it.
                return;
            }
        }

        internal void LoadLinkNode(XmlNode labelLinksNode) {
            //
            if (labelLinksNode == null) return;
            // If a child element appears more than once, the last one wins.
            string displayText = null, svgText = null, dataText = null;
            bool add = false;
            foreach (XmlNode node in labelLinksNode.ChildNodes) {
                string nodeName = node.Name.ToUpperInvariant();
                if (nodeName == "DISPLAYTEXT") {
                    // An empty DisplayText element leaves displayText null, so LookupDisplayText
                    // falls back to the search text.
                    if (node.InnerText.Length > 0)
                        displayText = node.InnerText;
                } else if (nodeName == "SVGTEXT") {
                    svgText = node.InnerText;
                    // A literal backslash-r-backslash-n typed in the file becomes a real line
                    // break, so "New\r\nYork" matches two-line SVG text.
                    if (svgText.IndexOf(@"\r\n") >= 0) {
                        svgText = svgText.Replace(@"\r\n", "\r\n");
                    }
                    // Only nodes with an SvgText child produce a link; DataText and DisplayText on
                    // their own are ignored.
                    add = true;
                } else if (nodeName == "DATATEXT") {
                    dataText = node.InnerText;
                }
            }
            // Each Add sets IsDirty, so loading N links requests N repaints.
            if (add) Add(new LabelLink(dataText, svgText, displayText, culture));
        }

        /// <summary>
        /// Builds a starter file in the shape LoadFromXml reads: one LabelLink per visible region,
        /// with DataText and SvgText both set to the region's SvgText and an empty DisplayText.
        /// </summary>
        internal static XmlDocument BuildLinksXml(VisibleMapRegions visibleMapRegions) {
            XmlDocument doc = new XmlDocument();
            XmlElement docEl = (XmlElement)doc.CreateElement("LabelLinks");
            doc.AppendChild(docEl);

            foreach (MapRegion mapReg in visibleMapRegions) {
                XmlElement labLinkEl = (XmlElement)doc.CreateElement("LabelLink");
                XmlElement dataTextEl = (XmlElement)doc.CreateElement("DataText");
                dataTextEl.InnerText = mapReg.SvgText;
                XmlElement svgTextEl = (XmlElement)doc.CreateElement("SvgText");
                svgTextEl.InnerText = mapReg.SvgText;
                XmlElement displayTextEl = (XmlElement)doc.CreateElement("DisplayText");

                labLinkEl.AppendChild(dataTextEl);
                labLinkEl.AppendChild(svgTextEl);
                labLinkEl.AppendChild(displayTextEl);
                docEl.AppendChild(labLinkEl);
            }
            return doc;
        }

        internal LabelLink FindLink(string findText, LabelLinkSearchTypes searchTypes) {
            // Scans the list in its current order and returns the first exact, case-sensitive
            // match, independent of the sorted state; a search type outside the three cases
            // matches nothing and yields null.
            foreach (LabelLink testLabelLink in this) {
                switch (searchTypes) {
                    case LabelLinkSearchTypes.FromSvg:
                        if (testLabelLink.SvgText == findText) {
                            return testLabelLink;
                        }
                        break;
                    case LabelLinkSearchTypes.FromDisplay:
                        if (testLabelLink.DisplayText == findText) {
                            return testLabelLink;
                        }
                        break;
                    case LabelLinkSearchTypes.FromData:
                        if (testLabelLink.DataText == findText) {
                            return testLabelLink;
                        }
                        break;
                }
            }
            return null;
        }

        internal string FindDataText(string findText, LabelLinkSearchTypes searchTypes) {
            // Only FromSvg and FromDisplay search; FromData and any other type return findText as
            // is, and so does a search that finds no link.
            switch (searchTypes) {
                case LabelLinkSearchTypes.FromSvg:
                case LabelLinkSearchTypes.FromDisplay:
                    LabelLink labelLink = FindLink(findText, searchTypes);
                    if (labelLink != null)
                        return labelLink.DataText;
                    else
                        return findText;
                default:
                    return findText;
            }
        }

        #region IList Members

        public bool Contains(LabelLink labelObj) {
            return List.Contains(labelObj);
        }

        public void CopyTo(LabelLink[] array, int index) {
            List.CopyTo(array, index);
        }

        public int IndexOf(LabelLink labelObj) {
            return List.IndexOf(labelObj);
        }

        public void Insert(int index, LabelLink labelObj) {
            // List.Insert reaches the explicit IList.Insert above, so the order is marked unsorted
            // but the collection is not marked dirty.
            List.Insert(index, labelObj);
        }

        public void Remove(LabelLink labelObj) {
            // Removing touches neither the dirty nor the sorted flag; the links that remain keep
            // their sorted order.
            List.Remove(labelObj);
        }

        #endregion
    }
}
