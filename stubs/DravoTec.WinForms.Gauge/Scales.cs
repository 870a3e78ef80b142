// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: scales and indicators.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using DravoTec.WinForms.Gauge.Designer;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Gauge.Internal;
using DravoTec.WinForms.Gauge.Primitives;

namespace DravoTec.WinForms.Gauge
{
	/// <summary>
	/// A scale: a value range drawn along a bar with tickmarks, labels and the indicators that
	/// show values on it.
	/// </summary>
	public abstract class Scale : Range, IHitTestTarget
	{
		private readonly IndicatorCollection indicators;
		private readonly TickmarkSet tickmarks;
		private readonly ScaleBar bar;
		private readonly StripCollection strips;
		private readonly SectionCollection sections;
		private Hashtable customLabels = new Hashtable();
		private float thickness = 0.05f;
		private bool main;
		private bool visible = true;

		protected Scale()
		{
			indicators = new IndicatorCollection(this);
			tickmarks = new TickmarkSet();
			tickmarks.Owner = this;
			bar = new ScaleBar();
			bar.Owner = this;
			strips = new StripCollection(this);
			sections = new SectionCollection(this);
		}

		[Editor("DravoTec.Designer.Gauge.IndicatorCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IndicatorCollection Indicators { get { return indicators; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TickmarkSet Tickmarks { get { return tickmarks; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ScaleBar Bar { get { return bar; } }

		[Editor("DravoTec.Designer.Gauge.StripCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public StripCollection Strips { get { return strips; } }

		[Editor("DravoTec.Designer.Gauge.RangeCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SectionCollection Sections { get { return sections; } }

		/// <summary>Texts shown instead of the numbers at given values (value to text).</summary>
		[Editor("DravoTec.Designer.Gauge.CustomLabelsEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public Hashtable CustomLabels
		{
			get { return customLabels; }
			set { customLabels = value ?? new Hashtable(); Changed(); }
		}

		/// <summary>Width of the bar, as a fraction of the radius (radial) or of the gauge (linear).</summary>
		public float Thickness { get { return thickness; } set { thickness = value; Changed(); } }

		/// <summary>True for the scale whose first indicator shows the gauge's MainValue.</summary>
		public bool Main { get { return main; } set { main = value; Changed(); } }

		public bool Visible { get { return visible; } set { visible = value; Changed(); } }

		string IHitTestTarget.DisplayedToolTip
		{
			get { return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", Min, Max); }
		}

		/// <summary>The text of the label at a value: a custom label if one is set, else the number.</summary>
		internal string LabelText(double value)
		{
			foreach (DictionaryEntry entry in customLabels)
			{
				try
				{
					if (Convert.ToDouble(entry.Key, CultureInfo.InvariantCulture) == value)
						return Convert.ToString(entry.Value, CultureInfo.CurrentCulture);
				}
				catch (FormatException)
				{
				}
				catch (InvalidCastException)
				{
				}
			}
			return value.ToString("0.##", CultureInfo.CurrentCulture);
		}
	}

	public class RadialScale : Scale
	{
		private float radius = 0.75f;
		private float startAngle = 135f;
		private float sweepAngle = 270f;
		private PointF pivot = PointF.Empty;
		private readonly RadialCap cap;

		public RadialScale()
		{
			cap = new RadialCap();
			cap.Owner = this;
		}

		/// <summary>Radius of the bar as a fraction of the gauge's radius.</summary>
		public float Radius { get { return radius; } set { radius = value; Changed(); } }

		/// <summary>Angle of Min in degrees, clockwise from three o'clock.</summary>
		[Editor("DravoTec.Designer.Gauge.RadialScaleStartAngleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public float StartAngle { get { return startAngle; } set { startAngle = value; Changed(); } }

		/// <summary>Angle from Min to Max in degrees; negative runs anticlockwise.</summary>
		[Editor("DravoTec.Designer.Gauge.RadialScaleSweepAngleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public float SweepAngle { get { return sweepAngle; } set { sweepAngle = value; Changed(); } }

		/// <summary>Centre of the scale, offset from the gauge's centre in gauge radii.</summary>
		public PointF Pivot { get { return pivot; } set { pivot = value; Changed(); } }

		[Browsable(false)]
		public GfxPointF SerializablePivot { get { return pivot; } set { pivot = value; Changed(); } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RadialCap Cap { get { return cap; } }

		internal float AngleOf(double value)
		{
			return startAngle + sweepAngle * Fraction(value);
		}
	}

	public class LinearScale : Scale
	{
		private readonly ElementLayout layout;
		private float size = 0.8f;
		private float fillerVolume = 1f;

		public LinearScale()
		{
			layout = new ElementLayout();
			layout.Owner = this;
			Thickness = 0.08f;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementLayout Layout { get { return layout; } }

		/// <summary>Length of the scale as a fraction of the gauge's length.</summary>
		public float Size { get { return size; } set { size = value; Changed(); } }

		/// <summary>Share of the bar's thickness that a filler covers.</summary>
		public float FillerVolume { get { return fillerVolume; } set { fillerVolume = value; Changed(); } }
	}

	[Editor("DravoTec.Designer.Gauge.ElementItemCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
	public class RadialScaleCollection : ElementCollection<RadialScale>
	{
		internal RadialScaleCollection(object owner) : base(owner) { }
	}

	[Editor("DravoTec.Designer.Gauge.ElementItemCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
	public class LinearScaleCollection : ElementCollection<LinearScale>
	{
		internal LinearScaleCollection(object owner) : base(owner) { }
	}

	/// <summary>Something that shows a value on a scale: needle, marker or filler.</summary>
	public abstract class Indicator : GaugeElement, IHitTestTarget
	{
		private double value;
		private string toolTip = string.Empty;
		private Color color = Color.Empty;

		[Editor("DravoTec.Designer.Gauge.DataBoundValueEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public double Value
		{
			get { return value; }
			set { this.value = value; Changed(); }
		}

		/// <summary>Tool-tip text; %v stands for the value.</summary>
		[Editor("DravoTec.Designer.Gauge.ToolTipEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public string ToolTip
		{
			get { return toolTip; }
			set { toolTip = value ?? string.Empty; }
		}

		public Color Color { get { return color; } set { color = value; Changed(); } }

		[Browsable(false)]
		public string DisplayedToolTip
		{
			get { return Macros.Evaluate(toolTip, this); }
		}

		internal Scale OwnerScale { get { return Owner as Scale; } }
	}

	public class Needle : Indicator
	{
		private float size = 0.8f;
		private NeedleStyle style = new NeedleStyle("Needle05");

		public float Size { get { return size; } set { size = value; Changed(); } }

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public NeedleStyle Style { get { return style; } set { style = value; Changed(); } }
	}

	public class Marker : Indicator
	{
		private float size = 5f;
		private MarkerStyle style = new MarkerStyle("Marker05");

		public float Size { get { return size; } set { size = value; Changed(); } }

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public MarkerStyle Style { get { return style; } set { style = value; Changed(); } }
	}

	public class Filler : Indicator
	{
		private FillerStyle style;
		private double origin = double.NaN;

		public Filler() : this(new FillerStyle("Filler01"))
		{
		}

		public Filler(FillerStyle style)
		{
			this.style = style;
		}

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public FillerStyle Style { get { return style; } set { style = value; Changed(); } }

		/// <summary>Value the filler starts from; NaN starts it at the scale's Min.</summary>
		public double Origin { get { return origin; } set { origin = value; Changed(); } }
	}

	public class IndicatorCollection : ElementCollection<Indicator>
	{
		internal IndicatorCollection(object owner) : base(owner) { }
	}

	/// <summary>Expands the macros of tool-tip texts: %v value, %n minimum, %x maximum.</summary>
	internal static class Macros
	{
		internal static string Evaluate(string text, object context)
		{
			if (string.IsNullOrEmpty(text))
				return text ?? string.Empty;
			string value = string.Empty, min = string.Empty, max = string.Empty;
			Indicator indicator = context as Indicator;
			Scale scale = indicator != null ? indicator.OwnerScale : context as Scale;
			if (indicator != null)
				value = indicator.Value.ToString("0.##", CultureInfo.CurrentCulture);
			else if (context is DigitalPanel)
				value = ((DigitalPanel)context).FormattedValue;
			else if (context is Gauge)
				value = ((Gauge)context).PrimaryValue.ToString("0.##", CultureInfo.CurrentCulture);
			if (scale != null)
			{
				min = scale.Min.ToString("0.##", CultureInfo.CurrentCulture);
				max = scale.Max.ToString("0.##", CultureInfo.CurrentCulture);
			}
			return text.Replace("%v", value).Replace("%n", min).Replace("%x", max);
		}
	}
}
