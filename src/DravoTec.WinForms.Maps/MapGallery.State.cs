using System;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// State of the map gallery that its other partial files use and MapGallery.cs does not declare.
	/// </summary>
	public partial class MapGallery
	{
		/// <summary>
		/// Scale and offsets of the zoomed view (the whole map fitted into the chart uses scaleX,
		/// offsetX and offsetY, kept while zoomed). A base scale of 1 means no zoomed layout.
		/// </summary>
		double baseScale = 1d;
		double baseOffsetX;
		double baseOffsetY;
		/// <summary>
		/// Set once the gallery has been read from a stream: its labels are then painted on every
		/// paint.
		/// </summary>
		bool IsInitialized;
		/// <summary>
		/// Set after a load, so the next attach binds the loaded default attributes to the gallery.
		/// </summary>
		bool IsPendingAttach;
		/// <summary>
		/// Forces the next RefreshElements to report a change.
		/// </summary>
		bool pendingReset;
		/// <summary>
		/// Guards the drill-down events against re-entry from a handler.
		/// </summary>
		bool isRaisingEvent;
		/// <summary>
		/// Set once the zoomed view has its scroll offsets, which later layouts keep.
		/// </summary>
		bool isFramed;

		/// <summary>
		/// Ends a zoom into a region (MapElement.ResetZoom): the whole map is fitted into the chart
		/// again, without scroll offsets.
		/// </summary>
		internal void ClearZoom()
		{
			zooming = false;
			drillPending = false;
			// The scroll bars show only while zoomed.
			horizontalScrollVisible = verticalScrollVisible = false;
			mapRectangle = System.Drawing.Rectangle.Empty;
			ResetDrillState();
		}

		/// <summary>
		/// Has every region styled again from its attributes on the next paint.
		/// </summary>
		private void UpdateElementStyles()
		{
			attributesChanged = true;
			if (elements != null)
				elements.ForceApplyDefaultAttributes = true;
		}

		/// <summary>
		/// Index in the chart's commands of the map's menu command, -1 while none is registered.
		/// </summary>
		internal int MenuCommandIndex
		{
			get
			{
				if (firstCommand == 0 || commands == null)
					return -1;
				return ((Internal.ICommandCollection)commands).GetCommandIndexFromID(firstCommand + (int)MapCommandId.Menu);
			}
		}
	}
}
