// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: the parts of a gauge (ranges,
// scales, tickmarks, indicators, images, titles) and their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.WinForms.Gauge.Designer;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Gauge.Internal;
using DravoTec.WinForms.Gauge.Primitives;

namespace DravoTec.WinForms.Gauge
{
	/// <summary>
	/// Base of every part of a gauge: it knows its owner, so the design-time services of the gauge
	/// that holds it can be reached from it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class GaugeElement : IGaugeServiceProviderContainer
	{
		private object owner;

		[Browsable(false)]
		internal object Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>The gauge control this part is drawn on, or null while it is not attached.</summary>
		[Browsable(false)]
		internal BaseGauge OwnerGauge
		{
			get { return GaugeTree.FindGauge(owner); }
		}

		internal void Changed()
		{
			BaseGauge gauge = OwnerGauge;
			if (gauge != null)
				gauge.Invalidate();
		}

		object IGaugeServiceProviderContainer.GetProvider()
		{
			BaseGauge gauge = OwnerGauge;
			return gauge == null ? null : gauge.Services;
		}
	}

	internal static class GaugeTree
	{
		internal static BaseGauge FindGauge(object node)
		{
			for (int depth = 0; node != null && depth < 32; depth++)
			{
				BaseGauge gauge = node as BaseGauge;
				if (gauge != null)
				{
					// an inner gauge belongs to the control that shows it
					return gauge.HostGauge ?? gauge;
				}
				GaugeElement element = node as GaugeElement;
				if (element != null)
				{
					node = element.Owner;
					continue;
				}
				InnerBaseGauge inner = node as InnerBaseGauge;
				if (inner != null)
				{
					node = inner.Owner;
					continue;
				}
				return null;
			}
			return null;
		}
	}

	/// <summary>
	/// A list of gauge parts that hands each added part its owner and redraws the gauge when it
	/// changes.
	/// </summary>
	public class ElementCollection<T> : Collection<T> where T : class
	{
		private readonly object owner;

		internal ElementCollection(object owner)
		{
			this.owner = owner;
		}

		internal object Owner { get { return owner; } }

		public void AddRange(T[] items)
		{
			foreach (T item in items)
				Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			Attach(item);
			base.InsertItem(index, item);
			Changed();
		}

		protected override void SetItem(int index, T item)
		{
			Attach(item);
			base.SetItem(index, item);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Changed();
		}

		private void Attach(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			GaugeElement element = item as GaugeElement;
			if (element != null)
				element.Owner = owner;
			InnerBaseGauge inner = item as InnerBaseGauge;
			if (inner != null)
				inner.Owner = owner;
		}

		private void Changed()
		{
			BaseGauge gauge = GaugeTree.FindGauge(owner);
			if (gauge != null)
				gauge.Invalidate();
		}
	}

	/// <summary>A value range: the base of scales, strips and sections.</summary>
	public abstract class Range : GaugeElement
	{
		private double min;
		private double max = 100;

