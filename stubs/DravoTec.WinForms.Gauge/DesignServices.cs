// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: the design-time services that the
// gauge designer (DravoTec.Designer.Gauge) reaches by interface name through its reflective proxies.
// Each interface here has the simple name and the members of the proxy that forwards to it.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Gauge.Primitives;

namespace DravoTec.WinForms.Gauge.Designer
{
	public interface IGaugeServiceProviderContainer
	{
		object GetProvider();
	}

	public interface IGaugeServiceProvider
	{
		object GetService(Type type);
		object GetParametrizedService(Type type, object parameter);
		Assembly CoreAssembly { get; }
	}

	public interface IBaseGaugeCoreService
	{
		Color BackColor { get; }
		Color InsideBorderColor { get; }
		bool IsBorderVisible { get; }
		PointF DefaultAnnotationLocation { get; }
		void ExportToPng(Stream stream, Size size);
		Size Size { get; }
		bool AcceptNeedle { get; }
		string BaseGaugeRootNamespace { get; }
		IComponent Component { get; }
		IComponent RootComponent { get; }
		CultureInfo Culture { get; }
		bool HasPosition(object obj);
		bool HasCustomPosition(object obj);
		bool IsChildOfInnerGauge(object obj);
		bool IsTypeBaseGauge(Type type);
		bool IsBaseColorable(object obj);
		bool IsBorder(object obj);
		bool IsWinForms { get; }
		bool IsWebForms { get; }
		bool IsDesignTime { get; }
		bool IsReportingServices { get; }
		void ExportTemplate(object obj, Stream stream);
		void ImportTemplate(object obj, Stream stream);
		string EvaluateMacros(string text, object contextObject);
		void IncrementCollectionEditorCounter();
		void DecrementCollectionEditorCounter();
		object CreateInnerGauge(Type innerGaugeType);
		void CopySpacer(string spacerLocation);
		void AddDataBinding(object element, string propertyName, object dataSource, string dataMember);
		void GetDataBinding(object element, string propertyName, out object dataSource, out string dataMember);
		string GetDataBindingExpression(object element, string propertyName);
		void AddBindingExpression(object element, string propertyName, string expression);
	}

	public interface IGaugeCoreService
	{
		int GetScaleCount();
		int GetScaleIndex(object scale);
		int GetIndicatorCount(int scaleIndex);
		bool IsDraggableIndicator(object indicator);
		void GetIndicatorIndex(object indicator, out int scaleIndex, out int indicatorIndex);
		bool IsMainIndicator(int scaleIndex, int indicatorIndex);
		object MainIndicator { get; }
		double GetValue(int scaleIndex, int indicatorIndex);
		string FormatValue(int scaleIndex, int indicatorIndex);
		double MainValue { get; set; }
		Type[] ValidIndicatorTypes { get; }
		void CopyIndicatorProperties(object fromIndicator, object toIndicator);
		void AllowMainObjectRemoval(bool allow, object collection);
		bool IsIndicator(object obj);
	}

	public interface ICustomLabelsService
	{
		Hashtable GetCustomLabels(int scaleIndex);
		void SetCustomLabels(Hashtable customLabels, int scaleIndex);
	}

	public interface IDigitalGaugeCoreService
	{
		object Value { get; }
		string FormattedValue { get; }
	}

	public interface IGaugeFillerService
	{
		bool IsFiller(object obj);
		bool IsCustomOriginFiller(object filler);
	}

	public interface IGaugeFontService
	{
		object CreateFont(string fontFamily, object fontSize, FontStyle style);
		object DefaultFontSize { get; }
		FontStyle DefaultFontStyle { get; }
		FontFamily DefaultFontFamily { get; }
		FontFamily GetFamily(object obj);
		object GetSize(object obj);
		FontStyle GetStyle(object obj);
	}

	public interface IGaugeSectionService
	{
		int AddNewSection(int scaleIndex);
		void GetSectionIndex(object section, out int scaleIndex, out int sectionIndex);
		object GetSection(int scaleIndex, int sectionIndex);
	}

	public interface IGaugeStripService
	{
		int GetStripCount(int scaleIndex);
		int AddNewStrip(int scaleIndex);
		object GetStrip(int scaleIndex, int stripIndex);
		void GetStripIndex(object strip, out int scaleIndex, out int stripIndex);
		float GetStripThickness(int scaleIndex, int stripIndex);
		void SetStripThickness(float thickness, int scaleIndex, int stripIndex);
		float GetStripRadius(int scaleIndex, int stripIndex);
		void SetStripRadius(float radius, int scaleIndex, int stripIndex);
		bool IsGradientStrip(object strip);
		bool IsSolidStrip(object strip);
		bool IsPatternStrip(object strip);
	}

	public interface IGaugeTitleService
	{
		int AddNewTitle();
		PointF GetDefaultTitleLocation();
		void SetTitleLocation(PointF location, int titleIndex);
		int GetTitleIndex(object title);
		object GetTitle(int titleIndex);
	}

	public interface IGaugeToolboxService
	{
		Image GetImage(Type type);
		Color TransparentColor { get; }
	}

	public interface IGaugeTypeService
	{
		bool IsIndicator(object obj);
		bool IsTitle(object obj);
		bool IsRelatedToDigitalPanel(object obj);
	}

	public interface IGaugeValueFormatService
	{
		bool IsCustomValueFormat(object obj);
	}

