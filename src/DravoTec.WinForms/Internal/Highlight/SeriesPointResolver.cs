/*
 * Decides, for one current selection, whether each chart item is emphasised, faded or left alone.
 * The caller first asks CanHighlight, which says whether an item kind can react and may write the
 * chosen series, point or axis into the item object it is given. GetState then classifies each
 * drawn item as Highlighted, Dimmed, Normal or Never. SeriesPointResolver matches by visible
 * series range and point index, PointAttributesResolver by point style object, AxisResolver by
 * axis, and AxisSectionResolver by section and value range. SeriesPointInfo, AxisValue and
 * AxisSectionTest are the item carriers passed in.
 */
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal.Highlight {
  /// <summary>
  /// Selects a whole series when point is -1, one point across all series when series is -1, or one
  /// point of one series; which HighlightType cases respond depends on these two values.
  /// </summary>
  public sealed class SeriesPointResolver : IHighlightResolver {
    /// <summary>
    /// Start of a half-open range of visible series positions, ending before seriesEnd; -1 when no series
    /// was chosen.
    /// </summary>
    private int firstSeries;
    private int pointIndex;
    private int seriesEnd;
    private Pane pane;
    private Chart chart;
    private Axis axisX;
    private Axis axisY;
    /// <summary>
    /// Whether the selection sits between two points; TestSeriesPoint uses it to widen matching for
    /// connected markers.
    /// </summary>
    private bool between;
    private bool connectedMarkers;
    /// <summary>
    /// Point index compared instead of pointIndex when the item has ForcePoint set.
    /// </summary>
    private int realPoint;

    public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers, int realPoint) {
      this.chart = chart;
      pointIndex = point;
      if (series != -1) {
        int visibleIndex, itemsCount;
        // Maps the series to its first visible position and item count, e.g. visibleIndex 3 and
        // itemsCount 2 give firstSeries 3 and seriesEnd 5, so positions 3 and 4 match.
        chart.GetSeriesPosition(series, out visibleIndex, out itemsCount);
        firstSeries = visibleIndex;
        seriesEnd = visibleIndex + itemsCount;
      } else {
        firstSeries = -1;
      }
      // Only for a whole-series selection are the series' axes stored, so GetState can leave them
      // Normal while dimming other axes.
      if (chart != null && point == -1) {
        SeriesAttributes seriesData = chart.Series[series];
        axisY = seriesData.AxisY;
        axisX = seriesData.AxisX;
      }
      this.pane = pane;
      between = inBetween;
      this.connectedMarkers = connectedMarkers;
      this.realPoint = realPoint;
    }

    /// <summary>
    /// realPoint defaults to the selected point itself.
    /// </summary>
    public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers)
      : this(chart, series, point, pane, inBetween, connectedMarkers, point) {
    }

    public SeriesPointResolver(Chart chart, int series, int point) : this(chart, series, point, null, false, false) {
    }

    /// <summary>
    /// Equality looks only at range start, point and between; pane, connected markers and realPoint do not
    /// take part.
    /// </summary>
    public override bool Equals(object obj) {
      SeriesPointResolver ip = obj as SeriesPointResolver;
      if (ip == null)
        return false;
      if (firstSeries != ip.firstSeries)
        return false;
      if (pointIndex != ip.pointIndex)
        return false;
      return between == ip.between;
    }

    public override int GetHashCode() { return base.GetHashCode(); }

    /// <summary>
    /// A state point of -2 matches every point. Otherwise the item point is compared with realPoint or
    /// pointIndex, and connected markers on both sides allow a neighbour match.
    /// </summary>
    private bool TestSeriesPoint(SeriesPointInfo state) {
      int p1 = state.Point, p2;
      if (p1 == -2)
        return true;
      if (state.ForcePoint) {
        p2 = realPoint;
      } else {
        p2 = pointIndex;
      }
      if (!connectedMarkers || !state.ConnectedMarkers)
        return p1 == p2;
      // With between set and p2 4, a plain item matches p1 4 or 5, while an in-between item
      // matches only 4.
      if (between) {
        if (state.InBetween)
          return p1 == p2;
        return p1 == p2 || p1 - 1 == p2;
      }
      // With between clear and p2 4, an in-between item matches p1 4 or 3.
      if (state.InBetween)
        return p1 == p2 || p1 == p2 - 1;
      return p1 == p2;
    }
    /// <summary>
    /// A state series of -2 matches all; otherwise the series must lie in firstSeries up to but not
    /// including seriesEnd.
    /// </summary>
    private bool TestSeries(SeriesPointInfo state) {
      int sr = state.Series;
      if (sr == -2) {
        return true;
      }
      if (sr < firstSeries) {
        return false;
      }
      return sr < seriesEnd;
    }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      bool toHighlight = false;
      int p2;
      SeriesPointInfo state = null;
      p2 = pointIndex;
      // Only these three kinds carry a SeriesPointInfo, and its ForcePoint flag swaps the compared
      // point to realPoint.
      if (itemType == HighlightType.Series || itemType == HighlightType.Point || itemType == HighlightType.SeriesPoint) {
        state = item as SeriesPointInfo;
        if (state.ForcePoint)
          p2 = realPoint;
      }
      switch (itemType) {
        // Reacts only to whole-series selections. Series in range are highlighted; others are
        // dimmed on the same pane or with no pane given, and left Normal on other panes.
        case HighlightType.Series:
          if (p2 != -1)
            return HighlightState.Normal;
          toHighlight = TestSeries(state);
          if (toHighlight)
            return HighlightState.Highlighted;
          if (pane == null || chart == null || chart.Series[state.Series].Pane == pane)
            return HighlightState.Dimmed;
          return HighlightState.Normal;
        // Point items react only when no series was chosen.
        case HighlightType.Point:
          if (firstSeries != -1)
            return HighlightState.Normal;
          return TestSeriesPoint(state)? HighlightState.Highlighted: HighlightState.Dimmed;
        // Applies the series test when a series was chosen and the point test when a point was
        // chosen; with no series chosen, items on another pane stay Normal.
        case HighlightType.SeriesPoint:
          toHighlight = true;
          if (firstSeries != -1) {
            toHighlight &= TestSeries(state);
          } else if (pane != null && chart.Series[state.Series].Pane != pane) {
            return HighlightState.Normal;
          }
          if (p2 != -1)
            toHighlight &= TestSeriesPoint(state);
          return toHighlight? HighlightState.Highlighted: HighlightState.Dimmed;
        // Axes react only to a whole-series selection: the series' own axes stay Normal, other
        // axes on the same pane are dimmed.
        case HighlightType.Axis:
        case HighlightType.AxisValue:
        {
          if (p2 != -1 || firstSeries == -1)
            return HighlightState.Normal;
          AxisValue axisValue = (AxisValue)item;
          if (axisValue.Axis == axisY || axisValue.Axis == axisX)
            return HighlightState.Normal;
          if (pane == null || pane == axisValue.Axis.GetPane())
            return HighlightState.Dimmed;
          return HighlightState.Normal;
        }
        case HighlightType.AxisSectionText:
          return HighlightState.Normal;
        case HighlightType.Attributes:
          return HighlightState.Normal;
        // A section tied to a series (0 or above) is compared with firstSeries alone; -3 leaves it
        // Normal and any other negative value dims it.
        case HighlightType.AxisSection:
		{
		  AxisSection asc = ((AxisSectionTest)item).Section;
		  if (asc.Series >= 0)
			return firstSeries != asc.Series? HighlightState.Dimmed: HighlightState.Highlighted;
		  if (asc.Series == -3)
			return HighlightState.Normal;
		  return HighlightState.Dimmed;
		}
        // Custom grid lines follow the same series rule as axis sections, read from their
        // Highlight settings.
        case HighlightType.CustomGridLine:
		{
		  CustomGridLine cgl = (CustomGridLine) item;
		  if (cgl.Highlight.Series >= 0)
			return firstSeries != cgl.Highlight.Series? HighlightState.Dimmed: HighlightState.Highlighted;
		  if (cgl.Highlight.Series == -3)
			return HighlightState.Normal;
		  return HighlightState.Dimmed;
		}
        default:
          return HighlightState.Normal;
      }
    }

    /// <summary>
    /// Also writes the selected series and point into the passed SeriesPointInfo, so the caller
    /// learns what to test; the valid combinations mirror the ones GetState reacts to.
    /// </summary>
    Highlightable IHighlightResolver.CanHighlight(HighlightType typeItem, object item) {
      SeriesPointInfo state = null;
      int p2 = pointIndex;
      if (typeItem == HighlightType.Series || typeItem == HighlightType.Point || typeItem == HighlightType.SeriesPoint) {
        state = item as SeriesPointInfo;
        if (state.ForcePoint)
          p2 = realPoint;
      }
      switch (typeItem) {
      case HighlightType.Series:
        if (firstSeries == -1 || p2 != -1)
          return Highlightable.No;
        state.Series = firstSeries;
        return Highlightable.Yes;
      case HighlightType.Point:
        if (p2 == -1 || firstSeries != -1)
          return Highlightable.No;
        state.Point = p2;
        return Highlightable.Yes;
      case HighlightType.SeriesPoint:
        if (p2 == -1 || firstSeries == -1)
          return Highlightable.No;
        state.Point = p2;
        state.Series = firstSeries;
        return Highlightable.Yes;
      case HighlightType.Axis:
        if (p2 != -1 || firstSeries == -1)
          return Highlightable.No;
        // Axis highlighting is reported as both Yes and Unknown.
        return Highlightable.Yes|Highlightable.Unknown;
      }
      return Highlightable.No;
    }

    bool IHighlightResolver.OnKey(bool down, KeyEventArgs ka) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      // The event carries the inverse of between.
      return new HighlightingEventArgs(new PointHitElement(chart, firstSeries, pointIndex, !between, connectedMarkers));
    }
  }

  /// <summary>
  /// Highlights every point whose style object is the same reference as the selected
  /// PointAttributes.
  /// </summary>
  public sealed class PointAttributesResolver : IHighlightResolver {
    private PointAttributes attributes;
    private Chart chart;

    public PointAttributesResolver(Chart chart, PointAttributes attributes) {
      this.chart = chart;
      this.attributes = attributes;
    }

    public override bool Equals(object obj) {
      PointAttributesResolver p = obj as PointAttributesResolver;
      if (p == null)
        return false;
      return attributes == p.attributes;
    }

    public override int GetHashCode() { return base.GetHashCode(); }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      PointAttributes att = null;
      SeriesPointInfo state =null;
      switch (itemType) {
        case HighlightType.Series:
          // Series are never highlighted by a point style selection.
          return HighlightState.Never;
        case HighlightType.Point:
          return HighlightState.Normal;
        case HighlightType.SeriesPoint:
          state = (SeriesPointInfo)item;
          // Negative series or point indices leave the item Normal instead of looking up a style.
          if (state.Series < 0 || state.Point < 0)
            return HighlightState.Normal;
          // The style found for this series and point is compared by reference with the selected
          // one.
          att = chart.Points.Find(state.Series, state.Point);
          break;
        case HighlightType.Attributes:
          att = (PointAttributes)item;
          break;
        default:
          return HighlightState.Normal;
      }
      if (att == attributes)
        return HighlightState.Highlighted;
      return HighlightState.Dimmed;
    }

    Highlightable IHighlightResolver.CanHighlight(HighlightType typeItem, object item) {
      switch (typeItem) {
        case HighlightType.SeriesPoint:
          return Highlightable.Yes|Highlightable.Unknown;
        case HighlightType.Attributes:
          return Highlightable.Yes;
      }
      return Highlightable.No;
    }

    bool IHighlightResolver.OnKey(bool down, KeyEventArgs ka) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      return new HighlightingEventArgs(attributes);
    }
  }

  /// <summary>
  /// Item carrier the chart fills before GetState; CanHighlight may overwrite Series and Point.
  /// </summary>
  public sealed class SeriesPointInfo {
    private int series;
    private int point;
    private bool inBetween;
    private bool connectedMarkers;
    private bool forcePoint;

    public SeriesPointInfo() {
    }

    public int Series {
      get { return series; }
      set { series = value; }
    }

    public int Point {
      get { return point; }
      set { point = value; }
    }

    public bool InBetween {
      get { return inBetween; }
      set { inBetween = value; }
    }

    public bool ConnectedMarkers {
      get { return connectedMarkers; }
      set { connectedMarkers = value; }
    }

    public bool ForcePoint {
      get { return forcePoint; }
      set { forcePoint = value; }
    }
  }

  /// <summary>
  /// Highlights one axis, dims other axes of the same orientation and leaves the other orientation
  /// Normal.
  /// </summary>
  public class AxisResolver : IHighlightResolver {
    private Axis axis;

    public AxisResolver(Axis axis) {
      this.axis = axis;
    }

    public override bool Equals(object obj) {
      AxisResolver r = obj as AxisResolver;
      if (r == null)
        return false;
      return axis == r.axis;
    }

    public override int GetHashCode() { return base.GetHashCode(); }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      AxisValue state;
      if (itemType != HighlightType.Axis)
        return HighlightState.Normal;
      state = (AxisValue) item;
      // The object cast forces a reference comparison of the two axes.
      if (state.Axis == axis)
        return HighlightState.Highlighted;
      if (state.Axis.IsY() != axis.IsY())
        return HighlightState.Normal;
      return HighlightState.Dimmed;
    }

    Highlightable IHighlightResolver.CanHighlight(HighlightType typeItem, object item) {
      if (typeItem == HighlightType.Axis) {
        AxisValue state = (AxisValue) item;
        // Writes the selected axis into the item so the caller knows which axis to test.
        state.Axis = axis;
        return Highlightable.Yes;
      }
      return Highlightable.No;
    }

    bool IHighlightResolver.OnKey(bool down, KeyEventArgs ka) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      return new HighlightingEventArgs(axis);
    }
  }

  /// <summary>
  /// With the single-argument constructor, Value stays 0.
  /// </summary>
  public sealed class AxisValue {
    private Axis axis;
    private double dataValue;

    public AxisValue(Axis axis, double value) {
      this.axis = axis;
      this.dataValue = value;
    }

    public AxisValue(Axis axis) {
      this.axis = axis;
    }

    public Axis Axis {
      get { return axis; }
      set { axis = value; }
    }

    public double Value {
      get { return dataValue; }
      set { dataValue = value; }
    }
  }

  /// <summary>
  /// Highlights one axis section and data values inside its range; the base is built with threshold
  /// 0, GreaterThan and false.
  /// </summary>
  public class AxisSectionResolver : AxisValueResolver {
    /// <summary>
    /// Bounds are copied when the resolver is built, so later changes to the section do not move
    /// them.
    /// </summary>
    private double from, to;
    private AxisSection section;

    public override bool Equals(object obj) {
      AxisSectionResolver r = obj as AxisSectionResolver;
      return r != null && r.section == section;
    }

    /// <summary>
    /// The hash comes from the section, the same object Equals compares.
    /// </summary>
    public override int GetHashCode() { return section.GetHashCode(); }

    public AxisSectionResolver(Chart chart, Axis axis, AxisSection section) : base(chart, axis, 0, HighlightCondition.GreaterThan, false) {
      from = section.From;
      to = section.To;
      this.section = section;
    }

    /// <summary>
    /// The range is inclusive at both ends: with from 10 and to 20, values 10 and 20 are
    /// highlighted, 9.9 and 20.1 dimmed.
    /// </summary>
    protected override HighlightState CheckDataValue(double value) {
      bool state;
      if (value<from)
        state = false;
      else
        state = value <= to;
      // While shiftPressed is set, the result is inverted, so values outside the range are
      // highlighted.
      if (shiftPressed)
        state = !state;
      
      if (state)
        return HighlightState.Highlighted;
      return HighlightState.Dimmed;
    }

    /// <summary>
    /// Section shapes and their text match by section reference, and every axis is dimmed; all
    /// other kinds fall through to the base resolver.
    /// </summary>
    public override HighlightState GetState(HighlightType itemType, object item) {
      switch (itemType) {
      case HighlightType.AxisSection:
      case HighlightType.AxisSectionText:
        AxisSectionTest test = (AxisSectionTest)item;
        if (test.Section == section)
          return HighlightState.Highlighted;
        return HighlightState.Dimmed;
      case HighlightType.Axis:
        return HighlightState.Dimmed;
      }
      return base.GetState (itemType, item);
    }
  }

  /// <summary>
  /// Item carrier pairing a section with its axis, passed to GetState for section shapes and their
  /// text.
  /// </summary>
  public sealed class AxisSectionTest {
    private Axis axis;
    private AxisSection section;

    public AxisSectionTest(Axis axis, AxisSection section) {
      this.axis = axis;
      this.section = section;
    }

    public AxisSection Section {
      get { return section; }
    }
    
    public Axis Axis {
      get { return axis; }
    }
  }
}
