using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Provides the attributes of a legend item representing an entry in the Series collection.
	/// </summary>
	public class LegendItemAttributes : IRequiresAmbient, IPersistable 
	{
		IAmbient ambient;
		bool visible;
		Color color;
		FontStyle style;
		int index;
		bool inverted;

		/// <summary>
		/// Initializes a new instance of the <see cref="LegendItemAttributes"/> class.
		/// </summary>
		public LegendItemAttributes () 
		{
			this.index = -1;
			// One below Regular marks the font style as unset, so the legend's own style applies;
			// serialization uses the same value as its default.
			this.style = FontStyle.Regular - 1;
			this.visible = true;
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient) 
		{
			this.ambient = ambient;
		}

		void IPersistable.Serialize (bool serializing, IPersistBase stream) 
		{
			// Defaults given here match the constructor, so unchanged values are presumably left
			// out of the saved chart.
			stream.Serialize ("Visible", ref visible, true);
			stream.Serialize ("Inverted", ref inverted, false);
			stream.Serialize ("OrderIndex", ref index, -1);
			stream.Serialize ("TextColor", ref color);
			style = (FontStyle)stream.Serialize ("FontStyle", style, FontStyle.Regular - 1);
		}

		private void Repaint (RepaintFlags repaintFlags) 
		{
			// Before an ambient is attached, changes are stored but do not redraw.
			if (ambient != null)
				ambient.Repaint (repaintFlags);
		}

		/// <summary>
		/// Gets or sets a property that shows and hides the legend item.
		/// </summary>
		public bool Visible 
		{ 
			get 
			{ 
				return this.visible;
			} 
			set 
			{ 
				this.visible = value;
				// Showing or hiding an item changes the size of the legend, so the chart layout is
				// redone too.
				this.Repaint (RepaintFlags.LegendLayout | RepaintFlags.LegendData | RepaintFlags.Layout);
			} 
		}

		/// <summary>
		/// Gets or sets the text color of the legend item.
		/// </summary>
		public Color TextColor 
		{ 
			get 
			{ 
				return this.color;
			} 
			set 
			{ 
				this.color = value;
				this.Repaint (RepaintFlags.LegendData);
			} 
		}

		/// <summary>
		/// Gets or sets the FontStyle applied to the legend item.
		/// </summary>
		public FontStyle FontStyle 
		{ 
			get 
			{ 
				return this.style;
			} 
			set 
			{ 
				this.style = value;
				this.Repaint (RepaintFlags.LegendData);
			} 
		}

		/// <summary>
		/// Gets or sets the index which controls the appearance of legend items in the legend box.
		/// </summary>
		public int OrderIndex 
		{ 
			get 
			{ 
				return this.index;
			} 
			set 
			{ 
				this.index = value;
				// Reordering moves items, so the legend and the chart layout are recalculated.
				this.Repaint (RepaintFlags.LegendData | RepaintFlags.LegendLayout | RepaintFlags.Layout);
			} 
		}
		
		/// <summary>
		/// Gets or sets a value that indicates whether to render the legend item marker and
		/// item text with inverted colors.
		/// </summary>
		public bool Inverted 
		{ 
			get 
			{ 
				return this.inverted;
			} 
			set 
			{ 
				this.inverted = value;
				this.Repaint (RepaintFlags.LegendData);
			} 
		}
	}
}