	public interface IImageService
	{
		void DrawImage(Graphics g, Rectangle bounds, object obj);
		void SetImageLocation(PointF location, object obj);
		bool IsCustomSize(object obj);
		bool IsStretch(object obj);
		object GetImage(int imageIndex);
		int GetImageIndex(object image);
		void DrawCenteredImageFromStream(Graphics g, SizeF clientSize, Stream stream, bool bitmapRendering);
	}

	public interface ILayoutService
	{
		bool HasAnchoredPoint(object obj);
	}

	public interface ILicensingService
	{
		bool Trial { get; }
		string Message { get; }
		bool Expired { get; }
		int DaysRemaining { get; }
		string Serial { get; }
		bool CanRetrieveLicense { get; }
	}

	public interface IProductInfoService
	{
		string InstallPath { get; }
		string UserName { get; }
		string Company { get; }
	}

	public interface IRadialBorderService
	{
		bool IgnoreAllowableStartAndSweepAngle { get; }
		bool Visible { get; }
		float AllowableStartAngle { get; }
		float AllowableSweepAngle { get; }
	}

	public interface IRadialScaleAppliedAnglesService
	{
		float AppliedStartAngle(int scaleIndex);
		float AppliedSweepAngle(int scaleIndex);
		void FixStartAngle(int scaleIndex);
	}

	public interface IAppliedStartAngleService
	{
		float AppliedStartAngle(float startAngle, int scaleIndex, out string results);
	}

	public interface IAppliedSweepAngleService
	{
		float AppliedSweepAngle(float startAngle, float sweepAngle, int scaleIndex, out string results, out bool sweepAngleInRange);
	}

	public interface IRenderingSystemService
	{
		Matrix CreateInitialTransform();
		Size ContextSize { get; }
		PointF UserCenter { get; }
		RectangleF UserBoundingBox { get; }
		PointF ToSystemPoint(PointF pt);
		PointF ToUserPoint(PointF pt);
		SizeF ToUserSize(SizeF systemSize);
		float ToSystemWidth(float userWidth);
		float ToSystemHeight(float userHeight);
		bool IsVerticalRenderingSystem { get; }
		bool IsRadialRenderingSystem { get; }
		bool IgnoreAllowableStartAndSweepAngle { get; }
		float AllowableStartAngle { get; }
		float AllowableSweepAngle { get; }
	}

	public interface IStyleEditorService
	{
		void AddStyle(object style);
		void LoadStyles();
		Color FontColor(bool highlight);
		Color BackColor { get; }
		bool ContainsStyle(object style);
		void GetIndexes(object style, out int columnIndex, out int rowIndex);
		int CurrentRow { get; set; }
		int RowCount { get; }
		object SelectedStyle { get; set; }
		Size SubPanelSize { get; }
		void OnPaint(Graphics g);
		void OnMouseMove(Point pt);
		void InvalidateTree();
		void SetOptionVisibility(string option, bool visibility);
		string StylePerformanceContext { get; }
	}

	public interface IStyleEditorAttribute
	{
		string RenderingOptionServiceName { get; }
		int Columns { get; }
		int DisplayedRows { get; }
		float SvgRatioBetweenHeightAndWidth { get; }
		string[] RenderingOptions { get; }
	}

	/// <summary>Tells the style picker how to lay out the styles of a property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class StyleEditorAttribute : Attribute, IStyleEditorAttribute
	{
		private readonly int columns;
		private readonly int displayedRows;

		public StyleEditorAttribute(int columns, int displayedRows)
		{
			this.columns = columns;
			this.displayedRows = displayedRows;
		}

		public string RenderingOptionServiceName { get { return null; } }
		public int Columns { get { return columns; } }
		public int DisplayedRows { get { return displayedRows; } }
		public float SvgRatioBetweenHeightAndWidth { get { return 1f; } }
		public string[] RenderingOptions { get { return new string[0]; } }
	}

	/// <summary>
	/// The design-time services of one gauge, handed out by interface (matched by simple name).
	/// </summary>
	internal sealed class GaugeServices : IGaugeServiceProvider, IGaugeServiceProviderContainer
	{
		private readonly BaseGauge gauge;
		private readonly Hashtable bindings = new Hashtable();
		private int collectionEditors;
		private bool mainObjectRemovalAllowed;

		internal GaugeServices(BaseGauge gauge)
		{
			this.gauge = gauge;
		}

		internal BaseGauge Gauge { get { return gauge; } }

		internal int OpenCollectionEditors { get { return collectionEditors; } }

		internal bool MainObjectRemovalAllowed { get { return mainObjectRemovalAllowed; } }

		public Assembly CoreAssembly { get { return typeof(BaseGauge).Assembly; } }

		object IGaugeServiceProviderContainer.GetProvider()
		{
			return this;
		}

