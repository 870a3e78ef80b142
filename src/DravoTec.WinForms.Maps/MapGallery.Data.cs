/*
 * Sums chart series values into map regions and decides how each region is colored and labeled.
 * RecalculateTotals adds each data point's Y values to the element whose text matches its label,
 * and to every ancestor of that element. UpdateMapData can refill a second data store from those
 * totals and picks a winner series per element. ConvertDataAndCheck chooses between a full
 * ConvertData and UpdateMapData, and PaintLabels turns each winner into attributes and styling.
 * Labels are matched to elements by text, read from labelsCache unless labelLinks is dirty.
 */
using System;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
	#region class MapGallery
	public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest
	{
		#region Internal members

		/// <summary>
		/// Y values equal to this value are left out of the region sums.
		/// </summary>
		private const double HiddenValue = 1e+108;

		#region function RecalculateTotals

		/// <summary>
		/// Works only while elements.RebuildTotals is set and clears it at the end, so repeated
		/// calls do nothing until the flag is raised again.
		/// </summary>
		private void RecalculateTotals()
		{
			if (!elements.RebuildTotals)
				return;

			if (mapData.DualData)
				SetDualData(false);

			elements.CreateRegionData(Culture);

			int nCount = (labelLinks.IsDirty || labelsCache == null) ? Labels.Count : labelsCache.Length;
			// Only points that exist in the chart and have a label are summed; e.g. 10 points and
			// 8 labels visit points 0 to 7.
			int nEnd = Math.Min(map.Chart.Data.Points, nCount);
			for (int nPoint = 0; nPoint < nEnd; ++nPoint)
			{
				string label = (!labelLinks.IsDirty && labelsCache != null) ? labelsCache[nPoint] : Labels[nPoint];

				int pos = elements.FindIndexByText(label, Culture);
				// A point whose label matches no element adds to no total.
				if (pos < 0)
					continue;

				MapElement el = elements[pos];
				el.PointIndex = nPoint;

				SeriesRegionData region = new SeriesRegionData(map.Chart.Data.Series);
				el.RegionData = region;

				for (int nSeries = 0; nSeries < map.Chart.Data.Series; ++nSeries)
				{
					if (map.Chart.Data.Y[nSeries, nPoint] == HiddenValue)
						continue;

					// Adds to each series separately; e.g. Y values 2 and HiddenValue for series 0
					// and 1 add 2 to series 0 and nothing to series 1.
					region.SetValue(nSeries, region.GetValue(nSeries) + map.Chart.Data.Y[nSeries, nPoint]);
				}

				// add the values to every parent region
				MapElement elTmp = el;
				// Walks up to the root, so each ancestor's totals include this point; an ancestor
				// gets region data the first time a child reaches it.
				while (elTmp.ParentIndex >= 0)
				{
					MapElement parent = elements[elTmp.ParentIndex];
					if (parent.RegionData == null)
						parent.RegionData = new SeriesRegionData(map.Chart.Data.Series);

					parent.AddValues(region);
					elTmp = parent;
				}
			}

			elements.RebuildTotals = false;
		}

		#endregion function RecalculateTotals

		#region function UpdateMapData

		/// <summary>
		/// When forceRules or markRules is set, each newly evaluated element is marked RuleRanYet
		/// and keeps its winner on later calls; otherwise the winner is computed again on every
		/// call.
		/// </summary>
		private void UpdateMapData(bool forceRules, bool markRules)
		{
			if (mapSource == null)
				return;

			if (!map.Chart.Data.Y.HasData)
				return;

			if (elements == null)
				return;

			RecalculateTotals();

			int nVisible = 0;
			int nPoints = map.Chart.Data.Points;
			bool bDataFilled = false;
			IDataEx dataEx = null;
			elements.CountVisibleAtDetail(ref nVisible);

			// Below the deepest level or inside a drill-down, a second store sized series ×
			// visible elements is filled from the element totals, and Labels is cleared and
			// rebuilt with it.
			if (Labels.Count > 0 && (detailLevel < MaxDetailLevel || withinDrillDown))
			{
				IData source = mapData.RawData;
				int nSeries = source.Series;

				if (mapData.DualData)
				{
					dataEx = mapData.Data;
					dataEx.Series = nSeries;
					dataEx.Points = nVisible;
				}
				else
				{
					SeriesAttributesCollection oldSeries = ((IData)mapData.RawData).GetSeriesAttributes();
					SetDualData(true);
					dataEx = mapData.Data;
					dataEx.Series = source.Series;
					dataEx.Points = nVisible;

					SeriesAttributesCollection newSeries = ((IData)mapData.Data).GetSeriesAttributes();
					// Both stores may share one series collection; then there is nothing to copy.
					if (!object.ReferenceEquals(newSeries, oldSeries))
					{
						((RequiresAmbientCollection)newSeries).Clear();
						foreach (SeriesAttributes attributes in oldSeries)
							newSeries.Add(attributes);
					}
				}

				ILabelCollection LabelsCollection = Labels;
				LabelsCollection.Clear();
				elements.FillChartData((IData)dataEx, LabelsCollection, nSeries);
				bDataFilled = true;
				nPoints = ((IData)dataEx).Points;
			}

			// The cache is rebuilt only when its length differs from Labels; same-length changes
			// are picked up by SyncLabelAt in dual mode.
			if (labelsCache == null || labelsCache.Length != Labels.Count)
			{
				labelsCache = new string[Labels.Count];
				((LabelCollection)Labels).CopyTo(labelsCache, 0);
			}

			// Snapshot taken before SyncLabelAt can replace labels with display text.
			originalLegends = new string[labelsCache.Length];
			labelsCache.CopyTo(originalLegends, 0);

			// Nothing cached yet reads the labels themselves, as ConvertData does.
			nPoints = Math.Min(nPoints, (labelLinks.IsDirty || labelsCache == null) ? Labels.Count : labelsCache.Length);

			for (int nRow = 0; nRow < nPoints && Labels.Count > 0; ++nRow)
			{
				string label = labelLinks.IsDirty ? Labels[nRow] : labelsCache[nRow];

				int pos = elements.FindIndexByText(label, Culture);
				MapElement element = pos < 0 ? null : elements[pos];

				if (element != null && element.ShowRegion)
				{
					ApplyElementStyle(element);
					WinnerDelegateEventArgs e = new WinnerDelegateEventArgs(nRow, label, element.RegionData);

					// An element whose rule already ran keeps its earlier winner series and
					// PointIndex.
					if (!element.RuleRanYet)
					{
						if (map.WinnerAttached)
						{
							map.OnWinnerCallback(this, e);
							if (e.WinnerSeries != -1)
							{
								element.PointIndex = nRow;
								element.SetWinnerSeries(e.WinnerSeries);
							}
						}

						// Fallback when no handler is attached or the handler left WinnerSeries
						// negative.
						if (!map.WinnerAttached || e.WinnerSeries < 0)
						{
							if (element.RegionData.GetSeriesCount() == 1)
							{
								element.SetWinnerSeries(0);
								element.PointIndex = nRow;
							}
							else
							{
								SeriesRegionData region = element.RegionData;
								int nSeriesMax = region.GetSeriesCount();
								int nWinner = 0;

								if (nSeriesMax > 0)
								{
									// The winner moves only when the running extreme changes, so
									// ties keep the earlier series. Min starts from series 0: {4,
									// 2, 2} gives series 1. Max starts from zero: {3, 7, 5} gives
									// series 1, and if no value is above zero the winner stays
									// series 0.
									switch (WinnerSeriesType)
									{
										case DravoTec.WinForms.Maps.WinnerSeriesType.Min:
											double dblMin = region.GetValue(0);
											for (int nSeries = 0; nSeries < nSeriesMax; ++nSeries)
											{
												double dblPrevious = dblMin;
												dblMin = Math.Min(dblMin, region.GetValue(nSeries));
												if (dblPrevious != dblMin)
													nWinner = nSeries;
											}
											break;
										case DravoTec.WinForms.Maps.WinnerSeriesType.Max:
											double dblMax = 0d;
											for (int nSeries = 0; nSeries < nSeriesMax; ++nSeries)
											{
												double dblPrevious = dblMax;
												dblMax = Math.Max(dblMax, region.GetValue(nSeries));
												if (dblPrevious != dblMax)
													nWinner = nSeries;
											}
											break;
									}
								}

								element.PointIndex = nRow;
								element.SetWinnerSeries(nWinner);
							}
						}

						if (forceRules || markRules)
						{
							dataConverted = false;
							element.RuleRanYet = true;
						}
					}
				}

				// Runs for every row, matched or not, so each label gets its display text.
				SyncLabelAt(nRow);
			}

			// The second store is committed once, after all rows, and only if it was filled in
			// this call.
			if (bDataFilled && dataEx != null)
				dataEx.CommitChanges();
		}

		#endregion function UpdateMapData

		#region function SyncLabelAt

		/// <summary>
		/// In dual mode the raw label is cached before it is swapped for display text, so lookups
		/// through labelsCache still find the element.
		/// </summary>
		private void SyncLabelAt(int n)
		{
			if (mapData.DualData)
				labelsCache[n] = Labels[n];

			if (((IMapState)labelLinks).HasDisplayText)
				Labels[n] = labelLinks.LookupDisplayText(Labels[n]);
		}

		#endregion function SyncLabelAt

		#region function TryConvertData

		internal bool TryConvertData()
		{
			return ConvertDataAndCheck(false);
		}

		/// <summary>
		/// Returns false when inactive. Dirty label links with labels present take the full
		/// ConvertData path; otherwise UpdateMapData runs only when RefreshElementsAndLabels
		/// returns true. It marks rules when forced, when default attributes are dirty or when
		/// labels changed. labelsLoaded is set whenever the gallery is active.
		/// </summary>
		internal bool ConvertDataAndCheck(bool force)
		{
			if (!isActive)
				return false;

			bool _handled = false;
			if (labelLinks.IsDirty && Labels.Count > 0)
			{
				((IGalleryTypeEx)this).ConvertData(-1);
				labelsChanged = false;
				_handled = true;
			}
			else if (RefreshElementsAndLabels())
			{
				UpdateMapData(false, force || DefaultAttributes.isDirty || labelsChanged);
				labelsChanged = false;
				_handled = true;
			}

			labelsLoaded = true;
			return _handled;
		}

		#endregion function TryConvertData

		#region function PaintLabels

		/// <summary>
		/// Turns each labelled element's winner series and point into chart attributes and styles
		/// the element; an element without a winner or attributes gets ApplyElementAttributes
		/// instead.
		/// </summary>
		void PaintLabels(PaintMarkBase pbase)
		{
			int nPoints = map.Chart.Data.Points;

			// Same condition as in UpdateMapData, so the row count matches the second store filled
			// there.
			if (Labels.Count > 0 && (detailLevel < MaxDetailLevel || withinDrillDown))
				nPoints = ((IData)mapData.Data).Points;

			if (MaxDetailLevel > 0)
				elements.ProcessTopLevelElements();

			// Nothing cached yet reads the labels themselves, as ConvertData does.
			nPoints = Math.Min(nPoints, (labelLinks.IsDirty || labelsCache == null) ? Labels.Count : labelsCache.Length);

			for (int i = 0; i < nPoints && Labels.Count > 0; ++i)
			{
				string label = (!labelLinks.IsDirty && labelsCache != null) ? labelsCache[i] : Labels[i];

				int pos = elements.FindIndexByText(label, Culture);
				if (pos < 0)
					continue;

				MapElement element = elements[pos];
				if (element == null || !element.ShowRegion)
					continue;

				ApplyElementStyle(element);

				AttributesBase attribs = null;
				if (element.WinnerSeries != -1)
					attribs = ((IContainerX)map.Chart).GetAttributesBase(element.WinnerSeries, element.PointIndex, null);

				if (attribs == null)
				{
					ApplyElementAttributes(element);
				}
				else
				{
					// Bit 1 of the highlight mode turns on dimming; ApplyHighlight runs only when
					// DimOrHighlight returns false.
					if (((int)pbase.m_modeHighlight & 1) != 0)
					{
						pbase.m_attributesThis = attribs;
						if (!pbase.DimOrHighlight(element.WinnerSeries, element.PointIndex, false))
							pbase.m_highlightManager.ApplyHighlight(attribs);
					}

					MapElement parent = element;
					// Each ancestor takes the element's winner series and hides its text when it
					// is on another level and only this level is shown, or when parent levels are
					// hidden.
					while (parent.ParentIndex != -1)
					{
						parent = elements[parent.ParentIndex];
						parent.SetWinnerSeries(element.WinnerSeries);

						if ((parent.Level != DetailLevel && LabelStylesSettings.ShowThisLevelOnly) || LabelStylesSettings.DontShowParentLevels)
							parent.VisibleText = false;
					}

					StyleElement(element, attribs);
				}

				if (DefaultAttributes.isDirty && !element.RuleRanYet)
					element.RuleRanYet = true;
			}

			elements.ApplyRules();

			// Bit 64 of the scale flags sets attributesChanged, and user changes count as
			// unmodified after each paint.
			attributesChanged = ((int)pbase.m_scaleInfo.m_flags & 64) != 0;
			userChangesInfo.SetModified(false);
		}

		#endregion function PaintLabels

		#region function ApplyElementStyle

		/// <summary>
		/// Copies the user's text visibility and font onto the element's ancestors; does nothing at
		/// detail level zero or below, for a negative-level element, or when propagation is off.
		/// </summary>
		private void ApplyElementStyle(MapElement area)
		{
			if (detailLevel <= 0 || area.Level < 0 || !userChangesInfo.IsPropagationEnabled())
				return;

			MapElement a = area;
			while (a.Level >= 0 && a.ParentIndex != -1)
			{
				a = elements[a.ParentIndex];
				// An ancestor whose rule already ran keeps its own style, but the walk still goes
				// on above it.
				if (a.RuleRanYet)
					continue;

				if (!withinDrillDown)
				{
					if (a.Level == DetailLevel || !LabelStylesSettings.ShowThisLevelOnly)
					{
						if (a.VisibleText != userChangesInfo.GetTextVisible())
							a.VisibleText = userChangesInfo.GetTextVisible();
					}
				}

				// Only ancestors in Secondary font mode take the user's font.
				if (a.ElementFont == MapSelectionMode.Secondary && a.Font != userChangesInfo.GetFont())
					a.SetFont(userChangesInfo.GetFont());
			}
		}

		#endregion function ApplyElementStyle

		#endregion Internal members
	}
	#endregion
}
