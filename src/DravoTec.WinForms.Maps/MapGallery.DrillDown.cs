/*
 * Maps mouse positions to map elements and drives drill-down navigation for the map gallery.
 * HitTestAnnotation turns a control point into a model point and walks nested annotation groups
 * down to the owning element. The Find methods resolve a label through the label links, and
 * FindElementInHierarchy climbs to the element shown at the current detail level. DrillDown zooms
 * to an element, pushes a DrillDownElement holding the current map rectangle onto drillDownStack
 * and raises the drill events, while NotifyDrillDown and PopDrillDown unwind the whole stack.
 * These methods share zooming, detailLevel, drillDownElement, mapRectangle and clipRectangle, and
 * ResetDrillState clears isFramed and the scroll positions after a change.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps { 
	#region MapGallery

	public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest {
		#region MapGallery-Operations
		#region MapGallery-Access
		/// <summary>
		/// Returns the innermost map element hit at the point, or the last object the annotation
		/// hit test returned when no element owns it (null if nothing was hit); lvl gets the found
		/// element's level, or 0.
		/// </summary>
		internal object HitTestAnnotation( int x, int y, out int lvl ) {
			Point pt;
			double xData, yData;
			HitFlag flag;

			MapElement meRet;

			AnnotationListBase list;
			AnnotationObject obj;

			lvl = 0;

			// Model point, with the scale and offsets the map was drawn with (LayoutMap)
			if ( !zooming ) {
				// When not zoomed, the model point is the mouse position minus the offset of the
				// centred map and the chart origin, divided by the map's scale; e.g. x=250,
				// offsetX=50, left=0, scale=2 gives 100.
				pt = new Point( (int) ((x - offsetX - ScaleInfo.m_rcChart.left) / scaleX),
								(int) ((y - offsetY - ScaleInfo.m_rcChart.top) / scaleX) );
			}
			else {
				// When zoomed, the base offset and base scale of the zoomed view are used (the
				// scroll bars at the right and bottom do not move the drawing).
				xData = x - ScaleInfo.m_rcChart.left - baseOffsetX;
				yData = y - ScaleInfo.m_rcChart.top - baseOffsetY;
				pt = new Point( (int) (xData / baseScale), (int) (yData / baseScale) );
			}

			flag = HitFlag.None;
			list = annotations.List;
			meRet = null;

			// hit most outer first
			do {
				obj = list.HitTest( pt, ref flag );
				if ( obj == null ) break;

				// Only an exact AnnotationGroup is descended into, and a subclass is not. Any
				// other hit ends the descent unless a matching element below the detail level
				// supplies its own group.
				if ( obj.GetType() == typeof( AnnotationGroup ) )
					list = ((AnnotationGroup) obj).List;
				else
					list = null;

				// find the map element owning the hit object
				foreach ( MapElement me in elements ) {
					// Reference comparison: an element matches when the hit object is its boundary
					// or its text annotation.
					if ( (object) me.Boundary == (object) obj || (object) me.Text == (object) obj ) {
						lvl = me.Level;
						meRet = me;
						// With detailLevel 2, a hit on a level-1 element continues into its group,
						// and a hit on a level-2 element stops the loop.
						if ( lvl < detailLevel && me.Boundary.GetType() == typeof( AnnotationGroup ) )
							list = ((AnnotationGroup) me.Boundary).List;
						break;
					}
				}
			} while ( lvl < detailLevel && list != null );

			if ( meRet != null ) return meRet;
			return obj;
		}
		/// <summary>
		/// A null result from the label links means no match and yields null; otherwise the data
		/// text is looked up by culture at any level.
		/// </summary>
		internal MapElement FindElementByLabel( string s, LabelLinkSearchTypes searchStrategy ) {
			string dataText = s;
			if ( labelLinks != null )
				dataText = labelLinks.FindDataText( s, searchStrategy );

			if ( dataText == null )
				return null;

			return elements.FindElement( dataText, Culture );
		}
		internal MapElement FindElementInHierarchy( string s, LabelLinkSearchTypes searchStrategy ) {
			string dataText = s;
			if ( labelLinks != null )
				dataText = labelLinks.FindDataText( s, searchStrategy ); // local to draw

			if ( dataText == null )
				return null;

			MapElement me = elements.FindElement( dataText, Culture ); // name
			if ( me == null )
				return null;

			// Climbs parent links until the element is at the current detail level or has no
			// parent, so a finer element's label selects its visible ancestor.
			while ( me.Level > DetailLevel && me.ParentIndex != -1 )
				me = elements[ me.ParentIndex ];

			// ok
			return me;
		}
		/// <summary>
		/// Unlike FindElementInHierarchy, converts the map data first when it has not been
		/// converted yet.
		/// </summary>
		internal MapRegion FindRegionByLabel( string s, LabelLinkSearchTypes searchStrategy ) {
			if ( !dataConverted )
				ConvertDataAndCheck( true );
			return FindElementInHierarchy( s, searchStrategy );
		}
		/// <summary>
		/// Marks a visible element as the pending drill target and switches to zoom mode without
		/// touching the detail level or the stack; returns false for a null or hidden element.
		/// </summary>
		internal bool SelectElement( MapElement me ) {
			bool ret = false;
			if ( me != null && me.ShowRegion ) {
				drillDownElement = me;
				drillPending = true;
				ResetDrillState();
				zooming = true;
				ret = true;
				ResetZoomState();
			}
			return ret;
		}
		/// <summary>
		/// Does nothing when no element is reported as zoomed.
		/// </summary>
		internal void ResetSelection() {
			MapElement me = elements.FindZoomedElement();
			if ( me == null )
				return;
			me.ResetZoom();
			UpdateElementStyles();
			Repaint( RepaintFlags.VisibleArea );
		}
		internal void SelectByLabel( string s ) {
			SelectLabel( s, LabelLinkSearchTypes.FromData );
		}
		/// <summary>
		/// An unknown label passes null, which DrillDown rejects, though it still resets the drill
		/// state.
		/// </summary>
		internal void SelectLabel( string s, LabelLinkSearchTypes searchStrategy ) {
			MapElement me = FindElementInHierarchy( s, searchStrategy );
			DrillDown( me );
		}
		/// <summary>
		/// Returns true only for a visible element below MaxDetailLevel with non-empty bounds, and
		/// only when no drilling-down handler set Handled.
		/// </summary>
		internal bool DrillDown( MapElement me ) {
			bool ret = false;

			if ( me != null && me.ShowRegion && me.Level != MaxDetailLevel ) {
				visibleRegions = null;
				bool isSelected = drillDownElement == me;

				// isRaisingEvent blocks re-entry from a handler that drills down itself;
				// re-selecting the current drillDownElement skips the event.
				if ( !isSelected && map.DrillingDownAttached && !isRaisingEvent ) {
					// fire
					isRaisingEvent = true;
					MapDrillEventArgs e = new MapDrillEventArgs( me );
					map.RaiseDrillingDown( this, e );
					isRaisingEvent = false;
					if ( e.Handled )
						return false;
				}

				// drillDownElement is set here only from the unzoomed base view (offsets 0, scale
				// 1).
				if ( offsetX == 0 && offsetY == 0 && scaleX == 1 && !zooming )
					drillDownElement = me;

				Rectangle rect = GetElementBounds( me, false );
				if ( !rect.IsEmpty ) {
					DrillDownElement drill = null;
					// The new entry keeps mapRectangle before it is replaced below, and the detail
					// level moves one past the element, e.g. level 1 shows level 2.
					if ( !isSelected ) {
						drill = new DrillDownElement( mapRectangle, me );
						withinDrillDown = true;
						detailLevel = me.Level + 1;
						UpdateCommandStates();
						RefreshLabels();
						elements.AddTitle( me );
						labelsChanged = true;
					}

					ret = true;
					// Grows the bounds by 2 pixels per side, e.g. (10,10,100,50) becomes
					// (8,8,104,54), which then serves as both the clip and the map rectangle.
					rect.Inflate( 2, 2 );
					clipRectangle = rect;
					if ( drill != null )
						drillDownStack.Push( drill );
					mapRectangle = rect;
					zooming = true;
				}

				if ( !isSelected ) {
					if ( !dataConverted ) {
						ConvertDataAndCheck( true );
						attributesChanged = true;
					}
					if ( map.DetailLevelChangedAttached )
						map.OnDetailLevelChanged( this, EventArgs.Empty );
					if ( map.DrilledDownAttached )
						map.RaiseDrilledDown( this, EventArgs.Empty );
				}
			}

			// Skipped only when a drilling-down handler set Handled.
			ResetDrillState();
			return ret;
		}
		private void ResetDrillState() {
			isFramed = false;
			horizontalPosition = verticalPosition = 0;
		}
		/// <summary>
		/// Pops every entry, so the level and rectangle come from the bottom entry: drilling into a
		/// level-1 element and then a level-2 element takes detailLevel 2, then 3, then back to 1.
		/// </summary>
		internal void PopDrillDown() {
			if ( drillDownStack.Count == 0 )
				return;

			visibleRegions = null;
			DrillDownElement drillDown = (DrillDownElement) drillDownStack.Peek();
			while ( drillDownStack.Count != 0 )
				drillDown = (DrillDownElement) drillDownStack.Pop();

			detailLevel = drillDown.MapElement.Level;
			UpdateCommandStates();
			mapRectangle = drillDown.RectZoom;
			labelsCache = null;
			withinDrillDown = false;
			drillDownElement = null;
			clipRectangle = Rectangle.Empty;
			elements.ShowAllRegions();

			if ( map.DetailLevelChangedAttached )
				map.OnDetailLevelChanged( this, EventArgs.Empty );
			if ( map.CancelledDrillDownAttached )
				map.RaiseCancelledDrillDown( this, EventArgs.Empty );
		}
		/// <summary>
		/// A CancellingDrillDown handler receives the top stack element, or the given element
		/// outside a drill-down, and can veto the cancel through Handled.
		/// </summary>
		internal void NotifyDrillDown( MapElement element ) {
			if ( map.CancellingDrillDownAttached && !isRaisingEvent ) {
				isRaisingEvent = true;
				MapDrillEventArgs e;
				if ( withinDrillDown ) {
					DrillDownElement drill = (DrillDownElement) drillDownStack.Peek();
					e = new MapDrillEventArgs( drill.MapElement );
				}
				else
					e = new MapDrillEventArgs( element );
				// fire
				map.RaiseCancellingDrillDown( this, e );
				isRaisingEvent = false;
				if ( e.Handled )
					return;
			}

			if ( !withinDrillDown )
				return;

			PopDrillDown();
			RefreshLabels();
			RemoveLabelTitle();
			titleDock = null;
			ResetDrillState();
			zooming = false;
			labelsChanged = true;
			if ( !dataConverted ) {
				ConvertDataAndCheck( true );
				attributesChanged = true;
			}
			Repaint( RepaintFlags.VisibleArea );
		}
		internal void IncreaseDetailLevel() {
			DetailLevel += 1;
		}
		internal void DecreaseDetailLevel() {
			DetailLevel -= 1;
		}
		/// <summary>
		/// isFramed stays set until ResetDrillState clears it.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition( EmbeddedScrollBar ctrl ) {
			if ( ctrl.Horizontal )
				horizontalPosition = ctrl.Position;
			else
				verticalPosition = ctrl.Position;

			isFramed = true;
			Map.Ambient.Repaint( RepaintFlags.VisibleArea );
		}
		#endregion MapGallery-Access
		#endregion MapGallery-Operations
		#region Helper
		private class DrawState {
			private Rectangle bounds;
			private Size clientSize;
			private double offsetX;
			private double offsetY;
			private bool isVisible;
			private bool isLocked;
			private int width;
			private int height;
			private int zoomLevel;
			private ScaleInfoBase scaleX;
			private Region clipRegion;

			public int GetZoomLevel() {
				return zoomLevel;
			}
			public void SetZoomLevel( int value ) {
				zoomLevel = value;
			}
			public ScaleInfoBase GetScale() {
				return scaleX;
			}
			public void SetScale( ScaleInfoBase value ) {
				scaleX = value;
			}
			public Rectangle GetBounds() {
				return bounds;
			}
			public void SetBounds( Rectangle value ) {
				bounds = value;
			}
			public Size GetClientSize() {
				return clientSize;
			}
			public void SetClientSize( Size value ) {
				clientSize = value;
			}
			public double GetOffsetY() {
				return offsetY;
			}
			public void SetOffsetY( double value ) {
				offsetY = value;
			}
			public double GetOffsetX() {
				return offsetX;
			}
			public void SetOffsetX( double value ) {
				offsetX = value;
			}
			public bool GetIsLocked() {
				return isLocked;
			}
			public void SetIsLocked( bool value ) {
				isLocked = value;
			}
			public bool GetIsVisible() {
				return isVisible;
			}
			public void SetIsVisible( bool value ) {
				isVisible = value;
			}
			public int GetHeight() {
				return height;
			}
			public void SetHeight( int value ) {
				height = value;
			}
			public int GetWidth() {
				return width;
			}
			public void SetWidth( int value ) {
				width = value;
			}
			public Region GetClipRegion() {
				return clipRegion;
			}
			public void SetClipRegion( Region value ) {
				clipRegion = value;
			}
			/// <summary>
			/// zoomLevel and clipRegion keep their default values.
			/// </summary>
			public DrawState( ScaleInfoBase info ) {
				isVisible = isLocked = false;
				width = height = 0;
				clientSize = Size.Empty;
				offsetX = offsetY = 0;
				bounds = Rectangle.Empty;
				scaleX = info;
			}
		}
		#endregion Helper
	}

	#endregion MapGallery
}
