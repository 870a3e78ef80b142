// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: the gauge controls (radial,
// linear, digital) and the inner gauges drawn inside them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Gauge.Designer;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Gauge.Primitives;
using SysaVo.DravoTec.Base;

namespace DravoTec.WinForms.Gauge
{
	/// <summary>
	/// Base of the gauge controls: face colour, palette, font, images, titles and inner gauges,
	/// painting, hit testing, image export and saving/loading of the gauge.
	/// </summary>
	[Designer("DravoTec.Designer.Gauge.WinFormsGaugeControlDesigner, DravoTec.Designer.Gauge", typeof(IDesigner))]
	[ToolboxItem(true)]
	public abstract class BaseGauge : Control, IGaugeServiceProviderContainer, IPersistBaseFactory
	{
		private static string licenseString;

		private Palette palette = new Palette("Default");
		private GaugeFont font = new GaugeFont(FontFamily.GenericSansSerif, GaugeFontSize.Medium, FontStyle.Regular);
		private readonly ImageCollection images;
		private readonly TitleCollection titles;
		private readonly InnerGaugeCollection innerGauges;
		private GaugeServices services;
		private BaseGauge hostGauge;
		private string callbackService;
		private CustomPaintEventHandler prePaint;
		private CustomPaintEventHandler postPaint;

		protected BaseGauge()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			images = new ImageCollection(this);
			titles = new TitleCollection(this);
			innerGauges = new InnerGaugeCollection(this);
			base.BackColor = Color.White;
			Size = new Size(200, 200);
		}

		/// <summary>
		/// Keeps the licence string that the application passes. The stand-in checks nothing with
		/// it and unlocks nothing by it.
		/// </summary>
		public static void SetLicenseString(string license)
		{
			licenseString = license;
		}

		internal static string LicenseString { get { return licenseString; } }

		[TypeConverter(typeof(PaletteConverter))]
		public Palette Palette
		{
			get { return palette; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				palette = value;
				Invalidate();
			}
		}

		public new GaugeFont Font
		{
			get { return font; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				font = value;
				Invalidate();
			}
		}

