/*
 * Serves as the legend source for collections of items that carry point attributes, giving one
 * legend entry per item. Painting walks the entries with BeforeLoop followed by repeated NextItem
 * calls, sharing cursor state in the paint object's m_firstSeries, m_lastSeries, m_seriesSign and
 * m_currentSeries. NextItem builds each entry's attributes by cloning the global attributes and
 * applying the item's own, then creates GDI objects for drawing.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System.Drawing;
	using System.Security.Permissions;

	public abstract class PointAttributesAwareCollection : LabelAwareCollection, ILegendItemCollection, IRequiresAmbient
	{
		protected PointAttributesAwareCollection(IAmbient ambient, RepaintFlags repaintFlags) : base(ambient, true, repaintFlags)
		{
		}

		void DravoTec.WinForms.Internal.IRequiresAmbient.SetAmbient(DravoTec.WinForms.Internal.IAmbient ambient)
		{
			base.SetAmbient(ambient);
		}

		bool DravoTec.WinForms.Internal.ILegendItemCollection.ShowInLegend
		{
			get
			{
				return ((Count > 0));
			}
		}

		int DravoTec.WinForms.Internal.ILegendItemCollection.CountVisible()
		{
			return (Count);
		}

		void DravoTec.WinForms.Internal.ILegendItemCollection.BeforeLoop(DravoTec.WinForms.Internal.PaintMarkBase paint, bool reverse, bool option, ref bool skip)
		{
			paint.m_firstSeries = 0;
			paint.m_lastSeries = (Count - 1);
			if(reverse)
				ChartUtils.Swap(ref paint.m_firstSeries, ref paint.m_lastSeries);
			paint.m_seriesSign = (reverse ? (-1) : (1));
			// The cursor starts one step before the first item so the first NextItem lands on it.
			// With Count 3 and reverse, first=2, last=0, sign=-1, current=3, so NextItem visits 2,
			// 1, 0. With Count 0, current already equals last and NextItem returns false at once.
			paint.m_currentSeries = (paint.m_firstSeries - paint.m_seriesSign);
		}

		void DravoTec.WinForms.Internal.ILegendItemCollection.AfterLoop(DravoTec.WinForms.Internal.PaintMarkBase paint)
		{
		}

		bool DravoTec.WinForms.Internal.ILegendItemCollection.NextItem(DravoTec.WinForms.Internal.PaintMarkBase paint, bool reverse, out string tooltip, out string text, out ILegendBoxItem item, out int index)
		{
			tooltip = null;
			text = null;
			item = null;
			index = -1;
			if(paint.m_currentSeries == paint.m_lastSeries)
				return false;

			paint.m_currentSeries += paint.m_seriesSign;
			index = paint.m_currentSeries;
			// The global attributes are cloned so applying one item's attributes does not affect
			// the next entries.
			paint.m_attributesThis = paint.AttributesGlobal.Clone();
			DravoTec.WinForms.Internal.ILegendItem legendItem = (DravoTec.WinForms.Internal.ILegendItem)this[paint.m_currentSeries];
			legendItem.Attributes.Apply(paint.m_attributesThis);
			text = paint.m_attributesThis.text;
			item = legendItem;

			if(paint.m_modeHighlight != 0)
			{
				// Highlighting is looked up by the item's attributes object and applied only while
				// a highlight mode is active.
				HighlightState state = paint.m_highlightManager.GetState(DravoTec.WinForms.Internal.Highlight.HighlightType.Attributes, legendItem.Attributes);
				paint.ApplyHighlight(state);
			}

			Link link = (Link)legendItem.Attributes.GetAttribute(AttributeCode.Link, false);
			if(link != null)
				paint.m_gx.CurrentObject = legendItem.Attributes;

			// Must come last, so the pens and brushes reflect the applied attributes and any
			// highlight.
			paint.CreateGDIObjects(false);
			return true;
		}

		Size DravoTec.WinForms.Internal.ILegendItemCollection.GetTextExtent(DravoTec.WinForms.Internal.IGraphicsEx graphics, Font font, out bool multiLine, out Size keySize)
		{
			// This collection has no separate key size, so an empty size is returned and only the
			// label text is measured.
			keySize = Size.Empty;
			return (((ILabelCollection)this).GetTextExtent(graphics, font, false, out multiLine));
		}

		bool DravoTec.WinForms.Internal.ILegendItemCollection.GetHighlightArgs(Chart chart, int index, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs args)
		{
			args.Resolver = new DravoTec.WinForms.Internal.Highlight.PointAttributesResolver(chart, ((DravoTec.WinForms.Internal.ILegendItem)(this[index])).Attributes);
			return (true);
		}

		bool DravoTec.WinForms.Internal.ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return (false);
			}
		}

		bool DravoTec.WinForms.Internal.ILegendItemCollection.DrawLine(DravoTec.WinForms.Internal.PaintMarkBase paint)
		{
			return (false);
		}

		ILabelCollection DravoTec.WinForms.Internal.ILegendItemCollection.Labels
		{
			get
			{
				return (this);
			}
		}
	}
}
