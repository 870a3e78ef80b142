/*
 * Draws and sizes a 3D, dark, light or flat-colour border as an adornment, either around a whole
 * area, along one side of a docked bar, or as an inner edge. RecalcLayout and the interface Draw
 * both map the border type to a core edge type with GetCoreType, pick the sides with
 * GetLayoutFlag, and read the dock side from an integer parameter. Layout asks
 * SimpleBorderCore.CalcEdge how much space the edge takes, and drawing paints it with DrawEdge, so
 * the two must stay in step. The host, once set, supplies the ambient colour and is told when a
 * property changes.
 */
namespace DravoTec.WinForms.Adornments
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	[TypeConverter(typeof(SimpleBorderConverter))]
	public sealed class SimpleBorder : MarshalByRefObject, IAdornment, IPersistable, IBorderAdornment
	{
		// privates
		private SimpleBorderType m_type;
		private Color m_clr;
		/// <summary>
		/// When true, the inner edge is drawn with the inverse type alone instead of the inverse
		/// edge plus the normal edge.
		/// </summary>
		private bool m_bInternalOpposite;

		// implementation
		private IAdornmentHost m_host;


		/// <summary>
		/// The default is a flat colour border with an empty colour, so the drawn colour comes from
		/// the host or from the caller.
		/// </summary>
		public SimpleBorder()
			: this(SimpleBorderType.Color) 
		{
		}

		public SimpleBorder(SimpleBorderType type, Color clr)
		{
			m_type = type;
			m_clr = clr;
		}

		public SimpleBorder(SimpleBorderType type)
			: this(type, Color.Empty)
		{
		}

		// internal
		void IPersistable.Serialize(bool loading, IPersistBase p)
		{
			// One method handles both loading and saving; Color is the default type and false the
			// default for InternalOpposite.
			m_type = (SimpleBorderType)p.Serialize("Type", m_type, SimpleBorderType.Color);
			p.Serialize("Color", ref m_clr);
			p.Serialize("InternalOpposite", ref m_bInternalOpposite, false);
		}

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				// Types whose numeric value is above 3 report no HasInternal flag, so only the
				// first four values offer an inner edge.
				if ((int)m_type > 3)
					return AdornmentFlags.TakeDockSpace;
				return AdornmentFlags.TakeDockSpace | AdornmentFlags.HasInternal;
			}
		}

		IAdornmentHost IAdornment.Host
		{
			get { return m_host; }
			set { m_host = value; }
		}

		/// <summary>
		/// Draws only the Border item, and sets bNoBack so the background is filled only on the
		/// dock-border path below; the graphics are detached from the wrapper afterwards.
		/// </summary>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			GraphicsEx gx = new GraphicsEx(g);
			AdornmentInfo info = new AdornmentInfo();
			info.clrExternal = clrExternal;
			info.bNoBack = true;
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.adornment = this;
			paintInfo.gx = gx;
			((IAdornment)this).Draw(AdornmentItem.Border, gx, ref r, ref info, ref paintInfo);
			gx.Graphics = null;
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx g, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (m_type != SimpleBorderType.None)
			{
				DockArea da = (DockArea)info.nParam;
				BorderCoreFlag flags = GetLayoutFlag(item, da);
				BorderCoreType type = GetCoreType();
				Color clr = Color;
				// An empty colour, when no host colour replaces it through Color, falls back to
				// the external colour passed in info.
				if (clr.IsEmpty)
					clr = info.clrExternal;

				switch (item)
				{
				case AdornmentItem.Border:
					SimpleBorderCore.DrawEdge(g, ref r, type, flags, clr, false);
					break;

				case AdornmentItem.Bar:
					Rectangle rc = new Rectangle(0, 0, 0, 0);
					Rectangle rcBorder = r;
					bool bOffset = true;
					// Etched and bump edges, and flat edges, are drawn without their right and
					// bottom sides; all other types get Swap, and only etched and bump skip the
					// group offset.
					if (type == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) ||
						type == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter))
					{
						bOffset = false;
						flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
					}
					else if ((type & BorderCoreType.Flat) != 0)
						flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
					else
						flags |= BorderCoreFlag.Swap;

					SimpleBorderCore.CalcEdge(ref rc, type, flags, true);
					// Negating the size that CalcEdge leaves on a zero rectangle gives the edge
					// thickness; if CalcEdge leaves a width of -2, cxBorder is 2.
					int cxBorder = -rc.Width;
					int cyBorder = -rc.Height;

					// calc the border rect
					if (ChartUtils.IsVertical(da))
					{
						// For a left dock the edge strip sits at the right side of r, and for a
						// right dock at its left side, matching where RecalcLayout takes the
						// space.
						if (da == DockArea.Left)
							rcBorder.X = rcBorder.Right - cxBorder;
						rcBorder.Width = cxBorder;
					}
					else
					{
						if (da == DockArea.Top)
							rcBorder.Y = rcBorder.Bottom - cyBorder;
						rcBorder.Height = cyBorder;
					}

					// maybe its part of a group
					if (info.adornmentOutside != null && bOffset)
					{
						int i1, i2;
						// Inside a group, the strip is stretched along its length by the outer
						// adornment's offsets so it meets that adornment's edges.
						info.adornmentOutside.GetInternalOffset(this, da, out i1, out i2);
						if (ChartUtils.IsVertical(da))
						{
							rcBorder.Y -= i1;
							rcBorder.Height += i1 + i2;
						}
						else
						{
							rcBorder.X -= i1;
							rcBorder.Width += i1 + i2;
						}
					}

					// draw border
					SimpleBorderCore.DrawEdge(g, ref rcBorder, type, flags, clr, false);

					// calc the rest of the rect
					if (ChartUtils.IsVertical(da))
					{
						// Removes the strip from r so the caller can draw the rest; for a right
						// dock with cxBorder 2, r.X moves 2 pixels right and r.Width drops by 2.
						if (da == DockArea.Right)
							r.X += cxBorder;
						r.Width -= cxBorder;
					}
					else
					{
						if (da == DockArea.Bottom)
							r.Y += cyBorder;
						r.Height -= cyBorder;
					}
					break;

				case AdornmentItem.Internal:
					BorderCoreType type1 = InvBorderType();
					// Without the opposite option, a non-flat type draws the inverse edge first
					// and then the normal edge inside it, which is why RecalcLayout reserves the
					// edge twice.
					if (m_bInternalOpposite)
						type = type1;
					else if ((type & BorderCoreType.Flat) == 0)
						SimpleBorderCore.DrawEdge(g, ref r, type1, flags, clr, false);
					SimpleBorderCore.DrawEdge(g, ref r, type, flags, clr, false);
					break;
				}
			}

			// fill the background if we have to
			bool bFillBack = info.dockBorder == DockBorder.Parent && info.clrBack != info.clrExternal && info.clrBack != Color.Transparent;
			// Fills when background filling is allowed, or, for a parent dock border, when the
			// back colour differs from the external colour, is not transparent and bit 4 of
			// paintBar is set.
			if (!info.bNoBack || (bFillBack && ((int)paintInfo.paintBar & 4) != 0))
				AdornmentHelper.DrawAdornmentOrFill(ref paintInfo, ref r, paintInfo.adornmentBack, info.clrBack);
			return AdornmentFlags.Draw;
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rReq, ref Rectangle rRest, int nParam)
		{
			// The None type takes no space and leaves both rectangles unchanged.
			if (m_type == SimpleBorderType.None)
				return;

			DockArea da = (DockArea)nParam;
			BorderCoreFlag flagsCore = GetLayoutFlag(item, da);
			BorderCoreType type = GetCoreType();
			Rectangle rcReq = rReq;

			if (item == AdornmentItem.Bar)
			{
				// These are the same side removals Draw makes for the Bar item, so the reserved
				// width matches the drawn strip.
				if (type == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) ||
					type == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter) ||
					(type & BorderCoreType.Flat) != 0)
					flagsCore &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
			}

			SimpleBorderCore.CalcEdge(ref rReq, type, flagsCore, true);

			switch (item)
			{
			case AdornmentItem.Bar:
				// Restoring the original X or Y keeps the space taken from the far side, where
				// Draw places the strip for left and top docks.
				if (da == DockArea.Left)
					rReq.X = rcReq.X;
				else if (da == DockArea.Top)
					rReq.Y = rcReq.Y;
				break;

			case AdornmentItem.Internal:
				if (!m_bInternalOpposite && (type & BorderCoreType.Flat) == 0)
					SimpleBorderCore.CalcEdge(ref rReq, type, flagsCore, true);
				break;
			}
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea da, out int i1, out int i2)
		{
			BorderCoreType type = GetCoreType();
			int nOffset = 0;
			// Counts one for each of the Outer and Inner masks the core type touches; with both,
			// i1 is 2 and i2 is 2, or 1 on the right or bottom side.
			if ((type & BorderCoreType.Outer) != 0)
				nOffset++;
			if ((type & BorderCoreType.Inner) != 0)
				nOffset++;
			i1 = i2 = nOffset;
			if (AdornmentHelper.IsRightOrBottom(da))
				i2--;
		}

		void IDisposable.Dispose()
		{
		}

		public override string ToString()
		{
			return "Simple Border";
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get
			{
				return GetType().Assembly.GetName().Name;
			}
			set {}
		}

		[EldevexDescription("SimpleBorder.Color")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public Color Color
		{
			get
			{
				// With a host present and no colour set, the host's ambient border colour is
				// returned, but ShouldSerializeColor still sees an empty colour so nothing is
				// saved.
				if (m_host != null && m_clr.IsEmpty)
					return m_host.FrameAmbient.GetElementColor(ElementColor.Border);
				return m_clr;
			}
			set
			{ 
				m_clr = value; 
				if (m_host != null)
					m_host.OnAdornmentDirty(false, false);
			}
		}

		[EldevexDescription("SimpleBorder.InternalOpposite")]
		[DefaultValue(false)]
		public bool InternalOpposite
		{
			get { return m_bInternalOpposite; }
			set 
			{ 
				m_bInternalOpposite = value; 
				if (m_host != null)
					m_host.OnAdornmentDirty(false, false);
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("SimpleBorder.Type")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(SimpleBorderType.Color)]
		public SimpleBorderType Type
		{
			get { return m_type; }
			set 
			{ 
				m_type = value; 
				// Passes true to both arguments, unlike Color and InternalOpposite, as a type
				// change can alter the edge widths RecalcLayout computes.
				if (m_host != null)
					m_host.OnAdornmentDirty(true, true);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			return !m_clr.IsEmpty;
		}

		// implementation
		private BorderCoreFlag GetLayoutFlag(AdornmentItem item, DockArea da)
		{
			// A bar edge covers only the two sides across the dock direction; every other item,
			// and a bar with another dock area, covers all four sides.
			if (item == AdornmentItem.Bar)
			{
				switch (da)
				{
				case DockArea.Left:
				case DockArea.Right:
					return BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Adjust;
				case DockArea.Top:
				case DockArea.Bottom:
					return BorderCoreFlag.Top | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
				}
			}
			return BorderCoreFlag.Top | BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
		}

		private BorderCoreType GetCoreType()
		{
			// Any value without a case, including None, maps to 0.
			switch (m_type)
			{
			case SimpleBorderType.Raised:
				return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;

			case SimpleBorderType.RaisedOuter:
				return BorderCoreType.RaisedOuter;

			case SimpleBorderType.RaisedInner:
				return BorderCoreType.RaisedInner;

			case SimpleBorderType.Etched:
				return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;

			case SimpleBorderType.SunkenOuter:
				return BorderCoreType.SunkenOuter;

			case SimpleBorderType.SunkenInner:
				return BorderCoreType.SunkenInner;

			case SimpleBorderType.Sunken:
				return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;

			case SimpleBorderType.Bump:
				return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;

			case SimpleBorderType.Dark:
				return BorderCoreType.DarkOuter;

			case SimpleBorderType.Light:
				return BorderCoreType.LightOuter;

			case SimpleBorderType.Color:
				return BorderCoreType.Outer | BorderCoreType.Flat;

			default:
				return 0;
			}
		}

		private BorderCoreType InvBorderType()
		{
			// Swaps raised and sunken parts for the plain 3D types; etched, bump, dark, light and
			// colour map to the same value as GetCoreType.
			switch (m_type)
			{
			case SimpleBorderType.Raised:
				return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;

			case SimpleBorderType.RaisedOuter:
				return BorderCoreType.SunkenOuter;

			case SimpleBorderType.RaisedInner:
				return BorderCoreType.SunkenInner;

			case SimpleBorderType.Etched:
				return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;

			case SimpleBorderType.SunkenOuter:
				return BorderCoreType.RaisedOuter;

			case SimpleBorderType.SunkenInner:
				return BorderCoreType.RaisedInner;

			case SimpleBorderType.Sunken:
				return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;

			case SimpleBorderType.Bump:
				return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;

			case SimpleBorderType.Dark:
				return BorderCoreType.DarkOuter;

			case SimpleBorderType.Light:
				return BorderCoreType.LightOuter;

			case SimpleBorderType.Color:
				return BorderCoreType.Outer | BorderCoreType.Flat;

			default:
				return 0;
			}
		}

	}
}
