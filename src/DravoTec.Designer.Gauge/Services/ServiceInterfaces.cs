/*
 * Declares the service contracts that designer code asks for by interface type. Each contract is
 * tagged with a ServiceCategory: Core, Designer or WebForms. The two provider contracts are also
 * marked SharedService(true). DesignerServiceProvider implements both provider contracts and
 * serves IDesignTimeUrlResolverService and IWebFormsGaugeControlDesignerService. The editors use
 * IBaseGaugeCoreService for macro evaluation and for the root component. Most other contracts
 * address gauge parts by a scale index, optionally paired with an item index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DravoTec.Designer.Gauge.Services
{
	/// <summary>
	/// Returns the applied start angle for the given scale and reports text through the results out
	/// parameter.
	/// </summary>
	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IAppliedStartAngleService
	{
		float AppliedStartAngle(float startAngle, int scaleIndex, out string results);
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IAppliedSweepAngleService
	{
		/// <summary>
		/// Like the start-angle service, but also takes the start angle and reports through
		/// sweepAngleInRange whether the sweep angle was in range.
		/// </summary>
		float AppliedSweepAngle(float startAngle, float sweepAngle, int scaleIndex, out string results, out bool sweepAngleInRange);
	}

	/// <summary>
	/// ToolTipDialog calls EvaluateMacros with the site's context object to build its preview, and
	/// DesignTimeUrlResolver reads RootComponent to anchor its file search.
	/// </summary>
	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IBaseGaugeCoreService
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
		/// <summary>
		/// Declared as a pair that raise and lower the same counter.
		/// </summary>
		void IncrementCollectionEditorCounter();
		void DecrementCollectionEditorCounter();
		object CreateInnerGauge(Type innerGaugeType);
		void CopySpacer(string spacerLocation);
		void AddDataBinding(object element, string propertyName, object dataSource, string dataMember);
		/// <summary>
		/// Reads back, through out parameters, the data source and member that AddDataBinding
		/// records for an element's property.
		/// </summary>
		void GetDataBinding(object element, string propertyName, out object dataSource, out string dataMember);
		string GetDataBindingExpression(object element, string propertyName);
		void AddBindingExpression(object element, string propertyName, string expression);
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface ICustomLabelsService
	{
		/// <summary>
		/// Custom labels travel as a Hashtable per scale index, in both directions.
		/// </summary>
		Hashtable GetCustomLabels(int scaleIndex);
		void SetCustomLabels(Hashtable customLabels, int scaleIndex);
	}

	[GaugeServiceCategory(ServiceCategory.WebForms)]
	internal interface IDesignTimeUrlResolverService
	{
		/// <summary>
		/// Resolves a URL to a FileInfo in the context of a component; the designer provider's
		/// implementation searches from the gauge's root component.
		/// </summary>
		FileInfo ResolveUrl(IComponent component, string url);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IDigitalGaugeCoreService
	{
		object Value { get; }
		string FormattedValue { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IDrawingTraceService
	{
		void SetDefaultGraphics(Graphics g);
		void Reset();
		bool IsEnabled { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeCoreService
	{
		int GetScaleCount();
		int GetScaleIndex(object scale);
		int GetIndicatorCount(int scaleIndex);
		bool IsDraggableIndicator(object indicator);
		/// <summary>
		/// The reverse of index-based lookup: reports both the scale index and the indicator index
		/// of an indicator object.
		/// </summary>
		void GetIndicatorIndex(object indicator, out int scaleIndex, out int indicatorIndex);
		bool IsMainIndicator(int scaleIndex, int indicatorIndex);
		object MainIndicator { get; }
		/// <summary>
		/// GetValue and FormatValue address an indicator by the same (scale index, indicator index)
		/// pair.
		/// </summary>
		double GetValue(int scaleIndex, int indicatorIndex);
		string FormatValue(int scaleIndex, int indicatorIndex);
		double MainValue { get; set; }
		Type[] ValidIndicatorTypes { get; }
		void CopyIndicatorProperties(object fromIndicator, object toIndicator);
		void AllowMainObjectRemoval(bool allow, object collection);
		bool IsIndicator(object obj);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeFillerService
	{
		bool IsFiller(object obj);
		bool IsCustomOriginFiller(object filler);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeFontService
	{
		/// <summary>
		/// Font sizes are typed as object throughout this contract, in CreateFont, DefaultFontSize
		/// and GetSize.
		/// </summary>
		object CreateFont(string fontFamily, object fontSize, FontStyle style);
		object DefaultFontSize { get; }
		FontStyle DefaultFontStyle { get; }
		FontFamily DefaultFontFamily { get; }
		FontFamily GetFamily(object obj);
		object GetSize(object obj);
		FontStyle GetStyle(object obj);
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IGaugeSectionService
	{
		/// <summary>
		/// Returns an int from adding a new section to the given scale; GetSection and
		/// GetSectionIndex work with the same (scale index, section index) pair.
		/// </summary>
		int AddNewSection(int scaleIndex);
		void GetSectionIndex(object section, out int scaleIndex, out int sectionIndex);
		object GetSection(int scaleIndex, int sectionIndex);
	}

	[SharedService(true)]
	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeServiceProvider
	{
		/// <summary>
		/// DesignerServiceProvider compares only the simple type Name of the requested type and
		/// throws NotImplementedException for types it does not serve.
		/// </summary>
		object GetService(Type type);
		/// <summary>
		/// The parameter's shape depends on the requested type; for the web forms designer service
		/// it is an object[] whose first element is the component.
		/// </summary>
		object GetParametrizedService(Type type, object parameter);
		Assembly CoreAssembly { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	[SharedService(true)]
	public interface IGaugeServiceProviderContainer
	{
		object GetProvider();
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeStripService
	{
		/// <summary>
		/// Strips are addressed by (scale index, strip index), and GetStripIndex reverses that for
		/// a strip object.
		/// </summary>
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

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IGaugeTitleService
	{
		int AddNewTitle();
		PointF GetDefaultTitleLocation();
		void SetTitleLocation(PointF location, int titleIndex);
		int GetTitleIndex(object title);
		object GetTitle(int titleIndex);
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IGaugeToolboxService
	{
		Image GetImage(Type type);
		Color TransparentColor { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeTypeService
	{
		bool IsIndicator(object obj);
		bool IsTitle(object obj);
		bool IsRelatedToDigitalPanel(object obj);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IGaugeValueFormatService
	{
		bool IsCustomValueFormat(object obj);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface IImageService
	{
		void DrawImage(Graphics g, Rectangle bounds, object obj);
		void SetImageLocation(PointF location, object obj);
		bool IsCustomSize(object obj);
		bool IsStretch(object obj);
		object GetImage(int imageIndex);
		int GetImageIndex(object image);
		void DrawCenteredImageFromStream(Graphics g, SizeF clientSize, Stream stream, bool bitmapRendering);
	}

	[GaugeServiceCategory(ServiceCategory.Core)]
	internal interface ILayoutService
	{
		bool HasAnchoredPoint(object obj);
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface ILicensingService
	{
		bool Trial { get; }
		string Message { get; }
		bool Expired { get; }
		int DaysRemaining { get; }
		string Serial { get; }
		bool CanRetrieveLicense { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IPercentageAttribute
	{
		/// <summary>
		/// Min, Max and Precision are read together from one attribute.
		/// </summary>
		float Min { get; }
		float Max { get; }
		int Precision { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IProductInfoService
	{
		string InstallPath { get; }
		string UserName { get; }
		string Company { get; }
	}

	[GaugeServiceCategory(ServiceCategory.Designer)]
	internal interface IRadialBorderService
	{
		bool IgnoreAllowableStartAndSweepAngle { get; }
		bool Visible { get; }
		float AllowableStartAngle { get; }
		float AllowableSweepAngle { get; }
	}
}