		public object GetService(Type type)
		{
			if (type == null)
				return null;
			switch (type.Name)
			{
				case "IGaugeServiceProvider":
					return this;
				case "IBaseGaugeCoreService":
					return new BaseGaugeCoreService(this);
				case "IGaugeCoreService":
				case "IGaugeStripService":
				case "IGaugeSectionService":
				case "ICustomLabelsService":
				case "IRadialScaleAppliedAnglesService":
				case "IAppliedStartAngleService":
				case "IAppliedSweepAngleService":
					return gauge is Gauge ? new ScaleServices((Gauge)gauge) : null;
				case "IGaugeTitleService":
				case "IImageService":
				case "IGaugeTypeService":
				case "IGaugeFillerService":
				case "IGaugeValueFormatService":
				case "ILayoutService":
				case "IGaugeFontService":
				case "IGaugeToolboxService":
					return new ElementServices(gauge);
				case "IDigitalGaugeCoreService":
					return gauge as DigitalPanel == null ? null : new DigitalServices((DigitalPanel)gauge);
				case "IRenderingSystemService":
				case "IRadialBorderService":
					return new RenderingSystem(gauge);
				case "IStyleEditorService":
					return new StyleEditorService(gauge);
				case "ILicensingService":
				case "IProductInfoService":
					return new ProductServices();
				default:
					return null;
			}
		}

		public object GetParametrizedService(Type type, object parameter)
		{
			return GetService(type);
		}

		internal void AddCollectionEditor(int delta)
		{
			collectionEditors = Math.Max(0, collectionEditors + delta);
		}

		internal void AllowMainObjectRemoval(bool allow)
		{
			mainObjectRemovalAllowed = allow;
		}

		internal Hashtable Bindings { get { return bindings; } }
	}

	/// <summary>The gauge-wide service: colours, size, templates, macros and design-time bindings.</summary>
	internal sealed class BaseGaugeCoreService : IBaseGaugeCoreService
	{
		private readonly GaugeServices owner;
		private readonly BaseGauge gauge;

		internal BaseGaugeCoreService(GaugeServices owner)
		{
			this.owner = owner;
			this.gauge = owner.Gauge;
		}

		public Color BackColor { get { return gauge.BackColor; } }
		public Color InsideBorderColor { get { return gauge.Palette.Face; } }

		public bool IsBorderVisible
		{
			get
			{
				if (gauge is RadialGauge) return ((RadialGauge)gauge).Border.Visible;
				if (gauge is LinearGauge) return ((LinearGauge)gauge).Border.Visible;
				if (gauge is DigitalPanel) return ((DigitalPanel)gauge).Border.Visible;
				return false;
			}
		}

		public PointF DefaultAnnotationLocation { get { return new PointF(0.5f, 0.15f); } }

		public void ExportToPng(Stream stream, Size size)
		{
			using (Bitmap bitmap = gauge.RenderBitmap(size))
				bitmap.Save(stream, ImageFormat.Png);
		}

		public Size Size { get { return gauge.Size; } }
		public bool AcceptNeedle { get { return gauge is RadialGauge; } }
		public string BaseGaugeRootNamespace { get { return typeof(BaseGauge).Namespace; } }
		public IComponent Component { get { return gauge; } }

		public IComponent RootComponent
		{
			get
			{
				if (gauge.Site != null)
				{
					IDesignerHost host = (IDesignerHost)gauge.Site.GetService(typeof(IDesignerHost));
					if (host != null && host.RootComponent != null)
						return host.RootComponent;
				}
				Control top = gauge.TopLevelControl;
				return top ?? (IComponent)gauge;
			}
		}

		public CultureInfo Culture { get { return CultureInfo.CurrentCulture; } }

		public bool HasPosition(object obj) { return obj is Tickmark || obj is TickmarkLabel; }
		public bool HasCustomPosition(object obj)
		{
			if (obj is Tickmark) return ((Tickmark)obj).Position == Position.Custom;
			if (obj is TickmarkLabel) return ((TickmarkLabel)obj).Position == Position.Custom;
			return false;
		}

		public bool IsChildOfInnerGauge(object obj)
		{
			object node = obj;
			for (int depth = 0; node != null && depth < 32; depth++)
			{
				if (node is BaseGauge)
					return ((BaseGauge)node).HostGauge != null;
				if (node is InnerBaseGauge)
					return true;
				GaugeElement element = node as GaugeElement;
				node = element == null ? null : element.Owner;
			}
			return false;
		}

		public bool IsTypeBaseGauge(Type type) { return type != null && typeof(BaseGauge).IsAssignableFrom(type); }
		public bool IsBaseColorable(object obj) { return obj is Indicator || obj is Strip || obj is Section || obj is Title; }
		public bool IsBorder(object obj) { return obj != null && obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(GaugeBorder<>); }
		public bool IsWinForms { get { return true; } }
		public bool IsWebForms { get { return false; } }
		public bool IsDesignTime { get { return gauge.Site != null && gauge.Site.DesignMode; } }
		public bool IsReportingServices { get { return false; } }

		/// <summary>Writes the settings of a gauge (this one if obj is not a gauge) as a template.</summary>
		public void ExportTemplate(object obj, Stream stream)
		{
			BaseGauge source = obj as BaseGauge ?? gauge;
			source.Export(FileFormat.Template, stream);
		}

		public void ImportTemplate(object obj, Stream stream)
		{
			BaseGauge target = obj as BaseGauge ?? gauge;
			target.Import(FileFormat.Template, stream);
		}

		public string EvaluateMacros(string text, object contextObject)
		{
			return Macros.Evaluate(text, contextObject ?? gauge);
		}

		public void IncrementCollectionEditorCounter() { owner.AddCollectionEditor(1); }
		public void DecrementCollectionEditorCounter() { owner.AddCollectionEditor(-1); }

