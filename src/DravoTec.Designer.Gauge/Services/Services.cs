/*
 * Declares service interfaces for the gauge designer, each tagged with the platform it serves: six
 * are shared and one is for Web Forms only. Some are fetched by type from the renderer's service
 * provider, as the sliders do for applied angles. They cover applied radial scale angles,
 * rendering options, the mapping between system and user coordinates, style categories, style
 * editor layout and state, and Web Forms designer HTML and verbs.
 */
namespace DravoTec.Designer.Gauge.Services
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IRadialScaleAppliedAnglesService
    {
        float AppliedStartAngle(int scaleIndex);

        float AppliedSweepAngle(int scaleIndex);

        /// <summary>
        /// RadialSweepPointer calls this before reading AppliedStartAngle and AppliedSweepAngle for
        /// the same scale index.
        /// </summary>
        void FixStartAngle(int scaleIndex);
    }

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IRenderingOptionService
    {
        bool IsOptionInitiallyRendered(string option);

        void SetOption(string option, bool value);

        void MakeRenderingOptionVisible(object obj, string option, bool visible);

        string GetStylePerformanceContextFromRenderingOptions(StringCollection options);
    }

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IRenderingSystemService
    {
        Matrix CreateInitialTransform();

        Size ContextSize { get; }

        PointF UserCenter { get; }

        RectangleF UserBoundingBox { get; }

        /// <summary>
        /// These convert between system (drawing) coordinates and user coordinates; markers store
        /// positions in system space and report user values.
        /// </summary>
        PointF ToSystemPoint(PointF pt);

        PointF ToUserPoint(PointF pt);

        SizeF ToUserSize(SizeF systemSize);

        /// <summary>
        /// These convert a user length along one axis to system space; RectangleMarker adds the
        /// result to UserCenter to place a corner.
        /// </summary>
        float ToSystemWidth(float userWidth);

        float ToSystemHeight(float userHeight);

        /// <summary>
        /// When this is true, the markers swap axes when reporting values.
        /// </summary>
        bool IsVerticalRenderingSystem { get; }

        bool IsRadialRenderingSystem { get; }

        bool IgnoreAllowableStartAndSweepAngle { get; }

        float AllowableStartAngle { get; }

        float AllowableSweepAngle { get; }
    }

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IStyleCategoryService
    {
        string[] Categories { get; }

        string GetStyleCategory(object style);

        object[] GetStylesInCategory(string category);

        string Description { get; }
    }

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IStyleEditorAttribute
    {
        string RenderingOptionServiceName { get; }

        int Columns { get; }

        int DisplayedRows { get; }

        float SvgRatioBetweenHeightAndWidth { get; }

        string[] RenderingOptions { get; }
    }

    [ServiceAvailability(ServicePlatform.Shared)]
    internal interface IStyleEditorService
    {
        void AddStyle(object style);

        void LoadStyles();

        Color FontColor(bool highlight);

        Color BackColor { get; }

        bool ContainsStyle(object style);

        /// <summary>
        /// Returns the style's column and row in the editor grid through the out parameters.
        /// </summary>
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

    /// <summary>
    /// Available only on the Web Forms platform, unlike the shared services above.
    /// </summary>
    [ServiceAvailability(ServicePlatform.WebForms)]
    internal interface IWebFormsGaugeControlDesignerService
    {
        string GetPersistInnerHtml(string sBase);

        void ReleaseResources();

        string GetDesignTimeHtml();

        void AppendVerbs(DesignerVerbCollection verbs);

        void ReplaceProperty(object objDesigner, IDictionary properties, string sName, Attribute[] attrExtra, bool bCopyAttributes, string sNewName);
    }
}