		[Editor("DravoTec.Designer.Gauge.ImageCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageCollection Images { get { return images; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitleCollection Titles { get { return titles; } }

		[Editor("DravoTec.Designer.Gauge.InnerGaugeCollectionEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public InnerGaugeCollection InnerGauges { get { return innerGauges; } }

		/// <summary>Name of the component of the form that serves the gauge's callbacks.</summary>
		[Editor("DravoTec.Designer.Gauge.CallbackServiceEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string CallbackService
		{
			get { return callbackService; }
			set { callbackService = value; }
		}

		/// <summary>Raised before the gauge draws itself.</summary>
		public event CustomPaintEventHandler PrePaint
		{
			add { prePaint += value; }
			remove { prePaint -= value; }
		}

		/// <summary>Raised after the gauge has drawn itself.</summary>
		public event CustomPaintEventHandler PostPaint
		{
			add { postPaint += value; }
			remove { postPaint -= value; }
		}

		/// <summary>The design-time services of this gauge.</summary>
		[Browsable(false)]
		internal GaugeServices Services
		{
			get
			{
				if (services == null)
					services = new GaugeServices(this);
				return services;
			}
		}

		/// <summary>The gauge this one is drawn inside when it is an inner gauge.</summary>
		internal BaseGauge HostGauge
		{
			get { return hostGauge; }
			set { hostGauge = value; }
		}

		object IGaugeServiceProviderContainer.GetProvider()
		{
			return GaugeTree.FindGauge(this).Services;
		}

		/// <summary>The value the gauge shows first (its main indicator's value or the panel's value).</summary>
		internal abstract double PrimaryValue { get; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Render(e.Graphics, ClientRectangle);
		}

		/// <summary>Draws the whole gauge into the given rectangle.</summary>
		internal void Render(Graphics g, Rectangle bounds)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			System.Drawing.Drawing2D.GraphicsState state = g.Save();
			try
			{
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				if (prePaint != null)
					prePaint(this, new CustomPaintEventArgs(g, bounds.Width, bounds.Height));
				GaugePainter.Paint(this, g, bounds);
				foreach (InnerBaseGauge inner in innerGauges)
				{
					if (inner.Visible)
						inner.Gauge.Render(g, inner.GetBounds(bounds));
				}
				if (postPaint != null)
					postPaint(this, new CustomPaintEventArgs(g, bounds.Width, bounds.Height));
			}
			finally
			{
				g.Restore(state);
			}
		}

		/// <summary>Draws the gauge at the given size into a new bitmap.</summary>
		internal Bitmap RenderBitmap(Size size)
		{
			Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				if (BackColor.A < 255)
					g.Clear(Color.Transparent);
				Render(g, new Rectangle(Point.Empty, bitmap.Size));
			}
			return bitmap;
		}

		/// <summary>Saves a picture of the gauge, at its current size, in the given image format.</summary>
		public void Export(ImageFormat format, Stream stream)
		{
			using (Bitmap bitmap = RenderBitmap(Size))
				bitmap.Save(stream, format);
		}

		public void Export(ImageFormat format, string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				Export(format, stream);
		}

		/// <summary>Saves the gauge's settings (scales, indicators, styles, images...).</summary>
		public void Export(FileFormat format, Stream stream)
		{
			GaugeSerializer.Save(this, format, stream);
		}

		public void Export(FileFormat format, string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				Export(format, stream);
		}

		/// <summary>Loads settings saved by Export into this gauge.</summary>
		public void Import(FileFormat format, Stream stream)
		{
			GaugeSerializer.Load(this, format, stream);
			Invalidate();
		}

		public void Import(FileFormat format, string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				Import(format, stream);
		}

		/// <summary>A writer of named values (the application's settings) into a stream.</summary>
		IPersistBase IPersistBaseFactory.CreateBinaryWriter(Stream stream)
		{
			return new BinaryPersist(stream, true);
		}

		/// <summary>A reader of values written by CreateBinaryWriter.</summary>
		IPersistBase IPersistBaseFactory.CreateBinaryReader(Stream stream)
		{
			return new BinaryPersist(stream, false);
		}

		/// <summary>
		/// The parts under a point, from the gauge itself to the innermost part hit.
		/// </summary>
		public HitTestTargetStack HitTest(Point point)
		{
			HitTestTargetStack stack = new HitTestTargetStack();
			if (!ClientRectangle.Contains(point))
				return stack;
			stack.Push(this as IHitTestTarget);
			GaugePainter.HitTest(this, ClientRectangle, point, stack);
			return stack;
		}
	}

	/// <summary>A gauge made of scales; its main value is shown by the main scale's first indicator.</summary>
	public abstract class Gauge : BaseGauge, IHitTestTarget
	{
		private ShadowEffect shadow = ShadowEffect.None;

		public ShadowEffect Shadow
		{
			get { return shadow; }
			set { shadow = value; Invalidate(); }
		}

		/// <summary>The scales of the gauge in drawing order.</summary>
		internal abstract IList<Scale> ScaleList { get; }

		internal Scale MainScaleCore
		{
			get
			{
				IList<Scale> scales = ScaleList;
				foreach (Scale scale in scales)
				{
					if (scale.Main)
						return scale;
				}
				return scales.Count > 0 ? scales[0] : null;
			}
		}

		internal Indicator MainIndicator
		{
			get
			{
				Scale scale = MainScaleCore;
				return scale != null && scale.Indicators.Count > 0 ? scale.Indicators[0] : null;
			}
		}

		[Editor("DravoTec.Designer.Gauge.DataBoundValueEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		/// <summary>The value of the main indicator; set from any value convertible to a number.</summary>
		[TypeConverter(typeof(StringConverter))]
		public object MainValue
		{
			get
			{
				Indicator indicator = MainIndicator;
				return indicator == null ? 0.0 : indicator.Value;
			}
			set
			{
				Indicator indicator = MainIndicator;
				if (indicator == null)
					throw new InvalidOperationException("The gauge has no main indicator to show the value.");
				indicator.Value = Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

		public bool ShouldSerializeMainValue()
		{
			return MainIndicator != null && PrimaryValue != 0.0;
		}

		internal override double PrimaryValue
		{
			get
			{
				Indicator indicator = MainIndicator;
				return indicator == null ? 0.0 : indicator.Value;
			}
		}

		string IHitTestTarget.DisplayedToolTip
		{
			get
			{
				Indicator indicator = MainIndicator;
				return indicator == null ? Name : indicator.DisplayedToolTip;
			}
		}
	}

	/// <summary>The frame of a gauge.</summary>
	public class GaugeBorder<TStyle> : GaugeElement where TStyle : NamedStyle
	{
		private TStyle style;
		private bool visible = true;
		private bool glare;

		internal GaugeBorder(TStyle style)
		{
			this.style = style;
		}

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public TStyle Style { get { return style; } set { style = value; Changed(); } }

		public bool Visible { get { return visible; } set { visible = value; Changed(); } }

		/// <summary>Draws a light reflection over the upper half of the face.</summary>
		public bool Glare { get { return glare; } set { glare = value; Changed(); } }
	}

	public class RadialGauge : Gauge
	{
		private readonly RadialScaleCollection scales;
		private readonly GaugeBorder<RadialBorderStyle> border;

		public RadialGauge()
		{
			scales = new RadialScaleCollection(this);
			border = new GaugeBorder<RadialBorderStyle>(new RadialBorderStyle("CircularBorder03"));
			border.Owner = this;
			RadialScale scale = new RadialScale();
			scale.Main = true;
			scale.Indicators.Add(new Needle());
			scales.Add(scale);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RadialScaleCollection Scales { get { return scales; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GaugeBorder<RadialBorderStyle> Border { get { return border; } }

		[Browsable(false)]
		public RadialScale MainScale { get { return (RadialScale)MainScaleCore; } }

		internal override IList<Scale> ScaleList { get { return new List<Scale>(scales); } }
	}

	public abstract class LinearGauge : Gauge
	{
		private readonly LinearScaleCollection scales;
		private readonly GaugeBorder<LinearBorderStyle> border;

		protected LinearGauge()
		{
			scales = new LinearScaleCollection(this);
			border = new GaugeBorder<LinearBorderStyle>(new LinearBorderStyle("LinearBorder01"));
			border.Owner = this;
			LinearScale scale = new LinearScale();
			scale.Main = true;
			scale.Indicators.Add(new Filler());
			scales.Add(scale);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LinearScaleCollection Scales { get { return scales; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GaugeBorder<LinearBorderStyle> Border { get { return border; } }

		[Browsable(false)]
		public LinearScale MainScale { get { return (LinearScale)MainScaleCore; } }

		internal override IList<Scale> ScaleList { get { return new List<Scale>(scales); } }

		internal abstract bool IsVertical { get; }
	}

	public class HorizontalGauge : LinearGauge
	{
		public HorizontalGauge()
		{
			Size = new Size(240, 80);
		}

		internal override bool IsVertical { get { return false; } }
	}

	public class VerticalGauge : LinearGauge
	{
		public VerticalGauge()
		{
			Size = new Size(80, 240);
		}

		internal override bool IsVertical { get { return true; } }
	}

	/// <summary>Look of the characters of a digital panel.</summary>
	public class DigitalAppearance : GaugeElement
	{
		private DigitalCharacterStyle style = new DigitalCharacterStyle("SevenSegments02");
		private float size = 1f;
		private int offDigitTransparency = 20;

		[Editor("DravoTec.Designer.Gauge.StyleEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor)), StyleEditor(3, 3)]
		public DigitalCharacterStyle Style { get { return style; } set { style = value; Changed(); } }

		/// <summary>Height of the characters as a fraction of the panel's height.</summary>
		public float Size { get { return size; } set { size = value; Changed(); } }

		/// <summary>How visible the unlit segments are, 0 (hidden) to 100 (as lit).</summary>
		public int OffDigitTransparency { get { return offDigitTransparency; } set { offDigitTransparency = value; Changed(); } }
	}

	/// <summary>A panel that shows its value as digital characters.</summary>
	public class DigitalPanel : BaseGauge, IHitTestTarget
	{
		private object value = 0.0;
		private string toolTip = string.Empty;
		private string format = "0.##";
		private readonly DigitalAppearance appearance;
		private readonly GaugeBorder<LinearBorderStyle> border;

		public DigitalPanel()
		{
			appearance = new DigitalAppearance();
			appearance.Owner = this;
			border = new GaugeBorder<LinearBorderStyle>(new LinearBorderStyle("LinearBorder01"));
			border.Owner = this;
			Size = new Size(200, 70);
		}

		[Editor("DravoTec.Designer.Gauge.DataBoundValueEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		[TypeConverter(typeof(StringConverter))]
		public object Value
		{
			get { return value; }
			set { this.value = value; Invalidate(); }
		}

		/// <summary>Number or date format of the value.</summary>
		[Editor("DravoTec.Designer.Gauge.ValueFormatEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public string Format
		{
			get { return format; }
			set { format = value; Invalidate(); }
		}

		[Editor("DravoTec.Designer.Gauge.ToolTipEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
		public string ToolTip
		{
			get { return toolTip; }
			set { toolTip = value ?? string.Empty; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DigitalAppearance Appearance { get { return appearance; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GaugeBorder<LinearBorderStyle> Border { get { return border; } }

		[Browsable(false)]
		public string FormattedValue
		{
			get
			{
				if (value == null)
					return string.Empty;
				IFormattable formattable = value as IFormattable;
				if (formattable != null && !string.IsNullOrEmpty(format))
				{
					try
					{
						return formattable.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
					}
					catch (FormatException)
					{
					}
				}
				return value.ToString();
			}
		}

		internal override double PrimaryValue
		{
			get
			{
				try
				{
					return Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture);
				}
				catch (FormatException)
				{
					return 0.0;
				}
				catch (InvalidCastException)
				{
					return 0.0;
				}
			}
		}

		string IHitTestTarget.DisplayedToolTip
		{
			get { return string.IsNullOrEmpty(toolTip) ? FormattedValue : Macros.Evaluate(toolTip, this); }
		}
	}

	/// <summary>
	/// A gauge drawn inside another gauge, in the rectangle of its layout. It is a component so
	/// that a designer can site it.
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	[Editor("DravoTec.Designer.Gauge.InnerBaseGaugeEditor, DravoTec.Designer.Gauge", typeof(UITypeEditor))]
	public abstract class InnerBaseGauge : Component, IGaugeServiceProviderContainer
	{
		private object owner;
		private bool visible = true;
		private readonly ElementLayout layout;
		private SizeF size = new SizeF(0.3f, 0.3f);

		protected InnerBaseGauge()
		{
			layout = new ElementLayout();
			layout.Owner = this;
		}

		internal object Owner
		{
			get { return owner; }
			set
			{
				owner = value;
				Gauge.HostGauge = value as BaseGauge;
			}
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; Changed(); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementLayout Layout { get { return layout; } }

		/// <summary>Size as fractions of the host gauge's width and height.</summary>
		public SizeF Size
		{
			get { return size; }
			set { size = value; Changed(); }
		}

		internal abstract BaseGauge Gauge { get; }

		internal Rectangle GetBounds(Rectangle host)
		{
			float w = size.Width * host.Width, h = size.Height * host.Height;
			float x = host.X + layout.AnchorPoint.X * host.Width - w / 2f;
			float y = host.Y + layout.AnchorPoint.Y * host.Height - h / 2f;
			return Rectangle.Round(new RectangleF(x, y, w, h));
		}

		private void Changed()
		{
			BaseGauge gauge = GaugeTree.FindGauge(owner);
			if (gauge != null)
				gauge.Invalidate();
		}

		object IGaugeServiceProviderContainer.GetProvider()
		{
			BaseGauge gauge = GaugeTree.FindGauge(owner);
			return gauge == null ? null : gauge.Services;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Gauge.Dispose();
			base.Dispose(disposing);
		}
	}

	public class InnerRadialGauge : InnerBaseGauge
	{
		private readonly RadialGauge gauge = new RadialGauge();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RadialGauge RadialGauge { get { return gauge; } }

		internal override BaseGauge Gauge { get { return gauge; } }
	}

	public class InnerHorizontalGauge : InnerBaseGauge
	{
		private readonly HorizontalGauge gauge = new HorizontalGauge();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HorizontalGauge HorizontalGauge { get { return gauge; } }

		internal override BaseGauge Gauge { get { return gauge; } }
	}

	public class InnerVerticalGauge : InnerBaseGauge
	{
		private readonly VerticalGauge gauge = new VerticalGauge();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public VerticalGauge VerticalGauge { get { return gauge; } }

		internal override BaseGauge Gauge { get { return gauge; } }
	}

	public class InnerDigitalPanel : InnerBaseGauge
	{
		private readonly DigitalPanel panel = new DigitalPanel();

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DigitalPanel DigitalPanel { get { return panel; } }

		internal override BaseGauge Gauge { get { return panel; } }
	}

	public class InnerGaugeCollection : ElementCollection<InnerBaseGauge>
	{
		internal InnerGaugeCollection(object owner) : base(owner) { }
	}
}

namespace DravoTec.WinForms.Gauge.HitDetection
{
	/// <summary>A part of a gauge that a hit test can find.</summary>
	public interface IHitTestTarget
	{
		/// <summary>The tool-tip text of the part, macros expanded.</summary>
		string DisplayedToolTip { get; }
	}

	/// <summary>The parts found by a hit test, outermost first.</summary>
	public class HitTestTargetStack : IEnumerable<IHitTestTarget>
	{
		private readonly List<IHitTestTarget> targets = new List<IHitTestTarget>();

		public int Count { get { return targets.Count; } }

		/// <summary>The innermost part hit, or null when nothing was hit.</summary>
		public IHitTestTarget Top { get { return targets.Count == 0 ? null : targets[targets.Count - 1]; } }

		internal void Push(IHitTestTarget target)
		{
			if (target != null)
				targets.Add(target);
		}

		public IEnumerator<IHitTestTarget> GetEnumerator()
		{
			return targets.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return targets.GetEnumerator();
		}
	}
}
