using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms 
{
	/// <summary>
	/// Represents a custom item that can be added to a legend box.
	/// </summary>
	public sealed class CustomLegendItem : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IDisposable, ILegendItem, ICollectionBinding
	{
		/// <summary>
		/// Owner collection and position, set by the collection; Text reports caption changes
		/// through them before storing the new value.
		/// </summary>
		ConditionalAttributesCollection2 owner;
		PointAttributes attributes;
		int index;
		bool showLine;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomLegendItem"/> class.
		/// </summary>
		public CustomLegendItem () : this (null) 
		{
		}

		/// <summary>
		/// All visual state lives in the PointAttributes object; this class forwards to it, apart
		/// from ShowLine.
		/// </summary>
		internal CustomLegendItem (IAmbient ambient)	
		{			
			attributes = new PointAttributes (ambient);
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient) 
		{
			AmbientUtils.SetAmbient (attributes, ambient);
		}

		/// <summary>
		/// Only the attributes are persisted; ShowLine is not written or read here.
		/// </summary>
		void IPersistable.Serialize (bool serializing, IPersistBase stream) 
		{
			((IPersistable)attributes).Serialize (serializing, stream);
		}

		void IDisposable.Dispose () 
		{
			((IDisposable)attributes).Dispose ();
		}

		void IRequiresIndex.SetIndex (int index) 
		{
			this.index = index;
		}

		void ICollectionBinding.SetLabelsItemsCollection (ConditionalAttributesCollection2 owner) 
		{
			this.owner = owner;
		}

		PointAttributes ILegendItem.Attributes 
		{ 
			get 
			{
				return attributes;
			} 
		}

		/// <summary>
		/// Caption, marker or line changes alter both the content and the size of the legend box.
		/// </summary>
		private void RepaintLegend ()
		{
			attributes.Repaint (RepaintFlags.LegendData | RepaintFlags.LegendLayout);
		}

		/// <summary>
		/// Gets or sets the item color.
		/// </summary>
		public Color Color 
		{
			get 
			{ 
				return attributes.Color;
			} 
			set 
			{
				attributes.Color = value;
			} 
		}

		/// <summary>
		/// Gets or sets the item marker shape.
		/// </summary>
		public MarkerShape MarkerShape 
		{ 
			get 
			{
				return attributes.MarkerShape;
			} 
			set 
			{
				attributes.MarkerShape = value;
			} 
		}
		
		/// <summary>
		/// Gets a <see cref="BorderAttributes"/> object which determines the border style of the item.
		/// </summary>
		public BorderAttributes Border 
		{ 
			get 
			{
				return attributes.Border;
			} 
		}
		
		/// <summary>
		/// Gets or sets the item caption.
		/// </summary>
		public string Text 
		{ 
			get 
			{ 
				return attributes.Text;
			} 
			set 
			{
				// The owner is told about the new caption before it is stored, and only when the
				// item is bound to a collection.
				if (owner != null)
					owner.AssignTo (index, value);

				attributes.Text = value;
			} 
		}
		
		/// <summary>
		/// Gets or sets a picture used to display the item marker. 
		/// Setting this property also sets the MarkerShape property to <see cref="MarkerShape.Picture"/>.
		/// </summary>
		public Image Picture 
		{ 
			get 
			{ 
				return attributes.Picture;
			} 
			set 
			{
				attributes.Picture = value;
				// Assigning a picture forces the picture marker, even when the value is null.
				attributes.MarkerShape = DravoTec.WinForms.MarkerShape.Picture;
			} 
		}

		/// <summary>
		/// Gets or sets the alternate color used with a gradient or hatch fill display.
		/// </summary>
		public Color AlternateColor 
		{ 
			get 
			{ 
				return attributes.AlternateColor;
			} 
			set 
			{
				attributes.AlternateColor = value;
			} 
		}
		
		/// <summary>
		/// Gets or sets the fill style for the item marker.
		/// </summary>
		public HatchStyle Pattern 
		{ 
			get 
			{ 
				return attributes.Pattern;
			} 
			set 
			{ 
				attributes.Pattern = value;
				// A style of -1 means no hatch and switches back to a solid fill; any other value
				// selects pattern fill.
				if (value == (HatchStyle)(-1))
					attributes.FillMode = FillMode.Solid;
				else
					attributes.FillMode = FillMode.Pattern;
			} 
		}
		
		/// <summary>
		/// Gets a reference to the item's Link object.
		/// </summary>
		public Link Link 
		{ 
			get 
			{ 
				return attributes.Link;
			} 
		}

		/// <summary>
		/// Gets or sets a value indicating whether a line is displayed in the legend item.
		/// </summary>
		public bool ShowLine 
		{ 
			get 
			{ 
				return showLine;
			} 
			set 
			{
				showLine = value;
				// Only this setter and the Attributes setter request a repaint directly; the
				// others rely on the attributes object.
				this.RepaintLegend ();
			} 
		}

		/// <summary>
		/// Gets a <see cref="PointAttributes"/> object that describes the appearance of the item.
		/// </summary>
		public PointAttributes Attributes
		{
			get
			{
				return this.attributes;
			}
			set
			{
				// The replacement is not given this item's ambient here.
				this.attributes = value;
				this.RepaintLegend ();
			}
		}
	}
}
