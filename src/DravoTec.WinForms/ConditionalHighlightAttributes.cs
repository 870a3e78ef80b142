/*
 * Holds a series index, a point index and a highlight condition for one chart element, and reads
 * or writes all three by name through IPersistBase.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using DravoTec.WinForms.Internal;

	public sealed class ConditionalHighlightAttributes : IPersistable
	{
		// fields
		private Int32 m_nSeries; private Int32 m_nPoint; private HighlightCondition m_hlCondition;

		// construction
		public ConditionalHighlightAttributes()
		{
			// Both indices start at -3, the same fallback the persistence step uses for them,
			// while the condition starts as GreaterThan.
			this.m_nSeries = this.m_nPoint = -3; this.m_hlCondition = HighlightCondition.GreaterThan;
		}

		// IPersistable
		void IPersistable.Serialize(bool bSave, IPersistBase p)
		{
			p.Serialize("Series", ref this.m_nSeries, -3);
			p.Serialize("Point", ref this.m_nPoint, -3);
			// The enum goes through the object overload and is cast back, with None as its
			// fallback rather than the GreaterThan the constructor sets.
			this.m_hlCondition = (HighlightCondition)p.Serialize("Condition", this.m_hlCondition, HighlightCondition.None);
		}

		// public properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public Int32 Series
		{
			get { return this.m_nSeries; }
			set { this.m_nSeries = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public Int32 Point
		{
			get { return this.m_nPoint; }
			set { this.m_nPoint = value; }
		}
		[Browsable(false)]
		public HighlightCondition Condition
		{
			get { return this.m_hlCondition; }
			set { this.m_hlCondition = value; }
		}
	}
}