		public object CreateInnerGauge(Type innerGaugeType)
		{
			if (innerGaugeType == null || !typeof(InnerBaseGauge).IsAssignableFrom(innerGaugeType))
				throw new ArgumentException("Not an inner gauge type.", "innerGaugeType");
			InnerBaseGauge inner = (InnerBaseGauge)Activator.CreateInstance(innerGaugeType);
			gauge.InnerGauges.Add(inner);
			return inner;
		}

		/// <summary>Copies the font of the gauge to its inner gauges ("inner") or the other way ("outer").</summary>
		public void CopySpacer(string spacerLocation)
		{
			foreach (InnerBaseGauge inner in gauge.InnerGauges)
			{
				if (string.Equals(spacerLocation, "outer", StringComparison.OrdinalIgnoreCase))
					gauge.Font = inner.Gauge.Font;
				else
					inner.Gauge.Font = gauge.Font;
			}
		}

		public void AddDataBinding(object element, string propertyName, object dataSource, string dataMember)
		{
			string key = BindingKey(element, propertyName);
			if (dataSource == null && string.IsNullOrEmpty(dataMember))
				owner.Bindings.Remove(key);
			else
				owner.Bindings[key] = new object[] { dataSource, dataMember };
			gauge.Invalidate();
		}

		public void GetDataBinding(object element, string propertyName, out object dataSource, out string dataMember)
		{
			object[] binding = owner.Bindings[BindingKey(element, propertyName)] as object[];
			dataSource = binding == null ? null : binding[0];
			dataMember = binding == null ? null : (string)binding[1];
		}

		public string GetDataBindingExpression(object element, string propertyName)
		{
			return owner.Bindings[BindingKey(element, propertyName) + "#expr"] as string;
		}

		public void AddBindingExpression(object element, string propertyName, string expression)
		{
			owner.Bindings[BindingKey(element, propertyName) + "#expr"] = expression;
		}

