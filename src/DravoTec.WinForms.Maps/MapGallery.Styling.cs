/*
 * Applies styling from attribute sets to the annotations of map elements: fill, hatch pattern and
 * border for region polygons, and text colour, font and visibility for labels. StyleElement is the
 * entry point. It styles an element's boundary and then its label. It then climbs the ParentIndex
 * chain, restyling each ancestor's label and restoring ancestor fonts, and finally settles the
 * element's own font. Label visibility depends on the shared fields withinDrillDown, detailLevel
 * and LabelStylesSettings. The remaining helpers reset labelsCache, switch the map data's DualData
 * flag and copy originalLegends back into Labels.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Annotation;

#pragma warning disable 1591

namespace DravoTec.WinForms.Maps {
	#region Gallery
	public partial class MapGallery:IGalleryTypeEx,IPersistable,IScrollBarContainer,IGalleryTypeHitTest { 
		#region StyleAnnotation
		/// <summary>
		/// Dispatches on the exact runtime type, so subclasses of the three annotation types are
		/// skipped. Groups recurse, and text goes to ConfigureLabel. Polygons with more than two
		/// vertices get fill and border, those with exactly two get only visibility and a border
		/// colour, and those with fewer get nothing.
		/// </summary>
		private void StyleAnnotation(MapElement element, AnnotationObject annotation, AttributesBase attributes, bool withPath, int level, bool keepFont) {
			if (attributes==null) {
				return;
			}
			if (annotation==null) {
				return;
			}
			Type type=annotation.GetType();
			if (type==typeof(AnnotationGroup)) { 
				foreach(AnnotationObject ao in (annotation as AnnotationGroup).List) { 
					StyleAnnotation(element,ao,attributes,withPath,level,keepFont);
				}
				return;
			}
			else if (type==typeof(AnnotationText)) { 
				ConfigureLabel(element,(AnnotationText)annotation,attributes,level,withPath,keepFont);
				return;
			}
			else if (type!=typeof(AnnotationPolygon)) { 
				return;
			}
			AnnotationPolygon polygon=(AnnotationPolygon)annotation;
			if (polygon.NumVertex!=2) { 
				if (polygon.NumVertex>2) {
					ApplyFillAndBorder(polygon,attributes);
				}
				return;
			}
			// Visibility is decided first, so a two-vertex polygon that ends up hidden keeps its
			// old border.
			UpdateLabelVisibility(polygon,attributes,level);
			if (!polygon.Visible) { 
				return;
			}
			if (attributes.border.color.IsEmpty) { 
				return;
			}
			Line line=polygon.Border;
			// The existing border is reused only when the RegionBorder flag is set and a border
			// exists; otherwise a new Line is created and given the gallery's ambient before use.
			if (!attributes.IsFlag(AttributesFlags.RegionBorder) || line==null) { 
				line=new Line(ElementColor.Border);
				((IRequiresAmbient)line).SetAmbient(Ambient);
			} 
			// A non-empty backColor overrides the attribute border colour with
			// RegionAlternateTextColor.
			if (!backColor.IsEmpty) { 
				line.Color=RegionAlternateTextColor;
			}
			else { 
				line.Color=attributes.border.color;
			}
			polygon.Border=line;
			polygon.Refresh();
		}

		#endregion
		#region StyleElement
		private void StyleElement(MapElement element,AttributesBase attributes) {
			if (attributes==null) {
				return;
			}
			if (element==null) {
				return;
			}
			if (!element.ShowRegion) {
				return;
			}
			if (attributes.link!=null) {
				element.Link=attributes.link;
			}
			// A group boundary is handed to UpdateElement one level deeper than the element, a
			// plain polygon is filled directly, and any other boundary type is left alone.
			Type boundaryType=element.Boundary.GetType();
			if (boundaryType==typeof(AnnotationGroup)) {
				UpdateElement(element,element.Boundary,attributes,element.TextWithPath,element.Level+1);
			}
			else if (boundaryType==typeof(AnnotationPolygon)) {
				ApplyFillAndBorder(element.Boundary,attributes);
			}
			if (element.Text==null) {
				return;
			}
			Type type=element.Text.GetType();
			if (type==typeof(AnnotationGroup)) {
				if (element.ShowRegion) {
					UpdateElement(element,element.Text,attributes,true,element.Level);
				}
			} 
			else if (type==typeof(AnnotationText) && element.ShowRegion) { 
				StyleLabel(element,(AnnotationText)element.Text,attributes,element.Level,element.TextWithPath);
			}
			// Walks up to the root, where ParentIndex is -1. For example, with element 5 whose
			// parent is 2 and where 2 has ParentIndex -1, the loop runs once. Ancestor labels are
			// restyled with keepFont true, so only colour and visibility change, and their SvgFont
			// is then restored and marked Primary.
			MapElement parent=element;
			while (parent.ParentIndex != -1) {
				parent = elements[parent.ParentIndex];
				type=parent.Text.GetType();
				if (type==typeof(AnnotationGroup) && parent.ShowRegion) {
					StyleAnnotation(parent,parent.Text,attributes,true,parent.Level,true);
				}
				else if (type==typeof(AnnotationText) && parent.ShowRegion) {
					AnnotationText label=(AnnotationText)parent.Text;
					// An ancestor label is reconfigured only while its visibility already matches
					// the requested label visibility.
					if (label.Visible==attributes.pointLabels.visible) {
						ConfigureLabel(parent,label,attributes,parent.Level,parent.TextWithPath,true);
					}
				}
				if (parent.SvgFont!=null && parent.Font!=parent.SvgFont) {
					parent.ApplyFont(parent.SvgFont);
					parent.ElementFont=MapSelectionMode.Primary;
				}
			}
			// The font is settled last, after ancestors, so the element's own font choice is the
			// final one.
			ApplyLabelFont(element,attributes);
		}
		#endregion
		#region ApplyFillAndBorder
		private void ApplyFillAndBorder(AnnotationObject annotation, AttributesBase attributes) {
			Line line=null;
			// Hatch and Pattern modes paint the pattern in alternateColor. Other modes use the
			// plain colour and reset Pattern to HatchStyle -1 when it holds anything else.
			bool pattern=(attributes.fillMode==FillMode.Hatch) || (attributes.fillMode==FillMode.Pattern);
			if (pattern) { 
				annotation.Pattern=attributes.pattern;
				annotation.Color=attributes.alternateColor;
			}
			else { 
				annotation.Color=attributes.color;
				if (annotation.Pattern!=(HatchStyle)(-1)) {
					annotation.Pattern=(HatchStyle)(-1);
				}
			}
			line=annotation.Border;
			if (!attributes.IsFlag(AttributesFlags.RegionBorder) || line==null) { 
				line=new Line(ElementColor.Border);
				((IRequiresAmbient)line).SetAmbient(Ambient);
			}
			// Without ShowRegionBorders the border takes the fill colour and so blends in. For
			// example, with Hatch mode and the flag set, the fill is alternateColor and the border
			// is attributes.color.
			if ((labelStyles&LabelStyles.ShowRegionBorders)==0) {
				line.Color=annotation.Color;
			} 
			else if (pattern) {
				line.Color=attributes.color;
			}
			else {
				line.Color=attributes.border.color;
			}
			// The width is truncated, so a width of 1.8 draws as 1.
			line.Width=(int)attributes.border.width;
			line.Style=attributes.border.dashStyle;
			annotation.Border=line;
			annotation.Refresh();
		}
		#endregion
		#region UpdateLabelVisibility
		/// <summary>
		/// Rules apply in order of precedence. During drill-down visibility is left untouched, and
		/// ShowNothing hides everything. Otherwise levels are filtered against detailLevel: with
		/// detailLevel 2 and DontShowParentLevels, level 1 is hidden and level 3 follows
		/// pointLabels.visible.
		/// </summary>
		private void UpdateLabelVisibility(AnnotationObject annotation, AttributesBase attributes, int level) {
			if (withinDrillDown) {
				return;
			}
			if (LabelStylesSettings.ShowNothing) {
				annotation.Visible=false;
				return;
			}
			if (LabelStylesSettings.ShowThisLevelOnly) {
				if (level!=detailLevel) { 
					annotation.Visible=false;
				}
				else { 
					annotation.Visible=attributes.pointLabels.visible;
				}
			} 
			else if (LabelStylesSettings.DontShowParentLevels) {
				if (level>=detailLevel) {
					annotation.Visible=attributes.pointLabels.visible;
				}
				else {
					annotation.Visible=false;
				}
			} 
			else {
				annotation.Visible=attributes.pointLabels.visible;
			}
		}
		#endregion
		#region ApplyLabelFont
		private void ApplyLabelFont(MapElement element, AttributesBase attributes) {
			// Acts only when the element's text visibility matches the requested one. An explicit
			// font wins and marks the element Unspecified. Otherwise a non-Primary element gets
			// the chart font and is marked Secondary, while a Primary one gets its SvgFont back.
			if (element.VisibleText!=attributes.pointLabels.visible) {
				return;
			}
			if (attributes.pointLabels.font!=null) {
				element.ApplyFont(attributes.pointLabels.font);
				element.ElementFont=MapSelectionMode.Unspecified;
				return;
			}
			if (element.ElementFont!=MapSelectionMode.Primary) {
				element.ApplyFont(map.Chart.Font);
				element.ElementFont=MapSelectionMode.Secondary;
				return;
			}
			if (element.SvgFont!=null && element.Font!=element.SvgFont) {
				element.ApplyFont(element.SvgFont);
				element.ElementFont=MapSelectionMode.Primary;
			}
		}
		#endregion
		#region SetLabelText
		private void SetLabelText(AnnotationObject annotation, string text) {
			AnnotationText annotationText=(AnnotationText)annotation;
			if (annotationText==null) {
				return;
			}
			// Identical text returns early, skipping the resize and refresh.
			if (annotationText.Text==text) { 
				return;
			}
			if (LabelStylesSettings.ShowNothing) { 
				annotationText.Visible=false;
			}
			annotationText.Text=text;
			annotationText.SizeToFit();
			annotationText.Refresh();
		}
		#endregion
		#region StyleLabel
		private void StyleLabel(MapElement element, AnnotationText label, AttributesBase attributes, int level, bool withPath) 
		{
			ConfigureLabel(element, label, attributes, level, withPath, false);
		}

		/// <summary>
		/// With a path, the text colour is RegionAlternateTextColor. Without one, the attribute
		/// colour is used, or black when that colour is empty. keepFont stops before any font
		/// change. A new Font is built only when family, size or style differ.
		/// </summary>
		private void ConfigureLabel(MapElement element, AnnotationText label, AttributesBase attributes, int level, bool withPath, bool keepFont)
		{
			UpdateLabelVisibility(label,attributes,level);
			MapElement mapElement=null;
			// Below the deepest level, the path setting comes from the element found by this
			// label's display text, which overrides the caller's withPath.
			if (detailLevel<MaxDetailLevel)
			{
				mapElement=FindElementByLabel(label.Text,LabelLinkSearchTypes.FromDisplay);
				if (mapElement!=null) {
					withPath=mapElement.TextWithPath;
				}
			}
			if (!label.Visible) {
				return;
			}
			if (!withPath) {
				if (attributes.pointLabels.textColor.IsEmpty) { 
					label.TextColor=Color.Black;
				}
				else {
					label.TextColor=attributes.pointLabels.textColor;
				}
			}
			else {
				label.TextColor=RegionAlternateTextColor;
			}
			element.ApplyAttributes(attributes);
			if (keepFont) {
				return;
			}
			if (attributes.pointLabels.font!=null) {
				Font font=attributes.pointLabels.font;
				if (label.Font==null || !label.Font.FontFamily.Equals(font.FontFamily) || label.Font.Size!=font.Size || label.Font.Style!=font.Style) {
					label.Font=new Font(font.FontFamily,font.Size,font.Style);
				}
			}
		}
		#endregion
		#region RefreshLabels
		private void RefreshLabels() {
			UpdateLabelSource(false);
		}

		/// <summary>
		/// Always drops labelsCache. At the deepest level any active dual data is switched off.
		/// Labels are copied only when asked and exactly one level above the deepest; for example,
		/// with MaxDetailLevel 3, detailLevel must be 2.
		/// </summary>
		private void UpdateLabelSource(bool copyLabels) {
			labelsCache=null;
			if (mapData!=null && mapData.DualData && detailLevel==MaxDetailLevel) { 
				SetDualData(false);
			}
			if (!copyLabels) {
				return;
			}
			if (detailLevel+1==MaxDetailLevel) {
				CopyLabels();
			}
		}
		#endregion
		#region RemoveLabelTitle
		private void RemoveLabelTitle()
		{
			// -1 marks that no title is held; resetting it makes a repeated call do nothing.
			if (currentTitleIndex != -1)
			{
				map.Chart.Titles.RemoveAt(currentTitleIndex);
				currentTitleIndex = -1;
			}
		}
		#endregion
		#region CopyLabels
		private void CopyLabels() {
			// Both originalLegends and Labels must be non-empty before Labels is cleared and
			// refilled by index from 0 in legend order.
			if (originalLegends==null || originalLegends.Length<=0) {
				return;
			}
			if (Labels.Count<=0) {
				return;
			}
			int index=0;
			Labels.Clear();
			foreach (string label in originalLegends) {
				Labels[index]=label;
				index++;
			}
		}
		#endregion
		#region SetDualData
		private void SetDualData(bool value) {
			// With no mapData, dualDataSet keeps its previous value.
			if (mapData==null) {
				return;
			}
			if (mapData.DualData!=value) {
				mapData.DualData=value;
			}
			// dualDataSet is set even when DualData already had the requested value.
			dualDataSet=value;
		}
		#endregion
	}
	#endregion
}
#pragma warning restore 1591
