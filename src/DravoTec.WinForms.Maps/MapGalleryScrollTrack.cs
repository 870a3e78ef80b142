/*
 * Adapts an embedded scroll bar to the chart's hit-test and mouse-tracking interfaces for the map
 * gallery. A hit reports itself as a scrollbar with no context data and no command menu, and its
 * tooltip is "H" or "V" depending on orientation. Begin, track and end mouse events go straight to
 * the scroll bar. Position changes coming back from the scroll bar are passed to the gallery's own
 * IScrollBarContainer implementation, which stores the position and repaints.
 */
using System;
using System.ComponentModel.Design;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps {
	internal class MapGalleryScrollTrack : DravoTec.WinForms.Internal.IScrollBarContainer, DravoTec.WinForms.Internal.IUIObjectTrack {
		public EmbeddedScrollBar GetScrollBar() {
			return scrollBar;
		}

		/// <summary>
		/// Orientation follows the assigned scroll bar, and assigning null keeps the previous horz
		/// value.
		/// </summary>
		public void SetScrollBar(EmbeddedScrollBar value) {
			this.scrollBar = value;
			if (scrollBar != null) this.horz = scrollBar.Horizontal;
		}

		internal MapGalleryScrollTrack(MapGallery gallery) {
			this.gallery = gallery;
		}

		/// <summary>
		/// Fixes the orientation up front, so the tooltip is correct before a scroll bar is
		/// assigned.
		/// </summary>
		internal MapGalleryScrollTrack(bool horz, MapGallery gallery) {
			this.horz = horz;
			this.gallery = gallery;
		}


		object DravoTec.WinForms.Internal.IUIObject.GetValue(UIValue index) {
			switch (index) {
				case UIValue.Chart:
					return this.gallery.Map;
			}
			return null;
		}


		String DravoTec.WinForms.Internal.IUIObject.GetString(UIString index) {
			switch (index) {
				case UIString.ToolTip: {
					return this.horz ? "H" : "V";
				}
			}
			return null;
		}

		int DravoTec.WinForms.Internal.IUIObject.GetCommandMenu() {
			return -1;
		}

		void DravoTec.WinForms.Internal.IUIObject.OnCommandEvent(object contextObject, DravoTec.WinForms.Internal.CommandsEventArgs e, ref bool handled) {
		}

		HitType DravoTec.WinForms.Internal.IHitTestElement.HitType {
			get {
				return HitType.Scrollbar;
			}
		}

		object DravoTec.WinForms.Internal.IHitTestElement.ContextData {
			get {
				return null;
			}
		}

		/// <summary>
		/// Tracking is accepted only once a scroll bar is assigned, since the tracking methods
		/// below call it directly.
		/// </summary>
		bool DravoTec.WinForms.Internal.IUIObject.MouseTrack(int x, int y) {
			return this.scrollBar != null;
		}

		DravoTec.WinForms.Internal.UITrackDirection DravoTec.WinForms.Internal.IUIObjectTrack.BeginMouseTrack(int x, int y) {
			return this.scrollBar.BeginTrack(x, y);
		}

		void DravoTec.WinForms.Internal.IUIObjectTrack.MouseTracking(int x, int y) {
			this.scrollBar.Track(x, y);
		}

		void DravoTec.WinForms.Internal.IUIObjectTrack.EndMouseTrack(int x, int y) {
			this.scrollBar.EndTrack();
		}

		/// <summary>
		/// Called when the embedded scrollbar has changed its position.
		/// The new position is passed on to the gallery.
		/// </summary>
		void DravoTec.WinForms.Internal.IScrollBarContainer.UpdateScrollPosition(DravoTec.WinForms.Internal.EmbeddedScrollBar sb) {
			((DravoTec.WinForms.Internal.IScrollBarContainer) gallery).UpdateScrollPosition(sb);
		}

		private bool horz;
		private EmbeddedScrollBar scrollBar;
		private MapGallery gallery;
	}
}
