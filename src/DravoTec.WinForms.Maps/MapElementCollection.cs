/*
 * Keeps a list of map elements in text order so they can be looked up by binary search, and drives
 * drill-down, display rules and chart filling for the owning MapGallery. Any add, insert or
 * replace clears the sorted flag. Lookups, rule passes and region collection call SortAndReindex
 * first when that flag is clear, which also rewrites each element's CollectionIndex and
 * ParentIndex to match the new order. The rebuildTotals and forceApplyDefaultAttributes flags
 * record when region data was recreated and when ApplyDisplayRules must run again. AddTitle sets
 * the second flag, and ApplyDisplayRules clears it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps {
    public sealed class MapElementCollection : CollectionBase, IList, IPersistable {
        /// <summary>
        /// Most methods read DetailLevel, MaxDetailLevel or chart data through this gallery, so it
        /// must be set before they are called.
        /// </summary>
        MapGallery mapGallery;
		/// <summary>
		/// True only while InnerList is in MapElementComparer order and each element's
		/// CollectionIndex and ParentIndex hold current positions; binary search depends on it.
		/// </summary>
		bool sorted = false;
        /// <summary>
        /// Set true when region data is recreated and false once FillChartData has copied values
        /// into the chart.
        /// </summary>
        bool rebuildTotals = true;
        /// <summary>
        /// Gates ApplyDisplayRules: when false, a call without delayVisibilityRules returns at
        /// once.
        /// </summary>
        bool forceApplyDefaultAttributes = true;

        /// <summary>
        /// Builds a collection with no gallery; assign MapGallery before calling members that use
        /// it.
        /// </summary>
        public MapElementCollection()
            : base() {
        }

        public MapElementCollection(MapGallery mapGallery)
            : base() {
            this.mapGallery = mapGallery;
        }

        public MapElement this[int i] {
            get {
                // An index at or past Count yields null instead of throwing.
                if (i < this.List.Count)
                    return (MapElement)this.List[i];
                else
                    return null;
            }
            // The setter replaces the element at position i and clears sorted.
            set {
                this.List[i] = value;
                sorted = false;
            }
        }

        internal MapGallery MapGallery {
            get {
                return mapGallery;
            }
            // Pushes the new gallery to every element already in the list, so elements and
            // collection point at the same owner.
            set {
                mapGallery = value;

                foreach (MapElement t in this) {
                    t.MapGallery = value;
                }
            }
        }

        internal bool ForceApplyDefaultAttributes {
            get {
                return forceApplyDefaultAttributes;
            }
            set {
                forceApplyDefaultAttributes = value;
            }
        }

        /// <summary>
        /// Appends straight to InnerList, and clears sorted because the new item may be out of
        /// order.
        /// </summary>
        int IList.Add(object value) {
            sorted = false;

            return InnerList.Add(value);
        }
		void IList.Insert(int index, object value) {
            InnerList.Insert(index, value);
			sorted=false;
		}

        /// <summary>
        /// Every single-item Add also goes through here, so each insertion path clears sorted.
        /// </summary>
        public void AddRange(MapElement[] items) {
            InnerList.AddRange(items);
            sorted = false;
        }

        public void Add(MapElement mapElement) {
            AddRange(new MapElement[] { mapElement });
        }

        public int Length {
            get {
                return InnerList.Count;
            }
        }

        internal bool RebuildTotals {
            get {
                return rebuildTotals;
            }
            set {
                rebuildTotals = value;
            }
        }

        /// <summary>
        /// Binary search for key that matches
        /// </summary>
        internal int FindIndexByText(string text, CultureInfo culture) {
            // PERF: The number of elements might change without warning.
            // The sort function is called lazily.
			if (!sorted) SortAndReindex();

            MapElement mapElement = new MapElement(null, culture, text);

            return InnerList.BinarySearch(mapElement, new MapElementComparer());
        }

        internal string LookupText(string text, CultureInfo culture) {
            // Falls back to the input text unchanged when no element matches.
            int polyIndex = FindIndexByText(text, culture);

            if (polyIndex >= 0)
                return this[polyIndex].DataText;
            else
                return text;
        }

        /// <summary>
        /// Remaps parent links across a sort. For example, [C, A, B] with B's ParentIndex 0 (C)
        /// sorts to [A, B, C]; indexes becomes {2, 0, 1}, so B's ParentIndex turns into 2. Existing
        /// ParentIndex values must be valid pre-sort positions.
        /// </summary>
        internal void SortAndReindex() {
            int length = this.Length;

            // Stamps each element with its pre-sort position so the old-to-new map can be built
            // after sorting.
            for (int i = 0; i < length; i++)
            {
                this[i].CollectionIndex = i;
            }

            InnerList.Sort(new MapElementComparer());

            sorted = true;

            int[] indexes = new int[length];

            // indexes[old position] = new position.
            for (int i = 0; i < length; i++)
            {
                indexes[this[i].CollectionIndex] = i;
            }

            IEnumerator e = GetEnumerator();
            try
            {
                MapElement element;
                int index = 0;

                while (e.MoveNext())
                {
                    element = (MapElement)e.Current;
                    element.CollectionIndex = index;
                    // A ParentIndex of -1 or lower marks a root and is left as is.
                    if (element.ParentIndex > -1)
                        element.ParentIndex = indexes[element.ParentIndex];
                    index++;
                }
            }
            finally
            {
                // The enumerator is disposed only if it implements IDisposable.
                IDisposable disposable = e as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        internal MapElement FindElement(string text, CultureInfo culture) {
            int index = FindElementIndex(text, culture);
            if (index >= 0)
                return this[index];

            return null;
        }

        internal int FindElementIndex(string text, CultureInfo culture) {
            return FindIndexByText(text, culture);
        }

        internal void ProcessTopLevelElements() {
            int i = 0;
            MapElement current;

            // Count is re-read on every pass, and null slots are skipped.
            while (i < Count) {
                current = this[i];

                // Only shown elements at level 0 get gallery attributes here.
                if (current != null && current.Level == 0 && current.ShowRegion) {
                    mapGallery.ApplyElementAttributes(current);
                }

                i++;
            }
        }

        internal void GetVisibleCount() {
            // The count is discarded; the call is made for the per-element resets and text
            // updates.
            int radius = 0;
            CountVisibleAtDetail(ref radius);
        }

        internal void CountVisibleAtDetail(ref int radius) {
            // Counts shown elements at the gallery's DetailLevel into radius. It also clears
            // RuleRanYet on every element, so the next ApplyDisplayRules pass reprocesses them.
            radius = 0;

            foreach (MapElement mapElement in this) {
                mapElement.RuleRanYet = false;

                if (mapElement.Level == mapGallery.DetailLevel) {
                    if (mapElement.ShowRegion) {
                        radius++;
                    }
                }

                if (mapElement.TextChanged) {
                    mapElement.UpdateText();
                }
            }
        }

        internal void ShowAllRegions() {
            foreach (MapElement mapElement in this) {
                mapElement.ShowRegion = true;
                // Boundary and Text may be null, so each is checked before being made visible.
                if (mapElement.Boundary != null ) mapElement.Boundary.Visible = true;
				if(mapElement.Text != null) mapElement.Text.Visible=true;
            }
        }

        internal void ClearRegionData() {
            foreach (MapElement mapElement in this) {
                if (mapElement.RegionData != null) {
                    mapElement.RegionData = null;
                }

                // Dropping data also resets RuleRanYet so rules are reapplied later.
                mapElement.RuleRanYet = false;
            }
        }

        /// <summary>
        /// Adds the element's text to the chart title for a drill-down and hides unrelated regions.
        /// It returns the element's CollectionIndex, or -1 if the element has no index or there is
        /// no gallery.
        /// </summary>
        internal int AddTitle(MapElement mapElement) {
            int i;
            int index;
            bool found;
            TitleCollection titles;
            TitleDockable title;
            System.Drawing.Font font;

            index = mapElement.CollectionIndex;

            if (index == -1 || mapGallery == null) return -1;

            i = 0;
            found = false;

            titles = mapGallery.Map.Chart.Titles;

            // With no current title, a new TitleDockable is appended and its position remembered.
            // The title text is then replaced rather than extended.
            if (mapGallery.CurrentTitleIndex == -1) {
                i = titles.Count;
                titles.Add(new TitleDockable());
                mapGallery.CurrentTitleIndex = i;
                found = true;
            } else {
                i = mapGallery.CurrentTitleIndex;
            }

            title = (TitleDockable)titles[i];

            if (mapElement.DisplayText.Length > 0 && title != null) {
                if (found) {
                    title.Text = mapElement.DisplayText;
                } else {
                    // With an existing title "Europe", a separator " / " and element "France", the
                    // text becomes "Europe / France".
                    title.Text += mapGallery.TitleSeparator + mapElement.DisplayText;
                }

                // Records the top of the chart rectangle at the moment a title was added.
                mapGallery.TitleAdded = mapGallery.ScaleInfo.m_rcChart.top;

                if (mapGallery.TitleFont != null) {
                    font = mapGallery.TitleFont;
                } else {
                    font = mapElement.Font;
                }

                // A new Font is built from the chosen family, size and style, so the title does
                // not share the source Font object.
                title.Font = new System.Drawing.Font(font.FontFamily, font.Size, font.Style);
            }

            foreach (MapElement element in this) {
                // Root elements keep their region state, but their labels are hidden.
                if (element.ParentIndex == -1) {
                    if (element.Text != null) element.Text.Visible = false;
                    continue;
                }

                // Children of the drilled element stay untouched.
                if (element.ParentIndex == index) {
                    continue;
                }

                // Elements outside DetailLevel only lose their labels, and only when they are not
                // at MaxDetailLevel.
                if (element.Level != mapGallery.DetailLevel) {
                    if (element.Text != null && element.Level != mapGallery.MaxDetailLevel) {
                        element.Text.Visible = false;
                    }
                    continue;
                }

                // Every other element at DetailLevel is hidden from chart counts. Its boundary and
                // label are hidden too only under HideAll.
                element.ShowRegion = false;

                if (mapGallery.DrillDownMode != DrillDownMode.HideAll) {
                    continue;
                }

                if (element.Boundary != null) element.Boundary.Visible = false;

                if (element.Text != null) element.Text.Visible = false;
            }

            // Forces the next ApplyDisplayRules to run, since visibility has changed.
            forceApplyDefaultAttributes = true;

            return index;
        }

        internal void CreateRegionData(CultureInfo culture) {
            foreach (MapElement mapElement in this) {
                // Each element gets new region data built from the chart's current series.
                mapElement.RegionData = new SeriesRegionData(mapGallery.Map.Chart.Data.Series);
            }
            rebuildTotals = true;
        }

        /// <summary>
        /// For each of the first Points names, gives every ancestor of the matched element fresh
        /// region data; the matched element itself is left alone. For example, city to state to
        /// country refreshes the state and the country. names must hold at least Points entries.
        /// Unmatched names are skipped.
        /// </summary>
        internal void LinkRegionsByName(string[] names, CultureInfo culture) {
            int pointsCount;
            int i;
            int index;
            MapElement child;
            MapElement mapElement;

            pointsCount = mapGallery.Map.Chart.Data.Points;

            for (i = 0; i < pointsCount; i++) {
                index = this.FindIndexByText(names[i], culture);

                if (index < 0)
                    continue;

                mapElement = this[index];
                index = mapElement.ParentIndex;

                // The walk stops at the first negative ParentIndex, which is the root.
                while (index >= 0) {
                    child = this[mapElement.ParentIndex];
                    child.RegionData = new SeriesRegionData(mapGallery.Map.Chart.Data.Series);
                    index = child.ParentIndex;
                    mapElement = child;
                }
            }

            rebuildTotals = true;
        }

        /// <summary>
        /// Counts the same elements that FillChartData turns into chart points, so it gives the
        /// point count to size data for.
        /// </summary>
        internal int PointNumber {
            get {
                int pointsNr = 0;

                foreach (MapElement mapElement in this) {
                    if (mapElement.ShowRegion && mapElement.Level == mapGallery.DetailLevel) {
                        pointsNr++;
                    }
                }

                return pointsNr;
            }
        }

        /// <summary>
        /// Gives shown elements at DetailLevel consecutive point positions in sorted order; for
        /// example, the third such element gets PointIndex 2 and label slot 2. Each value from
        /// RegionData goes to data.Y[j, pointIndex] for j below seriesPointsNr. Elements without
        /// RegionData leave their Y cells unchanged.
        /// </summary>
        internal void FillChartData(IData data, ILabelCollection labels, int seriesPointsNr) {
            int i = 0;

            foreach (MapElement mapElement in this) {
                if (mapElement.ShowRegion) {
                    if (mapElement.Level == mapGallery.DetailLevel) {
                        mapElement.PointIndex = i;
                        labels[i] = mapElement.DataText;

                        if (mapElement.RegionData != null) {
                            for (int j = 0; j < seriesPointsNr; j++) {
                                data.Y[j, i] = mapElement.RegionData.GetValue(j);
                            }
                        }
                        i++;
                    }
                }
            }

            rebuildTotals = false;
        }

        internal void ApplyRules() {
            this.ApplyDisplayRules(false);
        }

        internal void ApplyDisplayRules(bool delayVisibilityRules) {
            MapElement mapElement;
            bool ruleRanYet;
            int parentIndex;
            bool temporarilyShown;

            // Skips the whole pass when nothing forced it and visibility rules are not being
            // delayed.
            if (!forceApplyDefaultAttributes && !delayVisibilityRules) {
                return;
            }

            // Sorting first makes ParentIndex usable as a position for the ancestor walk below.
            if (sorted == false) {
                SortAndReindex();
            }

            foreach (MapElement currentMapElement in this) {
                mapElement = currentMapElement;
                ruleRanYet = mapElement.RuleRanYet;

                // In delayed mode the element's own flag is ignored, but ancestors' flags are
                // still read.
                if (ruleRanYet && delayVisibilityRules) {
                    ruleRanYet = false;
                }

                if (!ruleRanYet && mapElement.ParentIndex >= 0) {
                    parentIndex = mapElement.ParentIndex;

                    // An element is skipped if any ancestor has already had rules applied during
                    // this or an earlier pass.
                    while (!ruleRanYet && parentIndex >= 0) {
                        MapElement parent = this[parentIndex];
                        ruleRanYet = parent.RuleRanYet;
                        parentIndex = parent.ParentIndex;
                    }
                }

                if (ruleRanYet) {
                    continue;
                }

                // Only elements at MaxDetailLevel receive attributes and get marked.
                if (mapElement.Level != mapGallery.MaxDetailLevel) {
                    continue;
                }

                temporarilyShown = false;

                // In ShowDefault drill-down, a hidden element is shown just for
                // ApplyElementAttributes and then hidden again. Its attributes are computed as if
                // visible, while its visibility stays the same.
                if (mapGallery.WithinDrillDown && !mapElement.ShowRegion && mapGallery.DrillDownMode == DrillDownMode.ShowDefault) {
                    mapElement.ShowRegion = true;
                    temporarilyShown = true;
                }

                mapGallery.ApplyElementAttributes(mapElement);

                if (temporarilyShown) {
                    mapElement.ShowRegion = false;
                }

                mapElement.RuleRanYet = true;
            }

            // Clearing both flags makes later non-delayed calls no-ops until AddTitle or
            // ForceApplyDefaultAttributes sets the flag again.
            mapGallery.DefaultAttributes.isDirty = false;
            forceApplyDefaultAttributes = false;
        }

        internal VisibleMapRegions MaxDetailRegions {
            get {
                return CollectVisibleRegions(mapGallery.MaxDetailLevel);
            }
        }

        internal VisibleMapRegions GetVisibleRegions() {
            return CollectVisibleRegions(mapGallery.DetailLevel);
        }

        /// <summary>
        /// Results are in sorted text order, holding shown elements at the given level only.
        /// </summary>
        internal VisibleMapRegions CollectVisibleRegions(int level) {
            VisibleMapRegions visibleRegions;
            MapElement mapElement;

            if (sorted == false) {
                SortAndReindex();
            }

            visibleRegions = new VisibleMapRegions();

            foreach (MapElement currentMapElement in this) {
                mapElement = currentMapElement;
                if (mapElement.ShowRegion && mapElement.Level == level) {
                    visibleRegions.Add(mapElement);
                }
            }

            return visibleRegions;
        }

        internal int CountVisibleAtLevel(int level) {
            int j = 0;

            foreach (MapElement mapElement in this) {
                if (mapElement.ShowRegion && mapElement.Level == level) {
                    j++;
                }
            }

            return j;
        }

        /// <summary>
        /// Returns the index-th shown element at detailLevel in sorted order, or null if there are
        /// fewer. With shown A, C and D, index 1 gives C, which matches FillChartData's PointIndex
        /// when detailLevel is DetailLevel and nothing changed in between.
        /// </summary>
        internal MapElement FindElementByIndex(int index, int detailLevel) {
            MapElement lastVisible = null;
            int k = 0;

            if (sorted == false) {
                SortAndReindex();
            }

            foreach (MapElement mapElement in this) {
                if (mapElement.ShowRegion && mapElement.Level == detailLevel) {
                    if (k == index) {
                        lastVisible = mapElement;
                        break;
                    }
                    k++;
                }
            }

            return lastVisible;
        }

        internal MapElement FindZoomedElement() {
            MapElement current = null;

            // Returns the first zoomed element in list order, or null.
            foreach (MapElement mapElement in this) {
                if (mapElement.IsZoomedTo) {
                    current = mapElement;
                    break;
                }
            }

            return current;
        }

        internal void ReinitializeElements() {
            foreach (MapElement mapElement in this) {
                mapElement.Reinitialize();
            }
        }

        internal void UpdateMaxDetailFlags(int maxDetailLevel) {
            foreach (MapElement mapElement in this) {
                // Sets the max-detail flag before RefreshDetailLevel runs, so the refresh sees the
                // new value.
                mapElement.IsMaxDetailLevel = (mapElement.Level == maxDetailLevel);
                mapElement.RefreshDetailLevel();
            }
        }

        /// <summary>
        /// Only the two flags are persisted here, under the keys "Sorted" and "RebuildTotals"; the
        /// elements are not written by this method.
        /// </summary>
        void IPersistable.Serialize(bool writing, IPersistBase persist) {
            persist.Serialize("Sorted", ref sorted, false);
            persist.Serialize("RebuildTotals", ref rebuildTotals, false);
        }
    }
}
