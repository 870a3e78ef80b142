/*
 * Supplies design-time sample data for the map gallery. The series count comes from the chart's
 * random data setting and the point count from the elements visible at the finest detail level,
 * with 3 and 10 as fallbacks, and each label is looked up at that level and translated through
 * label links when any exist.
 */
using System;
using System.ComponentModel.Design;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps {
	class MapGalleryDesign : IGalleryDesign {
		MapGallery map;

		public MapGalleryDesign(MapGallery map) {
			this.map = map;
		}

		int IGalleryDesign.DesiredSeries {
			get {
				int rs = map.Map.Chart.RandomData.Series;
				return rs > 0 ? rs : 3;
			}
		}

		int IGalleryDesign.DesiredPoints {
			get {
				int nPoint = 0;
				MapElementCollection collection = map.MapElementCollection;
				if (collection != null) nPoint = collection.CountVisibleAtLevel(map.MaxDetailLevel);
				return nPoint > 0 ? nPoint : 10;
			}
		}

        /// <summary>
        /// Fills only the first nSeries entries, each with a value in [0, max − min) taken from the
        /// range stored by SetRange.
        /// </summary>
        void IGalleryDesign.GetRandomData(double[] values, Random random, int nPoints, int nSeries, int seriesWidth, int so) {
			for (int i = 0; i < nSeries; i ++) {
				values[i] = (maxRange - minRange) * random.NextDouble();
			}
        }

        void IGalleryDesign.SetRange(double min, double max) {
			maxRange = max; minRange = min;
		}

		string IGalleryDesign.GetLabel(int i) {
			MapRegion mr = null;
			MapElementCollection collection = map.MapElementCollection;
			if (collection == null) return null;
			mr = collection.FindElementByIndex(i, map.MaxDetailLevel);
			if (mr == null) return null;
			return map.LabelLinks.Count > 0 ? map.LabelLinks.LookupDisplayText(mr.DataText) : mr.DataText;
		}

		double maxRange;
		double minRange;
	}
}