		[Bindable(true), Editor("DravoTec.Designer.Gauge.DataBoundPropertyEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public double Min
		{
			get { return min; }
			set { min = value; Changed(); }
		}

		[Bindable(true), Editor("DravoTec.Designer.Gauge.DataBoundPropertyEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public double Max
		{
			get { return max; }
			set { max = value; Changed(); }
		}

		public bool ShouldSerializeMin()
		{
			return min != 0;
		}

		public bool ShouldSerializeMax()
		{
			return max != 100;
		}

		/// <summary>Where a value lies between Min and Max, clamped to 0..1.</summary>
		internal float Fraction(double value)
		{
			if (max == min)
				return 0f;
			double f = (value - min) / (max - min);
			return (float)Math.Max(0.0, Math.Min(1.0, f));
		}
	}

	/// <summary>A coloured band of a scale.</summary>
	public class Strip : Range
	{
		private Color color = Color.FromArgb(120, Color.Orange);
		private float thickness = 0.05f;
		private float radius = 1f;

		public Color Color { get { return color; } set { color = value; Changed(); } }

		/// <summary>Width of the band, as a fraction of the scale radius or length.</summary>
		public float Thickness { get { return thickness; } set { thickness = value; Changed(); } }

		/// <summary>Distance of the band from the scale's centre, as a fraction of its radius.</summary>
		public float Radius { get { return radius; } set { radius = value; Changed(); } }
	}

	/// <summary>A section of a scale drawn in its own colour.</summary>
	public class Section : Range
	{
		private Color color = Color.FromArgb(90, Color.Red);

		public Color Color { get { return color; } set { color = value; Changed(); } }
	}

	public class StripCollection : ElementCollection<Strip>
	{
		internal StripCollection(object owner) : base(owner) { }
	}

	public class SectionCollection : ElementCollection<Section>
	{
		internal SectionCollection(object owner) : base(owner) { }
	}

	/// <summary>One kind of tickmark of a scale (major, medium or minor) with its label.</summary>
	public class Tickmark : GaugeElement
	{
		private TickmarkStyle style = new TickmarkStyle("Tickmark01_1");
		private Position position = Position.Inside;
		private float positionCustom;
		private float size = 1f;
		private bool visible = true;
		private readonly TickmarkLabel label;
		private readonly int count;

		internal Tickmark(int count, bool labelVisible)
		{
			this.count = count;
			label = new TickmarkLabel(labelVisible);
			label.Owner = this;
		}

		/// <summary>Number of intervals this kind divides the scale (or each interval above it) into.</summary>
		internal int Count { get { return count; } }

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public TickmarkStyle Style { get { return style; } set { style = value; Changed(); } }
		public Position Position { get { return position; } set { position = value; Changed(); } }
		public float PositionCustom { get { return positionCustom; } set { positionCustom = value; Changed(); } }
		public float Size { get { return size; } set { size = value; Changed(); } }
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TickmarkLabel Label { get { return label; } }
	}

	/// <summary>The value text beside a tickmark.</summary>
	public class TickmarkLabel : GaugeElement
	{
		private Position position = Position.Inside;
		private float positionCustom;
		private bool visible;

		internal TickmarkLabel(bool visible)
		{
			this.visible = visible;
		}

		public Position Position { get { return position; } set { position = value; Changed(); } }
		public float PositionCustom { get { return positionCustom; } set { positionCustom = value; Changed(); } }
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }
	}

	/// <summary>An image drawn on the gauge.</summary>
	[Editor("DravoTec.Designer.Gauge.BaseImageEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
	public abstract class BaseImage : GaugeElement, IHitTestTarget
	{
		private AnnotationVerticalPosition verticalPosition = AnnotationVerticalPosition.Inside;
		private bool visible = true;
		private float angle;
		private SizeF size = new SizeF(0.2f, 0.2f);
		private readonly ElementLayout layout;

		protected BaseImage()
		{
			layout = new ElementLayout();
			layout.Owner = this;
		}

		public AnnotationVerticalPosition VerticalPosition { get { return verticalPosition; } set { verticalPosition = value; Changed(); } }
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }

		[Editor("DravoTec.Designer.Gauge.AnnotationAngleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public float Angle { get { return angle; } set { angle = value; Changed(); } }

		/// <summary>Size as fractions of the gauge's width and height.</summary>
		public SizeF Size { get { return size; } set { size = value; Changed(); } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementLayout Layout { get { return layout; } }

		string IHitTestTarget.DisplayedToolTip { get { return GetType().Name; } }

		internal abstract Image GetImage();
	}

	public class BitmapImage : BaseImage
	{
		private Image image;
		private PictureBoxSizeMode sizeMode = PictureBoxSizeMode.Zoom;

		[Editor("DravoTec.Designer.Gauge.ImageEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public Image Image { get { return image; } set { image = value; Changed(); } }

		public PictureBoxSizeMode SizeMode { get { return sizeMode; } set { sizeMode = value; Changed(); } }

		internal override Image GetImage()
		{
			return image;
		}
	}

	/// <summary>An image given as drawing data (any image stream GDI+ can read).</summary>
	public class VectorImage : BaseImage
	{
		private byte[] data;
		private Image cache;

		[Editor("DravoTec.Designer.Gauge.ImageEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public byte[] Data
		{
			get { return data; }
			set { data = value; cache = null; Changed(); }
		}

		internal override Image GetImage()
		{
			if (cache == null && data != null && data.Length > 0)
			{
				try
				{
					cache = Image.FromStream(new System.IO.MemoryStream(data));
				}
				catch (ArgumentException)
				{
					cache = null;
				}
			}
			return cache;
		}
	}

	public class ImageCollection : ElementCollection<BaseImage>
	{
		internal ImageCollection(object owner) : base(owner) { }
	}

	/// <summary>A text drawn on the gauge.</summary>
	public class Title : GaugeElement, IHitTestTarget
	{
		private string text = "Title";
		private PointF location = new PointF(0.5f, 0.15f);
		private Color color = Color.Empty;
		private string toolTip = string.Empty;

		public string Text { get { return text; } set { text = value; Changed(); } }

		[Editor("DravoTec.Designer.Gauge.LocationEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public PointF Location { get { return location; } set { location = value; Changed(); } }

		public Color Color { get { return color; } set { color = value; Changed(); } }

		public string ToolTip { get { return toolTip; } set { toolTip = value; } }

		string IHitTestTarget.DisplayedToolTip { get { return string.IsNullOrEmpty(toolTip) ? text : toolTip; } }
	}

	[Editor("DravoTec.Designer.Gauge.TitleCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
	public class TitleCollection : ElementCollection<Title>
	{
		internal TitleCollection(object owner) : base(owner) { }
	}
}

namespace DravoTec.WinForms.Gauge.Primitives
{
	/// <summary>Placement of a scale or an image: anchor point, alignment and what it is relative to.</summary>
	public class ElementLayout : GaugeElement
	{
		private ContentAlignment alignment = ContentAlignment.MiddleCenter;
		private PointF anchorPoint = new PointF(0.5f, 0.5f);
		private LayoutTarget target = LayoutTarget.Container;

		public ContentAlignment Alignment { get { return alignment; } set { alignment = value; Changed(); } }

		[Editor("DravoTec.Designer.Gauge.LocationEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public PointF AnchorPoint { get { return anchorPoint; } set { anchorPoint = value; Changed(); } }

		[Browsable(false)]
		public GfxPointF SerializableAnchorPoint
		{
			get { return anchorPoint; }
			set { anchorPoint = value; Changed(); }
		}

		public LayoutTarget Target { get { return target; } set { target = value; Changed(); } }
	}

	/// <summary>The border line of a scale bar.</summary>
	public class BarBorder : GaugeElement
	{
		private float thickness = 1f;
		private bool visible = true;

		public float Thickness { get { return thickness; } set { thickness = value; Changed(); } }
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }
	}

	/// <summary>The bar a scale is drawn along.</summary>
	public class ScaleBar : GaugeElement
	{
		private bool visible = true;
		private readonly BarBorder border;

		internal ScaleBar()
		{
			border = new BarBorder();
			border.Owner = this;
		}

		public bool Visible { get { return visible; } set { visible = value; Changed(); } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BarBorder Border { get { return border; } }
	}

	/// <summary>The cap over the pivot of a radial scale.</summary>
	public class RadialCap : GaugeElement
	{
		private float size = 0.1f;
		private RadialCapStyle style = new RadialCapStyle("Cap06");
		private bool visible = true;

		public float Size { get { return size; } set { size = value; Changed(); } }
		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public RadialCapStyle Style { get { return style; } set { style = value; Changed(); } }
		public bool Visible { get { return visible; } set { visible = value; Changed(); } }
	}

	/// <summary>Major, medium and minor tickmarks of a scale.</summary>
	public class TickmarkSet : GaugeElement
	{
		private readonly Tickmark major;
		private readonly Tickmark medium;
		private readonly Tickmark minor;
		private bool visible = true;

		internal TickmarkSet()
		{
			major = new Tickmark(10, true);
			medium = new Tickmark(2, false);
			minor = new Tickmark(5, false);
			major.Owner = this;
			medium.Owner = this;
			minor.Owner = this;
			minor.Size = 0.5f;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Tickmark Major { get { return major; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Tickmark Medium { get { return medium; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Tickmark Minor { get { return minor; } }

		public bool Visible { get { return visible; } set { visible = value; Changed(); } }
	}
}