		private static string BindingKey(object element, string propertyName)
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(element).ToString(CultureInfo.InvariantCulture) + "." + propertyName;
		}
	}

	/// <summary>Services on the scales of a scale gauge: scales, indicators, strips, sections, labels, angles.</summary>
	internal sealed class ScaleServices : IGaugeCoreService, IGaugeStripService, IGaugeSectionService, ICustomLabelsService,
		IRadialScaleAppliedAnglesService, IAppliedStartAngleService, IAppliedSweepAngleService
	{
		private readonly Gauge gauge;

		internal ScaleServices(Gauge gauge)
		{
			this.gauge = gauge;
		}

		private Scale GetScale(int index)
		{
			return gauge.ScaleList[index];
		}

		public int GetScaleCount() { return gauge.ScaleList.Count; }

		/// <summary>The index of the scale that is, or holds, the given part; -1 if none.</summary>
		public int GetScaleIndex(object scale)
		{
			object node = scale;
			for (int depth = 0; node != null && depth < 32; depth++)
			{
				Scale s = node as Scale;
				if (s != null)
					return gauge.ScaleList.IndexOf(s);
				GaugeElement element = node as GaugeElement;
				node = element == null ? null : element.Owner;
			}
			return gauge.ScaleList.Count > 0 && (scale == gauge || scale is IList) ? 0 : -1;
		}

		public int GetIndicatorCount(int scaleIndex) { return GetScale(scaleIndex).Indicators.Count; }
		public bool IsDraggableIndicator(object indicator) { return indicator is Needle || indicator is Marker; }

		public void GetIndicatorIndex(object indicator, out int scaleIndex, out int indicatorIndex)
		{
			scaleIndex = -1;
			indicatorIndex = -1;
			for (int i = 0; i < gauge.ScaleList.Count; i++)
			{
				int j = gauge.ScaleList[i].Indicators.IndexOf(indicator as Indicator);
				if (j >= 0)
				{
					scaleIndex = i;
					indicatorIndex = j;
					return;
				}
			}
		}

		public bool IsMainIndicator(int scaleIndex, int indicatorIndex)
		{
			return GetScale(scaleIndex).Indicators[indicatorIndex] == gauge.MainIndicator;
		}

		public object MainIndicator { get { return gauge.MainIndicator; } }
		public double GetValue(int scaleIndex, int indicatorIndex) { return GetScale(scaleIndex).Indicators[indicatorIndex].Value; }

		public string FormatValue(int scaleIndex, int indicatorIndex)
		{
			return GetValue(scaleIndex, indicatorIndex).ToString("0.##", CultureInfo.CurrentCulture);
		}

		public double MainValue
		{
			get { return gauge.PrimaryValue; }
			set { gauge.MainValue = value; }
		}

		public Type[] ValidIndicatorTypes
		{
			get
			{
				return gauge is RadialGauge
					? new Type[] { typeof(Needle), typeof(Marker), typeof(Filler) }
					: new Type[] { typeof(Filler), typeof(Marker), typeof(Needle) };
			}
		}

		public void CopyIndicatorProperties(object fromIndicator, object toIndicator)
		{
			Indicator from = (Indicator)fromIndicator, to = (Indicator)toIndicator;
			to.Value = from.Value;
			to.ToolTip = from.ToolTip;
			to.Color = from.Color;
		}

		public void AllowMainObjectRemoval(bool allow, object collection)
		{
			gauge.Services.AllowMainObjectRemoval(allow);
		}

		public bool IsIndicator(object obj) { return obj is Indicator; }

		public int GetStripCount(int scaleIndex) { return GetScale(scaleIndex).Strips.Count; }

		public int AddNewStrip(int scaleIndex)
		{
			Scale scale = GetScale(scaleIndex);
			Strip strip = new Strip();
			strip.Min = scale.Min + (scale.Max - scale.Min) * 0.7;
			strip.Max = scale.Max;
			scale.Strips.Add(strip);
			return scale.Strips.Count - 1;
		}

		public object GetStrip(int scaleIndex, int stripIndex) { return GetScale(scaleIndex).Strips[stripIndex]; }

		public void GetStripIndex(object strip, out int scaleIndex, out int stripIndex)
		{
			scaleIndex = -1;
			stripIndex = -1;
			for (int i = 0; i < gauge.ScaleList.Count; i++)
			{
				int j = gauge.ScaleList[i].Strips.IndexOf(strip as Strip);
				if (j >= 0)
				{
					scaleIndex = i;
					stripIndex = j;
					return;
				}
			}
		}

		public float GetStripThickness(int scaleIndex, int stripIndex) { return GetScale(scaleIndex).Strips[stripIndex].Thickness; }
		public void SetStripThickness(float thickness, int scaleIndex, int stripIndex) { GetScale(scaleIndex).Strips[stripIndex].Thickness = thickness; }
		public float GetStripRadius(int scaleIndex, int stripIndex) { return GetScale(scaleIndex).Strips[stripIndex].Radius; }
		public void SetStripRadius(float radius, int scaleIndex, int stripIndex) { GetScale(scaleIndex).Strips[stripIndex].Radius = radius; }
		public bool IsGradientStrip(object strip) { return false; }
		public bool IsSolidStrip(object strip) { return strip is Strip; }
		public bool IsPatternStrip(object strip) { return false; }

		public int AddNewSection(int scaleIndex)
		{
			Scale scale = GetScale(scaleIndex);
			Section section = new Section();
			section.Min = scale.Min + (scale.Max - scale.Min) * 0.8;
			section.Max = scale.Max;
			scale.Sections.Add(section);
			return scale.Sections.Count - 1;
		}

		public void GetSectionIndex(object section, out int scaleIndex, out int sectionIndex)
		{
			scaleIndex = -1;
			sectionIndex = -1;
			for (int i = 0; i < gauge.ScaleList.Count; i++)
			{
				int j = gauge.ScaleList[i].Sections.IndexOf(section as Section);
				if (j >= 0)
				{
					scaleIndex = i;
					sectionIndex = j;
					return;
				}
			}
		}

		public object GetSection(int scaleIndex, int sectionIndex) { return GetScale(scaleIndex).Sections[sectionIndex]; }

		public Hashtable GetCustomLabels(int scaleIndex) { return (Hashtable)GetScale(scaleIndex).CustomLabels.Clone(); }
		public void SetCustomLabels(Hashtable customLabels, int scaleIndex) { GetScale(scaleIndex).CustomLabels = customLabels; }

		private RadialScale GetRadialScale(int scaleIndex)
		{
			RadialScale scale = GetScale(scaleIndex) as RadialScale;
			if (scale == null)
				throw new InvalidOperationException("The scale is not a radial scale.");
			return scale;
		}

		public float AppliedStartAngle(int scaleIndex)
		{
			string results;
			return AppliedStartAngle(GetRadialScale(scaleIndex).StartAngle, scaleIndex, out results);
		}

		public float AppliedSweepAngle(int scaleIndex)
		{
			RadialScale scale = GetRadialScale(scaleIndex);
			string results;
			bool inRange;
			return AppliedSweepAngle(AppliedStartAngle(scaleIndex), scale.SweepAngle, scaleIndex, out results, out inRange);
		}

		public void FixStartAngle(int scaleIndex)
		{
			RadialScale scale = GetRadialScale(scaleIndex);
			scale.StartAngle = AppliedStartAngle(scaleIndex);
		}

		/// <summary>
		/// The start angle the gauge draws for a requested one: the border's allowed range (if the
		/// border limits it) clamps it.
		/// </summary>
		public float AppliedStartAngle(float startAngle, int scaleIndex, out string results)
		{
			RenderingSystem system = new RenderingSystem(gauge);
			if (system.IgnoreAllowableStartAndSweepAngle || !system.Visible)
			{
				results = "Scale";
				return startAngle;
			}
			float from = Math.Min(system.AllowableStartAngle, system.AllowableStartAngle + system.AllowableSweepAngle);
			float to = Math.Max(system.AllowableStartAngle, system.AllowableStartAngle + system.AllowableSweepAngle);
			float a = Normalize(startAngle);
			if (a == 0f && to >= 360f)
				a = 360f;
			if (a >= from && a <= to)
			{
				results = "Scale";
				return startAngle;
			}
			results = "Border";
			return Math.Abs(a - from) <= Math.Abs(a - to) ? from : to;
		}

		public float AppliedSweepAngle(float startAngle, float sweepAngle, int scaleIndex, out string results, out bool sweepAngleInRange)
		{
			RenderingSystem system = new RenderingSystem(gauge);
			results = "Scale";
			sweepAngleInRange = true;
			if (system.IgnoreAllowableStartAndSweepAngle || !system.Visible)
				return sweepAngle;
			float limit = Math.Abs(system.AllowableSweepAngle);
			if (Math.Abs(sweepAngle) > limit)
			{
				results = "Border";
				sweepAngleInRange = false;
				return Math.Sign(sweepAngle) * limit;
			}
			return sweepAngle;
		}

		private static float Normalize(float angle)
		{
			angle %= 360f;
			return angle < 0 ? angle + 360f : angle;
		}
	}

	/// <summary>Services on titles, images, fonts and the kinds of parts.</summary>
	internal sealed class ElementServices : IGaugeTitleService, IImageService, IGaugeTypeService, IGaugeFillerService,
		IGaugeValueFormatService, ILayoutService, IGaugeFontService, IGaugeToolboxService
	{
		private readonly BaseGauge gauge;

		internal ElementServices(BaseGauge gauge)
		{
			this.gauge = gauge;
		}

		public int AddNewTitle()
		{
			Title title = new Title();
			title.Location = GetDefaultTitleLocation();
			gauge.Titles.Add(title);
			return gauge.Titles.Count - 1;
		}

		public PointF GetDefaultTitleLocation()
		{
			// each new title a little lower than the one before
			return new PointF(0.5f, Math.Min(0.9f, 0.15f + 0.1f * gauge.Titles.Count));
		}

		public void SetTitleLocation(PointF location, int titleIndex) { gauge.Titles[titleIndex].Location = location; }
		public int GetTitleIndex(object title) { return gauge.Titles.IndexOf(title as Title); }
		public object GetTitle(int titleIndex) { return gauge.Titles[titleIndex]; }

		/// <summary>Draws the picture of an image part (or a bitmap) scaled into the bounds.</summary>
		public void DrawImage(Graphics g, Rectangle bounds, object obj)
		{
			Image image = obj as Image;
			if (image == null && obj is BaseImage)
				image = ((BaseImage)obj).GetImage();
			if (image != null)
				g.DrawImage(image, bounds);
			else
			{
				using (Pen p = new Pen(Color.Gray))
					g.DrawRectangle(p, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
		}

		public void SetImageLocation(PointF location, object obj) { ((BaseImage)obj).Layout.AnchorPoint = location; }
		public bool IsCustomSize(object obj) { return obj is BaseImage && ((BaseImage)obj).Size != new SizeF(0.2f, 0.2f); }
		public bool IsStretch(object obj) { return obj is BitmapImage && ((BitmapImage)obj).SizeMode == PictureBoxSizeMode.StretchImage; }
		public object GetImage(int imageIndex) { return gauge.Images[imageIndex]; }
		public int GetImageIndex(object image) { return gauge.Images.IndexOf(image as BaseImage); }

		/// <summary>Draws an image read from a stream, centred and scaled to fit the client size.</summary>
		public void DrawCenteredImageFromStream(Graphics g, SizeF clientSize, Stream stream, bool bitmapRendering)
		{
			using (Image image = Image.FromStream(stream))
			{
				float scale = Math.Min(clientSize.Width / image.Width, clientSize.Height / image.Height);
				if (bitmapRendering)
					scale = Math.Min(scale, 1f);
				float w = image.Width * scale, h = image.Height * scale;
				g.DrawImage(image, new RectangleF((clientSize.Width - w) / 2f, (clientSize.Height - h) / 2f, w, h));
			}
		}

		public bool IsIndicator(object obj) { return obj is Indicator; }
		public bool IsTitle(object obj) { return obj is Title; }
		public bool IsRelatedToDigitalPanel(object obj) { return obj is DigitalPanel || obj is InnerDigitalPanel || obj is DigitalAppearance; }
		public bool IsFiller(object obj) { return obj is Filler; }
		public bool IsCustomOriginFiller(object filler) { return filler is Filler && !double.IsNaN(((Filler)filler).Origin); }
		public bool IsCustomValueFormat(object obj) { return obj is DigitalPanel && ((DigitalPanel)obj).Format != "0.##"; }
		public bool HasAnchoredPoint(object obj) { return obj is BaseImage || obj is LinearScale || obj is InnerBaseGauge; }

		public object CreateFont(string fontFamily, object fontSize, FontStyle style)
		{
			return new GaugeFont(fontFamily, (GaugeFontSize)fontSize, style);
		}

		public object DefaultFontSize { get { return GaugeFontSize.Medium; } }
		public FontStyle DefaultFontStyle { get { return FontStyle.Regular; } }
		public FontFamily DefaultFontFamily { get { return FontFamily.GenericSansSerif; } }
		public FontFamily GetFamily(object obj) { return ((GaugeFont)obj).FontFamily; }
		public object GetSize(object obj) { return ((GaugeFont)obj).Size; }
		public FontStyle GetStyle(object obj) { return ((GaugeFont)obj).Style; }

		/// <summary>A 16x16 picture of a gauge type, drawn from a new gauge of that type.</summary>
		public Image GetImage(Type type)
		{
			BaseGauge sample = null;
			if (typeof(InnerBaseGauge).IsAssignableFrom(type))
			{
				using (InnerBaseGauge inner = (InnerBaseGauge)Activator.CreateInstance(type))
					return Icon(inner.Gauge);
			}
			if (typeof(BaseGauge).IsAssignableFrom(type) && !type.IsAbstract)
			{
				using (sample = (BaseGauge)Activator.CreateInstance(type))
					return Icon(sample);
			}
			return null;
		}

		private Image Icon(BaseGauge sample)
		{
			sample.BackColor = TransparentColor;
			return sample.RenderBitmap(new Size(16, 16));
		}

		public Color TransparentColor { get { return Color.Magenta; } }
	}

	internal sealed class DigitalServices : IDigitalGaugeCoreService
	{
		private readonly DigitalPanel panel;

		internal DigitalServices(DigitalPanel panel)
		{
			this.panel = panel;
		}

		public object Value { get { return panel.Value; } }
		public string FormattedValue { get { return panel.FormattedValue; } }
	}

	/// <summary>
	/// The coordinates of a gauge for the designer's handles. "System" coordinates are those the
	/// initial transform maps to pixels of ContextSize: radial gauges measure from the centre in
	/// gauge radii; linear gauges use fractions of the gauge, a vertical gauge's system being the
	/// horizontal one turned a quarter. "User" coordinates are the property values.
	/// </summary>
	internal sealed class RenderingSystem : IRenderingSystemService, IRadialBorderService
	{
		private readonly BaseGauge gauge;

		internal RenderingSystem(BaseGauge gauge)
		{
			this.gauge = gauge;
		}

		public Size ContextSize { get { return gauge.Size; } }

		public Matrix CreateInitialTransform()
		{
			Size size = ContextSize;
			if (IsRadialRenderingSystem)
			{
				GaugeGeometry geo = new GaugeGeometry(new RectangleF(0, 0, size.Width, size.Height));
				Matrix m = new Matrix();
				m.Translate(geo.Center.X, geo.Center.Y);
				m.Scale(geo.Radius, geo.Radius);
				return m;
			}
			if (IsVerticalRenderingSystem)
				// (sx, sy) -> (sy * w, (1 - sx) * h)
				return new Matrix(0f, -size.Height, size.Width, 0f, 0f, size.Height);
			return new Matrix(size.Width, 0f, 0f, size.Height, 0f, 0f);
		}

		public PointF UserCenter { get { return IsRadialRenderingSystem ? PointF.Empty : new PointF(0.5f, 0.5f); } }

		public RectangleF UserBoundingBox { get { return IsRadialRenderingSystem ? new RectangleF(-1f, -1f, 2f, 2f) : new RectangleF(0f, 0f, 1f, 1f); } }

		public PointF ToSystemPoint(PointF pt)
		{
			if (IsRadialRenderingSystem)
			{
				// fractions of the gauge to radii from the centre
				Size size = ContextSize;
				GaugeGeometry geo = new GaugeGeometry(new RectangleF(0, 0, size.Width, size.Height));
				return new PointF((pt.X * size.Width - geo.Center.X) / geo.Radius, (pt.Y * size.Height - geo.Center.Y) / geo.Radius);
			}
			if (IsVerticalRenderingSystem)
				return new PointF(1f - pt.Y, pt.X);
			return pt;
		}

		public PointF ToUserPoint(PointF pt)
		{
			if (IsRadialRenderingSystem)
			{
				Size size = ContextSize;
				GaugeGeometry geo = new GaugeGeometry(new RectangleF(0, 0, size.Width, size.Height));
				return new PointF((geo.Center.X + pt.X * geo.Radius) / size.Width, (geo.Center.Y + pt.Y * geo.Radius) / size.Height);
			}
			// a vertical gauge's handle turns the point back itself
			return pt;
		}

		public SizeF ToUserSize(SizeF systemSize) { return systemSize; }
		public float ToSystemWidth(float userWidth) { return userWidth; }
		public float ToSystemHeight(float userHeight) { return userHeight; }

		public bool IsVerticalRenderingSystem { get { return gauge is VerticalGauge; } }
		public bool IsRadialRenderingSystem { get { return gauge is RadialGauge; } }

		private string BorderName
		{
			get { return gauge is RadialGauge ? ((RadialGauge)gauge).Border.Style.Name : string.Empty; }
		}

		/// <summary>Only semicircular borders limit the angles of a radial scale.</summary>
		public bool IgnoreAllowableStartAndSweepAngle { get { return !BorderName.StartsWith("SemiCircular"); } }

		public bool Visible { get { return gauge is RadialGauge && ((RadialGauge)gauge).Border.Visible; } }

		/// <summary>The upper half: from 360 back to 180 degrees.</summary>
		public float AllowableStartAngle { get { return IgnoreAllowableStartAndSweepAngle ? 0f : 360f; } }

		public float AllowableSweepAngle { get { return IgnoreAllowableStartAndSweepAngle ? 360f : -180f; } }
	}

	/// <summary>
	/// The style picker's grid: the styles offered, which one is selected, and the drawing of one
	/// page of rows starting at CurrentRow.
	/// </summary>
	internal sealed class StyleEditorService : IStyleEditorService
	{
		private const int Columns = 3;
		private readonly BaseGauge gauge;
		private readonly ArrayList styles = new ArrayList();
		private object selected;
		private int currentRow;
		private int hover = -1;
		private readonly Hashtable hiddenOptions = new Hashtable();

		internal StyleEditorService(BaseGauge gauge)
		{
			this.gauge = gauge;
		}

		public void AddStyle(object style)
		{
			if (style != null && !styles.Contains(style))
				styles.Add(style);
		}

		/// <summary>Starts the list over; the styles are then added with AddStyle.</summary>
		public void LoadStyles()
		{
			styles.Clear();
			selected = null;
			currentRow = 0;
			hover = -1;
		}

		public Color FontColor(bool highlight) { return highlight ? SystemColors.HighlightText : SystemColors.ControlText; }
		public Color BackColor { get { return SystemColors.Window; } }
		public bool ContainsStyle(object style) { return styles.Contains(style); }

		public void GetIndexes(object style, out int columnIndex, out int rowIndex)
		{
			int index = styles.IndexOf(style);
			columnIndex = index < 0 ? -1 : index % Columns;
			rowIndex = index < 0 ? -1 : index / Columns;
		}

		public int CurrentRow
		{
			get { return currentRow; }
			set { currentRow = Math.Max(0, Math.Min(value, Math.Max(0, RowCount - 1))); }
		}

		public int RowCount { get { return (styles.Count + Columns - 1) / Columns; } }

		public object SelectedStyle
		{
			get { return selected; }
			set { selected = value; }
		}

		public Size SubPanelSize { get { return new Size(90, 60); } }

		public void OnPaint(Graphics g)
		{
			Size cell = SubPanelSize;
			using (Brush back = new SolidBrush(BackColor))
				g.FillRectangle(back, new Rectangle(0, 0, cell.Width * Columns, cell.Height * Math.Max(1, RowCount - currentRow)));
			using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Far;
				for (int i = currentRow * Columns; i < styles.Count; i++)
				{
					int row = i / Columns - currentRow, column = i % Columns;
					Rectangle r = new Rectangle(column * cell.Width, row * cell.Height, cell.Width, cell.Height);
					bool highlight = styles[i].Equals(selected) || i == hover;
					if (highlight)
						g.FillRectangle(SystemBrushes.Highlight, r);
					DrawSample(g, styles[i], Rectangle.Inflate(new Rectangle(r.X, r.Y, r.Width, r.Height - 14), -6, -4));
					using (Brush text = new SolidBrush(FontColor(highlight)))
						g.DrawString(styles[i].ToString(), font, text, r, format);
				}
			}
		}

		/// <summary>A small drawing of the style's shape.</summary>
		private static void DrawSample(Graphics g, object style, Rectangle r)
		{
			NamedStyle named = style as NamedStyle;
			int number = named == null ? 0 : named.Number;
			using (Pen p = new Pen(Color.DimGray, 1f + number % 3))
			{
				if (style is NeedleStyle)
					g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Top);
				else if (style is TickmarkStyle)
				{
					for (int x = r.Left; x <= r.Right; x += Math.Max(4, r.Width / 6))
						g.DrawLine(p, x, r.Bottom, x, r.Bottom - r.Height / (1 + number % 3));
				}
				else if (style is MarkerStyle || style is RadialCapStyle)
					g.DrawEllipse(p, r.X + r.Width / 2 - r.Height / 2, r.Y, r.Height, r.Height);
				else if (style is RadialBorderStyle && named.Name.StartsWith("Rect"))
					g.DrawRectangle(p, r);
				else if (style is RadialBorderStyle)
					g.DrawEllipse(p, r.X + r.Width / 2 - r.Height / 2, r.Y, r.Height, r.Height);
				else
					g.DrawRectangle(p, r.X, r.Y + r.Height / 3, r.Width, r.Height / 3);
			}
		}

		/// <summary>Selects the style under the point (the point is relative to the first shown row).</summary>
		public void OnMouseMove(Point pt)
		{
			Size cell = SubPanelSize;
			int column = pt.X / cell.Width, row = pt.Y / cell.Height + currentRow;
			int index = row * Columns + column;
			if (pt.X < 0 || pt.Y < 0 || column >= Columns || index >= styles.Count)
			{
				hover = -1;
				return;
			}
			hover = index;
			selected = styles[index];
		}

		public void InvalidateTree()
		{
			hover = -1;
		}

		public void SetOptionVisibility(string option, bool visibility)
		{
			hiddenOptions[option] = !visibility;
		}

		/// <summary>The drawing context the styles are timed in, from the gauge's border settings.</summary>
		public string StylePerformanceContext
		{
			get
			{
				bool glare = false, visible = false;
				if (gauge is RadialGauge) { glare = ((RadialGauge)gauge).Border.Glare; visible = ((RadialGauge)gauge).Border.Visible; }
				else if (gauge is LinearGauge) { glare = ((LinearGauge)gauge).Border.Glare; visible = ((LinearGauge)gauge).Border.Visible; }
				else if (gauge is DigitalPanel) { glare = ((DigitalPanel)gauge).Border.Glare; visible = ((DigitalPanel)gauge).Border.Visible; }
				if (!visible)
					return "NotDefined";
				return glare ? "BorderWithGlare" : "SimpleBorder";
			}
		}
	}

	/// <summary>Product and licence information as far as the stand-in has any.</summary>
	internal sealed class ProductServices : ILicensingService, IProductInfoService
	{
		/// <summary>The stand-in holds no licence: nothing can be read and nothing is checked.</summary>
		public bool CanRetrieveLicense { get { return false; } }
		public bool Trial { get { return false; } }
		public string Message { get { return null; } }
		public bool Expired { get { return false; } }
		public int DaysRemaining { get { return 0; } }
		public string Serial { get { return null; } }

		public string InstallPath { get { return Path.GetDirectoryName(typeof(BaseGauge).Assembly.Location); } }
		public string UserName { get { return Environment.UserName; } }

		public string Company
		{
			get
			{
				object[] attributes = typeof(BaseGauge).Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				return attributes.Length == 0 ? string.Empty : ((AssemblyCompanyAttribute)attributes[0]).Company;
			}
		}
	}
}
