/// <summary>
/// Holds a set of presets, each of which puts a passed-in chart into one gallery style by assigning
/// properties such as Gallery, the View3D flags, stacking, bar shape, marker shape, random-data
/// settings and the gallery-specific attribute objects. Each method takes the chart, assigns a
/// fixed group of properties and returns nothing, and the class keeps no state between calls. Most
/// presets assign only what differs from a baseline, and ResetChart writes fixed values back to a
/// shared group of common properties, so calling it before a preset stops earlier choices for those
/// properties from carrying over. Properties that ResetChart leaves alone, such as view depth and
/// angles, axis ranges, the random series count, the secondary Y axis and the gallery attributes,
/// are assigned only by the presets that name them.
/// </summary>
internal class EldevexDynamicAssembly {
    /// <summary>
    /// Plain line preset that assigns only the gallery, so marker shape, line style and data style
    /// keep whatever values they already hold. ResetChart sets markers to Many for all series.
    /// </summary>
    public void LineNormal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Lines;
    }

    /// <summary>
    /// Gives each of the first five series its own dash pattern so the lines stay apart visually,
    /// and turns markers off for all series.
    /// </summary>
    public void LineMultiStyle(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Lines;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.None;

        // Each step checks the series count before indexing Series. With three series, indices 0
        // to 2 get Solid, Dash and DashDot and the checks for 3 and 4 are skipped. Series from
        // index 5 on keep their current style, which ResetChart sets to Solid for all series.
        if (chart.Data.Series > 0)
            chart.Series[0].Line.Style = System.Drawing.Drawing2D.DashStyle.Solid;

        if (chart.Data.Series > 1)
            chart.Series[1].Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;

        if (chart.Data.Series > 2)
            chart.Series[2].Line.Style = System.Drawing.Drawing2D.DashStyle.DashDot;

        if (chart.Data.Series > 3)
            chart.Series[3].Line.Style = System.Drawing.Drawing2D.DashStyle.Dot;

        if (chart.Data.Series > 4)
            chart.Series[4].Line.Style = System.Drawing.Drawing2D.DashStyle.DashDotDot;
    }

    /// <summary>
    /// Same gallery as LineNormal, but with markers off and random data generated in the XValues
    /// style. LineCurveXY does the same for the curve gallery.
    /// </summary>
    public void LineNormalXY(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Lines;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.None;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
    }

    /// <summary>
    /// Step gallery with markers off. Unlike the line XY presets, it leaves the random-data style
    /// as it is.
    /// </summary>
    public void LineStep(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Step;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.None;
    }

    /// <summary>
    /// Curve gallery only. Markers and data style are not assigned here.
    /// </summary>
    public void LineCurve(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Curve;
    }

    public void LineCurveXY(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Curve;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.None;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
    }

    /// <summary>
    /// The 3D line, step and curve presets all enable the 3D view and set Cluster. ResetChart turns
    /// both off again.
    /// </summary>
    public void LineNormal3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Lines;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    public void LineStep3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Step;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    public void LineCurve3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Curve;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Clustered 3D line setup plus View3D.Rotated. BarOblique applies the same three flags to the
    /// bar gallery, and ResetChart clears Rotated.
    /// </summary>
    public void LineOblique(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Lines;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
        chart.View3D.Rotated = true;
    }

    /// <summary>
    /// Vertical bars with no stacking or shape change. Stacking and bar shape keep their current
    /// values, which ResetChart sets to No and Bar.
    /// </summary>
    public void SideBar(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
    }

    /// <summary>
    /// Stacked.Normal stacks series values on top of each other. The 100 variants use Stacked100
    /// instead, and every stacked bar, cylinder, cone and area preset picks one of these two
    /// values.
    /// </summary>
    public void StackBar(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100Bar(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    /// <summary>
    /// Changes only the random-data style, selecting Negative. The horizontal bar and zero-area
    /// presets use the same style.
    /// </summary>
    public void NegativePositiveBar(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.Negative;
    }

    /// <summary>
    /// Cube gallery with no further settings. Cube3D adds only the 3D view.
    /// </summary>
    public void Cube(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Cube;
    }

    /// <summary>
    /// The 3D bar presets enable the 3D view without Cluster. BarCluster and BarOblique are the bar
    /// presets that also set Cluster.
    /// </summary>
    public void SideBar3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.View3D.Enabled = true;
    }

    public void StackBar3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100Bar3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    public void Cube3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Cube;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Bars in a 3D view with Cluster set. The horizontal counterpart is BarClusterHorizontal on
    /// the Gantt gallery.
    /// </summary>
    public void BarCluster(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Clustered 3D bars with Rotated also set, matching LineOblique on the bar gallery.
    /// </summary>
    public void BarOblique(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
        chart.View3D.Rotated = true;
    }

    /// <summary>
    /// Every horizontal bar preset here uses the Gantt gallery. This one differs from Gantt only in
    /// not setting the IniValues random-data style.
    /// </summary>
    public void SideBarHorizontal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
    }

    /// <summary>
    /// Gantt gallery with random data in the IniValues style. TwoDAreaWithIniValues and
    /// ThreeDAreaWithIniValues use the same style with the area gallery.
    /// </summary>
    public void Gantt(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.IniValues;
    }

    /// <summary>
    /// Horizontal counterpart of StackBar, with Normal stacking on the Gantt gallery.
    /// </summary>
    public void StackBarHorizontal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100BarHorizontal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    /// <summary>
    /// Horizontal counterpart of NegativePositiveBar, using the Negative random-data style with the
    /// Gantt gallery.
    /// </summary>
    public void NegativePositiveBarHorizontal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.Negative;
    }

    /// <summary>
    /// Horizontal 3D presets enable the 3D view without Cluster, just as the vertical 3D bar
    /// presets do.
    /// </summary>
    public void SideBarHorizontal3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Combines the Gantt gallery, the 3D view and IniValues random data. The order of these three
    /// assignments matches none of the other presets exactly.
    /// </summary>
    public void Gantt3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.View3D.Enabled = true;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.IniValues;
    }

    public void StackBarHorizontal3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100BarHorizontal3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// The only horizontal preset that sets View3D.Cluster.
    /// </summary>
    public void BarClusterHorizontal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Negative random data with horizontal bars in a 3D view.
    /// </summary>
    public void NegativePositiveBarHorizontal3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.Negative;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// The cylinder and cone presets reuse the Bar gallery for vertical forms and Gantt for
    /// horizontal ones and change only BarShape. They combine it with the same stacking and 3D
    /// choices as the plain bar presets. ResetChart restores BarShape.Bar.
    /// </summary>
    public void SideVertCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
    }

    public void StackVertCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100VertCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    public void SideHorizCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
    }

    public void StackHorizCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100HorizCylinder(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    /// <summary>
    /// The 3D cylinder presets add View3D.Enabled to the matching 2D cylinder settings and leave
    /// Cluster unassigned.
    /// </summary>
    public void SideVertCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.View3D.Enabled = true;
    }

    public void StackVertCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100VertCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    public void SideHorizCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.View3D.Enabled = true;
    }

    public void StackHorizCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100HorizCylinder3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cylinder;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Cone presets mirror the cylinder presets one for one, with BarShape.Cone in place of
    /// Cylinder.
    /// </summary>
    public void SideVertCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
    }

    public void StackVertCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100VertCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    public void SideHorizCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
    }

    public void StackHorizCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void Stack100HorizCones(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    /// <summary>
    /// The 3D cone presets add only View3D.Enabled to the matching 2D cone settings.
    /// </summary>
    public void SideVertCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.View3D.Enabled = true;
    }

    public void StackVertCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100VertCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bar;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    public void SideHorizCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.View3D.Enabled = true;
    }

    public void StackHorizCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
        chart.View3D.Enabled = true;
    }

    public void Stack100HorizCones3D(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Gantt;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Cone;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Area gallery with no stacking or data-style change.
    /// </summary>
    public void TwoDArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
    }

    /// <summary>
    /// Normal stacking on the area gallery. TwoDStackedArea100 uses Stacked100 instead.
    /// </summary>
    public void TwoDStackedArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void TwoDStackedArea100(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    /// <summary>
    /// Area gallery with random data in the IniValues style, the same style the Gantt presets use.
    /// </summary>
    public void TwoDAreaWithIniValues(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.IniValues;
    }

    /// <summary>
    /// Area gallery with the Negative random-data style.
    /// </summary>
    public void TwoDZeroArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.Negative;
    }

    /// <summary>
    /// Uses the CurveArea gallery, which the line-area and bar-area combination presets also assign
    /// to single series.
    /// </summary>
    public void TwoDCurveArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.CurveArea;
    }

    /// <summary>
    /// The 3D area presets enable the 3D view on top of the matching 2D area settings, without
    /// Cluster.
    /// </summary>
    public void ThreeDArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.View3D.Enabled = true;
    }

    public void ThreeDStackedArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.View3D.Enabled = true;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Normal;
    }

    public void ThreeDStackedArea100(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.View3D.Enabled = true;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.Stacked100;
    }

    public void ThreeDAreaWithIniValues(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.IniValues;
        chart.View3D.Enabled = true;
    }

    public void ThreeDZeroArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.View3D.Enabled = true;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.Negative;
    }

    /// <summary>
    /// The only area preset that turns markers off, sets Cluster and fixes depth and both view
    /// angles.
    /// </summary>
    public void ThreeDClusteredArea(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Area;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.None;
        chart.View3D.Enabled = true;
        // Depth is 120 here and 60 in the surface presets. ResetChart assigns neither depth nor
        // angles, so a preset that needs other values must set them itself.
        chart.View3D.Depth = 120;
        chart.View3D.Cluster = true;
        chart.View3D.AngleX = 60;
        chart.View3D.AngleY = 240;
    }

    /// <summary>
    /// Bubble gallery only. The X and Multi variants add XValues random data or MultipleColors.
    /// </summary>
    public void TwoDBubble(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
    }

    public void TwoDBubbleX(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
    }

    /// <summary>
    /// Sets MultipleColors for all series. ResetChart sets it back to false.
    /// </summary>
    public void TwoDBubbleMulti(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
        chart.AllSeries.MultipleColors = true;
    }

    /// <summary>
    /// The 3D bubble presets add View3D.Enabled to the matching 2D bubble settings.
    /// </summary>
    public void ThreeDBubble(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
        chart.View3D.Enabled = true;
    }

    public void ThreeDBubbleX(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
        chart.View3D.Enabled = true;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
    }

    public void ThreeDBubbleMulti(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Bubble;
        chart.View3D.Enabled = true;
        chart.AllSeries.MultipleColors = true;
    }

    /// <summary>
    /// Caps the random series count at 2 before switching to the pie gallery. A count of 5 becomes
    /// 2, while 1 or 2 is left as it is, because this step only lowers the count. Every pie,
    /// doughnut and pyramid preset applies the same cap.
    /// </summary>
    public void TwoDPie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
    }

    /// <summary>
    /// The shadow setting comes through a cast of GalleryAttributes to the Pie attribute type, made
    /// after Gallery is assigned. An explicit C# cast throws InvalidCastException if the object is
    /// not of that type at that point.
    /// </summary>
    public void TwoDShadowPie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).Shadows = true;
    }

    /// <summary>
    /// Proportional exploding with a slice separation of 35. The explode presets use Single with 10
    /// instead, and the 3D pie presets reuse both pairs.
    /// </summary>
    public void TwoDSeparateSlice(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Proportional;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 35;
    }

    /// <summary>
    /// Single exploding mode with a separation of 10, set through the same Pie cast as the other
    /// pie presets.
    /// </summary>
    public void TwoDExplodePie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Single;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 10;
    }

    /// <summary>
    /// Doughnut gallery with the same two-series cap as the pie presets. No attributes are changed.
    /// </summary>
    public void TwoDDoughnutPie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Doughnut;
    }

    /// <summary>
    /// Doughnut presets also cast GalleryAttributes to the Pie attribute type, using the same
    /// Single/10 exploding pair as TwoDExplodePie.
    /// </summary>
    public void TwoDExplodeDoughnut(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Doughnut;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Single;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 10;
    }

    /// <summary>
    /// Pie gallery in a 3D view. The pie attributes are not assigned here.
    /// </summary>
    public void ThreeDPie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// 3D version of TwoDExplodePie, with Single mode and separation 10.
    /// </summary>
    public void ThreeDExplodePie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        chart.View3D.Enabled = true;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Single;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 10;
    }

    /// <summary>
    /// 3D version of TwoDSeparateSlice, with Proportional mode and separation 35.
    /// </summary>
    public void ThreeDSlicePie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pie;
        chart.View3D.Enabled = true;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Proportional;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 35;
    }

    /// <summary>
    /// Doughnut gallery in a 3D view, with the two-series cap and no attribute changes.
    /// </summary>
    public void ThreeDDoughnutPie(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Doughnut;
        chart.View3D.Enabled = true;
    }

    public void ThreeDExplodeDoughnut(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Doughnut;
        chart.View3D.Enabled = true;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).ExplodingMode = DravoTec.WinForms.Galleries.ExplodingMode.Single;
        ((DravoTec.WinForms.Galleries.Pie)chart.GalleryAttributes).SliceSeparation = 10;
    }

    /// <summary>
    /// Pyramid presets cap the random series at 2, as the pie presets do, and then set three
    /// attributes on the Pyramid attribute object.
    /// </summary>
    public void Pyramid(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        // Each pyramid preset writes all three attributes, because ResetChart assigns none of
        // them. Separation 0 gives the plain form and 5 the exploded form, and Inverted and
        // Shadow2D are true only in the variants that name them.
        pyramidAttr.Separation = 0;
        pyramidAttr.Inverted = false;
        pyramidAttr.Shadow2D = false;
    }

    /// <summary>
    /// Same as Pyramid except Separation is 5.
    /// </summary>
    public void PyramidExploded(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Separation = 5;
        pyramidAttr.Inverted = false;
        pyramidAttr.Shadow2D = false;
    }

    /// <summary>
    /// Same as Pyramid except Inverted is true.
    /// </summary>
    public void PyramidInverted(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Separation = 0;
        pyramidAttr.Inverted = true;
        pyramidAttr.Shadow2D = false;
    }

    /// <summary>
    /// Combines Inverted true with Separation 5 and no 2D shadow.
    /// </summary>
    public void PyramidExplodedInverted(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Inverted = true;
        pyramidAttr.Shadow2D = false;
        pyramidAttr.Separation = 5;
    }

    /// <summary>
    /// Same as Pyramid except Shadow2D is true.
    /// </summary>
    public void PyramidShadow(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Separation = 0;
        pyramidAttr.Shadow2D = true;
        pyramidAttr.Inverted = false;
    }

    /// <summary>
    /// Combines Shadow2D true with Separation 5, not inverted.
    /// </summary>
    public void PyramidExplodedShadow(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Shadow2D = true;
        pyramidAttr.Inverted = false;
        pyramidAttr.Separation = 5;
    }

    /// <summary>
    /// Enables the 3D view right after the gallery switch, with the plain attribute values of
    /// Pyramid.
    /// </summary>
    public void Pyramid3D(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        chart.View3D.Enabled = true;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Separation = 0;
        pyramidAttr.Shadow2D = false;
        pyramidAttr.Inverted = false;
    }

    /// <summary>
    /// 3D view with Separation 5, not inverted and no 2D shadow.
    /// </summary>
    public void PyramidExploded3D(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        chart.View3D.Enabled = true;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Shadow2D = false;
        pyramidAttr.Inverted = false;
        pyramidAttr.Separation = 5;
    }

    /// <summary>
    /// Enables the 3D view after the attributes rather than before, with Inverted true and
    /// Separation 0.
    /// </summary>
    public void PyramidInverted3D(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Separation = 0;
        pyramidAttr.Inverted = true;
        pyramidAttr.Shadow2D = false;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// 3D view with Inverted true and Separation 5.
    /// </summary>
    public void PyramidExplodedInverted3D(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series > 2)
            chart.RandomData.Series = 2;

        chart.Gallery = DravoTec.WinForms.Gallery.Pyramid;
        DravoTec.WinForms.Galleries.Pyramid pyramidAttr = ((DravoTec.WinForms.Galleries.Pyramid)chart.GalleryAttributes);
        pyramidAttr.Inverted = true;
        pyramidAttr.Shadow2D = false;
        pyramidAttr.Separation = 5;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Scatter gallery with random data in the XValues style. Each scatter preset sets this style.
    /// </summary>
    public void TwoDScatter(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Scatter;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
    }

    /// <summary>
    /// Also switches all series to the Star4 marker. ResetChart sets markers back to Many.
    /// </summary>
    public void TwoDScatterMultiple(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Scatter;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.Star4;
    }

    /// <summary>
    /// The RandomDataStyles values are combined with a bitwise OR, so the XValues and Negative
    /// styles are both requested at once.
    /// </summary>
    public void TwoDScatterZero(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Scatter;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues | DravoTec.WinForms.RandomDataStyles.Negative;
    }

    /// <summary>
    /// The financial presets raise RandomData.Points to 30, up from the 10 that ResetChart sets,
    /// and change nothing else besides the gallery.
    /// </summary>
    public void TwoDOHLCFin(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.OpenHighLowClose;
        chart.RandomData.Points = 30;
    }

    public void TwoDHiLowCloseFin(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.HighLow;
        chart.RandomData.Points = 30;
    }

    public void TwoDCandleStickFin(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Candlestick;
        chart.RandomData.Points = 30;
    }

    /// <summary>
    /// Raises the random series count to at least 20 and fixes the point count at 20, giving at
    /// least 20 series of 20 points each. A count of 5 becomes 20 and a count of 25 stays 25,
    /// because this check only raises it.
    /// </summary>
    public void Surface(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;

        // Enables the 3D view with depth 60 and both angles at 30 before the gallery switch.
        // ResetChart assigns none of the depth or angle values.
        chart.View3D.Enabled = true;
        chart.View3D.Depth = 60;
        chart.View3D.AngleX = 30;
        chart.View3D.AngleY = 30;

        chart.Gallery = DravoTec.WinForms.Gallery.Surface;
        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);
        // Sets Colors to null, with contour lines shown and grid lines hidden. SurfaceMulti and
        // SurfaceWireframe differ only in the colors array and these two flags.
        surfaceAttr.Colors = null;
        surfaceAttr.ShowGridLines = false;
        surfaceAttr.ShowContourLines = true;
    }

    /// <summary>
    /// Same series count, point count and 3D view as Surface, but colors the surface from the
    /// chart's own series colors.
    /// </summary>
    public void SurfaceMulti(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;

        chart.View3D.Enabled = true;
        chart.View3D.Depth = 60;
        chart.View3D.AngleX = 30;
        chart.View3D.AngleY = 30;

        chart.Gallery = DravoTec.WinForms.Gallery.Surface;
        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);
        // Copies the colors of series 0, 1 and 2 into a three-entry array, so the chart must have
        // at least three series at this point. Unlike the combination presets, it reads these
        // indices without a count check.
        System.Drawing.Color[] pcols = new System.Drawing.Color[3];
        pcols[0] = chart.Series[0].Color;
        pcols[1] = chart.Series[1].Color;
        pcols[2] = chart.Series[2].Color;
        
        surfaceAttr.Colors = pcols;
        
        surfaceAttr.ShowGridLines = false;
        surfaceAttr.ShowContourLines = false;
    }

    /// <summary>
    /// Same setup as Surface, but with a single transparent color and grid lines instead of contour
    /// lines.
    /// </summary>
    public void SurfaceWireframe(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;

        chart.View3D.Enabled = true;
        chart.View3D.Depth = 60;
        chart.View3D.AngleX = 30;
        chart.View3D.AngleY = 30;

        chart.Gallery = DravoTec.WinForms.Gallery.Surface;
        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);
        // A one-entry array holding only Transparent, paired with grid lines on and contour lines
        // off.
        System.Drawing.Color[] pcols = new System.Drawing.Color[1];
        pcols[0] = System.Drawing.Color.Transparent;

        surfaceAttr.Colors = pcols;

        surfaceAttr.ShowGridLines = true;
        surfaceAttr.ShowContourLines = false;
    }

    /// <summary>
    /// Uses the Contour gallery with the same series and point counts as the surface presets but
    /// without enabling the 3D view. Its attributes are still cast to the Surface attribute type.
    /// </summary>
    public void Contour(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;
        chart.Gallery = DravoTec.WinForms.Gallery.Contour;

        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);
        surfaceAttr.Colors = null;
        surfaceAttr.ShowGridLines = false;
        surfaceAttr.ShowContourLines = true;
    }

    /// <summary>
    /// Contour version of SurfaceMulti, using the same three series colors and with both line flags
    /// off.
    /// </summary>
    public void ContourMulti(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;
        chart.Gallery = DravoTec.WinForms.Gallery.Contour;
        
        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);

        // Like SurfaceMulti, reads Series[0] to Series[2] directly, so at least three series must
        // exist here.
        System.Drawing.Color[] pcols = new System.Drawing.Color[3];
        pcols[0] = chart.Series[0].Color;
        pcols[1] = chart.Series[1].Color;
        pcols[2] = chart.Series[2].Color;

        surfaceAttr.Colors = pcols;

        surfaceAttr.ShowGridLines = false;
        surfaceAttr.ShowContourLines = false;
    }

    /// <summary>
    /// Contour gallery with a single transparent color and only contour lines shown.
    /// </summary>
    public void ContourLines(DravoTec.WinForms.Chart chart) {
        if (chart.RandomData.Series < 20)
            chart.RandomData.Series = 20;

        chart.RandomData.Points = 20;
        chart.Gallery = DravoTec.WinForms.Gallery.Contour;

        DravoTec.WinForms.Galleries.Surface surfaceAttr = ((DravoTec.WinForms.Galleries.Surface)chart.GalleryAttributes);
        System.Drawing.Color[] pcols = new System.Drawing.Color[1];
        pcols[0] = System.Drawing.Color.Transparent;

        surfaceAttr.Colors = pcols;
        surfaceAttr.ShowGridLines = false;
        surfaceAttr.ShowContourLines = true;
    }

    /// <summary>
    /// The Radar presets assign all five radar attributes: Shadows, Clockwise, Circular, FillArea
    /// and ShowLines. ResetChart assigns none of them, so every radar and polar preset writes each
    /// one.
    /// </summary>
    public void RadarNormal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        // Sets the plot area to White. ResetChart puts PlotAreaColor back to Color.Empty.
        chart.PlotAreaColor = System.Drawing.Color.White;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Shadows = false;
        radarAttr.Clockwise = true;
        radarAttr.Circular = false;
        radarAttr.FillArea = false;
        radarAttr.ShowLines = true;
    }

    /// <summary>
    /// Same as RadarNormal except FillArea is true and ShowLines is false.
    /// </summary>
    public void RadarFilled(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        chart.PlotAreaColor = System.Drawing.Color.White;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Shadows = false;
        radarAttr.Clockwise = true;
        radarAttr.FillArea = true;
        radarAttr.ShowLines = false;
        radarAttr.Circular = false;
    }

    /// <summary>
    /// Both FillArea and ShowLines are false, with the other radar attributes as in RadarNormal.
    /// </summary>
    public void RadarDots(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        chart.PlotAreaColor = System.Drawing.Color.White;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Shadows = false;
        radarAttr.Clockwise = true;
        radarAttr.Circular = false;
        radarAttr.FillArea = false;
        radarAttr.ShowLines = false;
    }

    /// <summary>
    /// The polar presets use the Radar gallery with XValues random data, Circular set and Clockwise
    /// cleared, and fix the X axis to the range 0 to 360. ResetChart does not assign the axis
    /// limits.
    /// </summary>
    public void PolarNormal(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
        chart.AxisX.Max = 360;
        chart.AxisX.Min = 0;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Shadows = false;
        radarAttr.Clockwise = false;
        radarAttr.Circular = true;
        radarAttr.FillArea = false;
        radarAttr.ShowLines = false;
    }

    /// <summary>
    /// Same as PolarNormal except FillArea is true.
    /// </summary>
    public void PolarFilled(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
        chart.AxisX.Max = 360;
        chart.AxisX.Min = 0;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Shadows = false;
        radarAttr.Clockwise = false;
        radarAttr.Circular = true;
        radarAttr.FillArea = true;
        radarAttr.ShowLines = false;
    }

    /// <summary>
    /// Of the three polar presets, only this one sets the plot area to White. It turns on ShowLines
    /// and Shadows.
    /// </summary>
    public void PolarShadow(DravoTec.WinForms.Chart chart) {
        chart.Gallery = DravoTec.WinForms.Gallery.Radar;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.XValues;
        chart.PlotAreaColor = System.Drawing.Color.White;
        chart.AxisX.Max = 360;
        chart.AxisX.Min = 0;

        DravoTec.WinForms.Galleries.Radar radarAttr = ((DravoTec.WinForms.Galleries.Radar)chart.GalleryAttributes);
        radarAttr.Clockwise = false;
        radarAttr.Circular = true;
        radarAttr.FillArea = false;
        radarAttr.ShowLines = true;
        radarAttr.Shadows = true;
    }

    /// <summary>
    /// The combination presets assign a gallery to individual series rather than to chart.Gallery,
    /// and each index is guarded by the series count. Here series 0 and 1 get lines and series 2
    /// gets bars. With two series only indices 0 and 1 change, and series from index 3 on are not
    /// touched.
    /// </summary>
    public void TwoDBarLineCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.Bar;
    }

    /// <summary>
    /// Scatter for series 0 and 1 and lines for series 2. The random-data style is not changed
    /// here, unlike the scatter presets.
    /// </summary>
    public void TwoDScatterLineCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Scatter;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Scatter;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.Lines;
    }

    /// <summary>
    /// Lines for series 0 and 1 and CurveArea for series 2.
    /// </summary>
    public void TwoDLineAreaCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.CurveArea;
    }

    /// <summary>
    /// Bars for series 0 and 1 and CurveArea for series 2.
    /// </summary>
    public void TwoDBarAreaCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Bar;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Bar;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.CurveArea;

        // Shows the secondary Y axis. ResetChart does not assign AxisY2, so it stays as assigned
        // here.
        chart.AxisY2.Visible = true;
    }

    /// <summary>
    /// Same per-series galleries as TwoDBarLineCombo, plus the 3D view with Cluster set.
    /// </summary>
    public void ThreeDBarLineCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.Bar;

        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Same per-series galleries as TwoDScatterLineCombo, in a clustered 3D view.
    /// </summary>
    public void ThreeDScatterLineCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Scatter;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Scatter;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.Lines;

        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Same per-series galleries as TwoDLineAreaCombo, in a clustered 3D view.
    /// </summary>
    public void ThreeDLineAreaCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Lines;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.CurveArea; ;


        chart.View3D.Enabled = true;
        chart.View3D.Cluster = true;
    }

    /// <summary>
    /// Unlike the 2D bar-area combo, series 0 is the curve area and series 1 and 2 are bars. It
    /// shows the secondary Y axis and enables the 3D view without Cluster.
    /// </summary>
    public void ThreeDBarAreaCombo(DravoTec.WinForms.Chart chart) {
        if (chart.Data.Series > 0)
            chart.Series[0].Gallery = DravoTec.WinForms.Gallery.CurveArea;

        if (chart.Data.Series > 1)
            chart.Series[1].Gallery = DravoTec.WinForms.Gallery.Bar;

        if (chart.Data.Series > 2)
            chart.Series[2].Gallery = DravoTec.WinForms.Gallery.Bar;

        chart.AxisY2.Visible = true;
        chart.View3D.Enabled = true;
    }

    /// <summary>
    /// Writes fixed values to the properties the presets change most often. It turns the 3D flags
    /// off, clears stacking, sets solid lines, the plain bar shape and the Lines gallery for all
    /// series, clears the random-data style, sets the default plot color, many markers, 10 random
    /// points, no data file and single colors. It does not assign RandomData.Series, so the pie and
    /// pyramid cap and the surface raise are not undone here.
    /// </summary>
    public void ResetChart(DravoTec.WinForms.Chart chart) {
        chart.View3D.Cluster = false;
        chart.View3D.Rotated = false;
        chart.View3D.Enabled = false;
        chart.AllSeries.Stacked = DravoTec.WinForms.Stacked.No;
        chart.AllSeries.Line.Style = System.Drawing.Drawing2D.DashStyle.Solid;
        chart.AllSeries.BarShape = DravoTec.WinForms.BarShape.Bar;
        // Sets the gallery through AllSeries rather than chart.Gallery, which is also where the
        // combination presets change individual series.
        chart.AllSeries.Gallery = DravoTec.WinForms.Gallery.Lines;
        chart.RandomData.Style = DravoTec.WinForms.RandomDataStyles.None;
        chart.PlotAreaColor = System.Drawing.Color.Empty;
        chart.AllSeries.MarkerShape = DravoTec.WinForms.MarkerShape.Many;
        // Brings the point count back to 10 after the financial presets set 30 and the surface and
        // contour presets set 20.
        chart.RandomData.Points = 10;
        // Clears RandomData.File, which no preset in this class assigns.
        chart.RandomData.File = null;
        chart.AllSeries.MultipleColors = false;
    }

}
