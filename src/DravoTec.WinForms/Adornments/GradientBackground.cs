using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// Provides a gradient background for chart data area.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class GradientBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment
	{
		const int DefaultEffectArea = 20;
		const float DefaultAngle = 45F;
		const int PaintFlagAbsolute = 0x200;
		const int PaintFlagUseBounds = 0x4;

		ColorCollection _colors = new ColorCollection();
		FloatCollection _position;
		FloatCollection _factor;
		Rectangle _bounds;
		IAdornmentHost _host;
		GradientType	m_type;
		float			m_angle;
		int				m_effectArea;

		/// <summary>
		/// Constructor
		/// </summary>
		public GradientBackground() : this( GradientType.Vertical )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public GradientBackground( GradientType type )
		{
			m_type = type;
			m_angle = DefaultAngle;
			m_effectArea = DefaultEffectArea;
		}

		/// <summary>
		/// Retrieves the string represantation of the <see cref="GradientBackground" /> class.
		/// </summary>
		public override string ToString()
		{
			return "Gradient";
		}

		/// <summary>
		/// Load/store method
		/// </summary>
		/// <param name="fLoad"></param>
		/// <param name="ps"></param>
		void IPersistable.Serialize(bool fLoad, IPersistBase ps)
		{
			// Each key falls back to its default when absent. The defaults match the constants
			// used by the constructor and the DefaultValue attributes.
			m_type = (GradientType)ps.Serialize( "Type", m_type , GradientType.Vertical );
			ps.Serialize( "Angle", ref m_angle, DefaultAngle );
			ps.Serialize( "EffectArea", ref m_effectArea, DefaultEffectArea );

			// The loaded collections replace the current instances and default to null. Position
			// and Factor being null is what selects the even-stop and EffectArea paths in Draw.
			_colors = (ColorCollection)ps.Serialize( "Colors", _colors, null, ObjFlags.SerializeAll );
			if (_colors == null)
				_colors = new ColorCollection();
			_colors.adornmentHost = _host;
			_position = (FloatCollection)ps.Serialize( "Position", _position, null, ObjFlags.SerializeAll );
			_factor = (FloatCollection)ps.Serialize( "Factor", _factor, null, ObjFlags.SerializeAll );
		}

		/// <summary>
		/// Draws the adornment.
		/// </summary>
		/// <param name="g">
		/// The <see cref="Graphics" /> object.
		/// </param>
		/// <param name="r">
		/// The <see cref="Rectangle" /> of the adornment.
		/// </param>
		/// <param name="clrExternal">
		/// The <see cref="Color" /> of the host.
		/// </param>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			GraphicsEx gx = new GraphicsEx(g);
			AdornmentInfo a = new AdornmentInfo();
			
			a.clrExternal = clrExternal;
			PaintInfo p = new PaintInfo();
			p.adornment = this;
			p.gx = gx;
			((IAdornment) this).Draw(AdornmentItem.Background, gx, ref r, ref a, ref p);
			// Detaches the caller's Graphics from the wrapper, which was only borrowed for this
			// call.
			gx.Graphics = null;
		}

		#region Implementation of IAdornment
		AdornmentFlags IAdornment.Draw(AdornmentItem ai, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo ai_a, ref PaintInfo ai_p)
		{
			Rectangle rcEffect;
			Blend blend;
			ColorBlend clrBlend;
			if( ! _bounds.IsEmpty)
			{
				rcEffect = _bounds;
				// Without the absolute flag, the stored layout bounds are moved into coordinates
				// relative to the target rectangle and paint offset. With the absolute flag but
				// without the use-bounds flag, the bounds are ignored and the target rectangle is
				// used.
				if (((int)ai_p.paintBar & PaintFlagAbsolute) == 0)
				{
					rcEffect.X = _bounds.X - (r.X + ai_a.ptOffset.X);
					rcEffect.Y = _bounds.Y - (r.Y + ai_a.ptOffset.Y);
				}
				else if (((int)ai_p.paintBar & PaintFlagUseBounds) == 0)
				{
					rcEffect = r;
				}
			}
			else
			{
				rcEffect = r;
			}

			// LinearGradientBrush throws for a rectangle with zero width or height, so nothing is
			// drawn and the call still reports Custom.
			if (rcEffect.Width == 0 || rcEffect.Height == 0)
				return AdornmentFlags.Custom;

			blend = null;
			clrBlend = null;
			// With three or more colours a ColorBlend drives the fill, and ColorFrom/ColorTo only
			// seed the brush. Position values are used only when there is exactly one per colour;
			// otherwise the stops are spaced evenly.
			if (_colors.Count > 2)
			{
				Color[] colors = new Color[_colors.Count];
				_colors.CopyTo(colors, 0);
				float[] positions;
				if (_position != null && _position.Count == colors.Length)
				{
					positions = new float[_position.Count];
					_position.CopyTo(positions, 0);
				}
				else
				{
					positions = new float[colors.Length];
					// Evenly spaced stops, for example with 4 colours: step = 1/3, giving 0,
					// 0.333, 0.667, 1.
					float step = 1F / (positions.Length - 1);
					for (int i = 0; i < positions.Length; i++)
						positions[i] = i * step;
					// A ColorBlend must end at exactly 1.0, and i * step can round just short of
					// it, so the last stop is pinned.
					positions[positions.Length - 1] = 1F;
				}
				clrBlend = new ColorBlend(colors.Length);
				clrBlend.Colors = colors;
				clrBlend.Positions = positions;
			}
			else
			{
				// With two or fewer colours, Position and Factor shape a Blend, which sets
				// fall-off between ColorFrom and ColorTo.
				float[] positions = null;
				float[] factors = null;
				if (_position != null)
				{
					positions = new float[_position.Count];
					_position.CopyTo(positions, 0);
				}
				else if (m_effectArea != 100)
				{
					// With the default EffectArea of 20, positions are {0, 0.2, 1} and factors are
					// {0, 1, 1}. The colour reaches ColorTo at 20% of the distance and stays
					// there. At 100 no default is built and the gradient runs linearly.
					positions = new float[] { 0F, m_effectArea / 100F, 1F };
				}

				if (_factor != null)
				{
					factors = new float[_factor.Count];
					_factor.CopyTo(factors, 0);
				}
				else if (m_effectArea != 100)
				{
					factors = new float[] { 0F, 1F, 1F };
				}

				// A Blend is applied only when both arrays exist and have the same length. For
				// example, Position set with 4 entries and no Factor gives 3 default factors, so
				// no Blend is used.
				if (factors != null && positions != null && factors.Length == positions.Length)
				{
					blend = new Blend(positions.Length);
					blend.Factors = factors;
					blend.Positions = positions;
				}
			}

			Brush brush = null;
			bool fillBase = false;
			if(m_type == GradientType.Angled)
			{
				// The final true makes the angle scale with the rectangle's aspect ratio, so 45
				// degrees follows the rectangle's diagonal.
				LinearGradientBrush lgb = new LinearGradientBrush( rcEffect, ColorFrom, ColorTo, m_angle, true);								
				brush = lgb;
				if( clrBlend != null )
					lgb.InterpolationColors = clrBlend;


				if( blend != null )
					lgb.Blend = blend;
			}
			else if(m_type == GradientType.Radial)
			{			
				// The ellipse is inscribed in the effect rectangle, so the rectangle's corners
				// fall outside the gradient. fillBase paints them with ColorFrom first.
				GraphicsPath gpath = new GraphicsPath();
				gpath.AddEllipse(rcEffect);
				PathGradientBrush pgb = new PathGradientBrush(gpath);

				if( clrBlend != null )
					pgb.InterpolationColors = clrBlend;


				if(blend != null)
					pgb.Blend = blend;

				brush = pgb;
				// Edge colour is ColorFrom and centre colour is ColorTo, so the radial fill runs
				// from the outside in.
				pgb.SurroundColors = new Color[] {ColorFrom};
				pgb.CenterColor = ColorTo;
				gpath.Dispose();
				fillBase = true;
			}

			else if (m_type == GradientType.Horizontal || m_type == GradientType.Vertical ||
				m_type == GradientType.BackwardDiagonal || m_type == GradientType.ForwardDiagonal)
			{
				LinearGradientMode mode = LinearGradientMode.Horizontal;
				switch (m_type)
				{
					case GradientType.Horizontal:
						mode = LinearGradientMode.Horizontal;
						break;
					case GradientType.Vertical:
						mode = LinearGradientMode.Vertical;
						break;
					case GradientType.BackwardDiagonal:
						mode = LinearGradientMode.BackwardDiagonal;
						break;
					case GradientType.ForwardDiagonal:
						mode = LinearGradientMode.ForwardDiagonal;
						break;
				}
				LinearGradientBrush lgb = new LinearGradientBrush(rcEffect, ColorFrom, ColorTo, mode);
					brush = lgb;

				if( clrBlend != null )
					lgb.InterpolationColors = clrBlend;

				if(blend != null)
					lgb.Blend = blend;
			}

			// A GradientType value outside the handled ones produces no brush and draws nothing.
			if (brush == null)
				return AdornmentFlags.Custom;

			// The solid base must be painted before the gradient, because the gradient only covers
			// the ellipse.
			if (fillBase)
			{
				SolidBrush baseBrush = new SolidBrush(ColorFrom);
				gx.FillRectangle(baseBrush, r);
				baseBrush.Dispose();
			}
			
			// The target rectangle is filled while the gradient geometry comes from rcEffect. When
			// the two differ, the gradient lines up with the layout bounds instead of the painted
			// area.
			gx.FillRectangle(brush,r);
			brush.Dispose();
			return AdornmentFlags.Custom;
		}

		void IAdornment.RecalcLayout( AdornmentItem ai, ref Rectangle rcHost, ref Rectangle r, int sizeFrameBefore )
		{
			// The layout rectangle is kept so that Draw can align the gradient to it rather than
			// to the rectangle it is asked to fill.
			_bounds = r;
		}

		void IAdornment.GetInternalOffset(IAdornment a, DockArea dockArea, out int x, out int y)
		{
			x = y = 0;
		}

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				return AdornmentFlags.None;
			}
		}

		IAdornmentHost IAdornment.Host 
		{
			get { return _host; }
			set 
			{ 
				_host = value;
				_colors.adornmentHost = value;
			}	
		}

		Color IAdornment.Color
		{
			get { return _colors.ColorFrom; }
			set { _colors.ColorFrom = value; }
		}
		#endregion
			
		/// <summary>
		/// Get assembly name
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get { return GetType().Assembly.GetName().Name; }
			set { }
		}

		/// <summary>
		/// Retrieves or sets the color at the starting point of the gradient.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("GradientBackground.ColorFrom")]
		public Color ColorFrom
		{
			get
			{
				Color color = _colors.ColorFrom;
				// An unset (Empty) colour falls back to the host frame's light element colour, so
				// the default gradient follows the chart's display scheme.
				if (color.IsEmpty && _host != null && _host.FrameAmbient != null)
					return _host.FrameAmbient.GetElementColor( ElementColor.Light );
				return color;
			}
			set
			{
				_colors.ColorFrom = value;
				if (_host != null)
				{
					_host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Retrieves or sets the color at the ending point of the gradient.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("GradientBackground.ColorTo")]
		public Color ColorTo
		{
			get
			{
				Color color = _colors.ColorTo;
				// An unset end colour falls back to the frame's dark element colour.
				if (color.IsEmpty && _host != null && _host.FrameAmbient != null)
					return _host.FrameAmbient.GetElementColor( ElementColor.Dark );
				return color;
			}
			set
			{
				_colors.ColorTo = value;
				if (_host != null)
				{
					_host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Retrieves an array of <see cref="Color" /> structures that represent the colors to use at corresponding positions along a gradient.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public ColorCollection Colors	{ get { return _colors; } }

		/// <summary>
		/// Retrieves an array of values that specify the percentage of distance along the gradient line.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public FloatCollection Position { get { if(_position == null) _position = new FloatCollection(); return _position; } }

		/// <summary>
		/// Retrieves an array of values that affect the falloff of the gradient.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public FloatCollection Factor { get { if(_factor == null) _factor = new FloatCollection(); return _factor; } }

		/// <summary>
		/// Gets or sets the angle of the gradient.
		/// </summary>
		/// <remarks>
		/// An angle of 0 degrees creates a left-to-right gradient, and an angle of 90 degrees creates a top-to-bottom
		/// gradient.
		/// </remarks>
		[NotifyParentProperty(true)]
		[EldevexDescription("GradientBackground.Angle")]
		[DefaultValue(DefaultAngle)]
		public float Angle
		{
			get { return m_angle; }
			set
			{
				m_angle = value;
				if (_host != null)
				{
					_host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of gradient to base the fill on.
		/// </summary>
		/// <remarks>
		/// <b>Radial</b> is from center to corners, extends beyond the rectangle's
		/// corners, and cannot overlap itself like with some types of angled gradients.
		/// </remarks>
		[NotifyParentProperty(true)]
		[EldevexDescription("GradientBackground.Type")]
		[DefaultValue(GradientType.Vertical)]
		public GradientType Type
		{
			get { return m_type; }
			set
			{
				m_type = value;
				if (_host != null)
				{
					_host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the percentage of the total gradient area over which the transition occurs.
		/// </summary>
		[EldevexDescription("GradientBackground.Type")]
		[NotifyParentProperty(true)]
		[DefaultValue(DefaultEffectArea)]
		public int EffectArea
		{
			get { return m_effectArea; }
			set
			{
				// Clamped to 0..100, for example 150 becomes 100 and -5 becomes 0. At 100 Draw
				// builds no default Blend.
				m_effectArea = Math.Min(value, 100);
				m_effectArea = Math.Max(m_effectArea, 0);
				if (_host != null)
				{
					_host.OnAdornmentDirty(false, false);
				}
			}
		}

		/// <summary>
		/// Serializes the <see cref="ColorFrom" /> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColorFrom()
		{
			if (_colors.Count == 0) 
			{
				return false;
			}
			return ! _colors[0].IsEmpty;
		}

		/// <summary>
		/// Resets the <see cref="ColorFrom" /> to initial value (Color.Empty).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColorFrom()
		{
			if (_colors.Count != 0) 
			{
				_colors[0] = Color.Empty;
			}
		}

		/// <summary>
		/// Serializes the <see cref="ColorTo" /> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColorTo()
		{
			int n = _colors.Count;
			// With a single entry that entry is ColorFrom, so ColorTo has nothing of its own to
			// store.
			if (n <= 1) 
			{
				return false;
			}
			return ! _colors[_colors.Count - 1].IsEmpty;
		}

		/// <summary>
		/// Resets the <see cref="ColorTo" /> to initial value (Color.Empty).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColorTo()
		{
			int n = _colors.Count;
			// Only the last entry is cleared, and only when it is distinct from entry 0, so
			// resetting ColorTo never clears ColorFrom.
			if (n > 1) 
			{
				_colors[n - 1] = Color.Empty;
			}
		}

		/// <summary>
		/// Serializes the <see cref="AssemblyName" /> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAssemblyName()
		{
			return false;
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Define a multiple color behavior inside gradient range
		/// you can set different color to any point
		/// </summary>
		public class ColorCollection : ICollection
		{
			internal IAdornmentHost adornmentHost;
			internal ArrayList colorList = new ArrayList();

			/// <summary>
			/// Gets or sets the color at the specified index of the gradient.
			/// </summary>
			public Color this[int n] 
			{
				get 
				{ 
					if (n < colorList.Count)
					{
						return (Color)colorList[n];
					}
					return Color.Empty;
				}
				set 
				{ 
					// Writing past the end pads the list with Color.Empty. For example, with 1
					// entry, setting index 3 adds three entries and then overwrites the last.
					int count = colorList.Count;
					while (count <= n)
					{
						colorList.Add(Color.Empty);
						count += 1;
					}
					colorList[n] = value;
				}
			}

			internal Color ColorFrom
			{
				get
				{
					if ((colorList.Count > 0)) 
					{
						return (Color)colorList[0];
					}
					return Color.Empty;
				}
				set 
				{ 
					// ColorFrom is always entry 0, and the first Add creates it when the list is
					// empty.
					if ((colorList.Count > 0)) 
					{
						colorList[0] = value;
					}
					else 
					{
						colorList.Add(value);
					}
				}
			}

			internal Color ColorTo
			{
				get
				{
					if ((colorList.Count > 1)) 
					{
						return (Color)colorList[(colorList.Count - 1)];
					}
					return Color.Empty;
				}
				set
				{
					// ColorTo is always the last entry once there are at least two. When the list
					// is empty, an Empty placeholder is added at index 0 for ColorFrom, so the new
					// colour lands at index 1.
					if (colorList.Count > 1)
					{
						colorList[colorList.Count - 1] = value;
					}
					else if (colorList.Count == 0)
					{
						colorList.Add(Color.Empty);
						colorList.Add(value);
					}
					else 
					{
						// With exactly one entry, that entry is ColorFrom, so ColorTo is appended
						// after it instead of overwriting it.
						colorList.Add(value);
					}
				}
			}

			internal Color[] Array
			{
				get { return (Color[]) colorList.ToArray( typeof(Color) ); }
			}

			/// <summary>
			/// Clears the content of <see cref="ColorCollection" />
			/// </summary>
			public void Clear()
			{
				colorList.Clear();
			}

			/// <summary>
			/// Adds new color entry to <see cref="ColorCollection" />
			/// </summary>
			public void Add(Color color)
			{
				colorList.Add(color);
			}

			#region ICollection Members

			void ICollection.CopyTo(Array array, int index)
			{
				colorList.CopyTo(array, index);
			}

			/// <summary>
			/// Returns the number of color entries in <see cref="ColorCollection" />
			/// </summary>
			public int Count
			{
				get { return colorList.Count; }
			}

			bool ICollection.IsSynchronized
			{
				get { return colorList.IsSynchronized; }
			}

			object ICollection.SyncRoot
			{
				get { return colorList.SyncRoot; }
			}

			#endregion


			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return colorList.GetEnumerator();
			}
			#endregion
			/// <summary>
			/// Copies collection content to color array
			/// </summary>
			public void CopyTo(Color[] array,int index)
			{
				colorList.CopyTo(array,index);
			}
		}

		/// <summary>
		/// Mirrors <see cref="ColorCollection" /> entries for float types.
		/// </summary>
		public class FloatCollection : ICollection
		{
			internal ArrayList valueList = new ArrayList();

			/// <summary>
			/// Gets or sets the n item
			/// </summary>
			public float this[int n] 
			{
				get 
				{ 
					if (n < valueList.Count)
					{
						return (float)valueList[n];
					}
					return 0F; 
				}
				set 
				{ 
					// Writing past the end pads the list with 0F, as ColorCollection does with
					// Color.Empty.
					int count = valueList.Count;
					while (count <= n)
					{
						valueList.Add(0F);
						count += 1;
					}
					valueList[n] = value; 
				}
			}

			/// <summary>
			/// Clears the content of this collection
			/// </summary>
			public void Clear()
			{
				valueList.Clear();
			}

			/// <summary>
			/// Adds one more item
			/// </summary>
			public void Add(float f)
			{
				valueList.Add(f);
			}

			#region ICollection Members

			void ICollection.CopyTo(Array array, int index)
			{
				valueList.CopyTo(array, index);
			}

			/// <summary>
			/// Retrieves the number of items.
			/// </summary>
			public int Count
			{
				get { return valueList.Count; }
			}

			bool ICollection.IsSynchronized
			{
				get { return valueList.IsSynchronized; }
			}

			object ICollection.SyncRoot
			{
				get { return valueList.SyncRoot; }
			}

			#endregion


			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return valueList.GetEnumerator();
			}
			#endregion
			/// <summary>
			/// Copies this collection to float array
			/// </summary>
			public void CopyTo(float[] array,int index)
			{
				valueList.CopyTo(array,index);
			}
		}
	}
}
