/*
 * Loads a painter's skin description from an IImageResolver, which hands out values one at a time
 * through GetName and ReadInt32, so every value must be read in exactly the order it was written.
 * Deserialize drives the sequence: a flags header, a border type and a border color that appear
 * only when those flags ask for them, two names, a fixed run of rectangles and integers, segment
 * lists, a counted list of element renderers, optional gradient data, and finally a subclass hook
 * before the resolver is closed. The static helpers turn raw tokens into rectangles, colors, enums
 * and segment arrays, and ReadFlags reads just the header without loading the rest.
 */
namespace DravoTec.WinForms.Adornments
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Subclasses supply BuildRenderer and Dispose; the fields are filled by Deserialize and keep
	/// their defaults when the skin file does not exist.
	/// </summary>
	internal abstract class AdornmentPainter: IDisposable
	{
		// Methods
		public AdornmentPainter()
		{
			// Default color source, kept when the skin sets no border color or gives it as
			// numbers; Deserialize replaces it only for a named element.
			this.ColorElement = DravoTec.WinForms.Internal.ElementColor.EditorBackColor;		
		}

		public abstract void Dispose();

		public abstract DravoTec.WinForms.Adornments.BorderPainterBase BuildRenderer();

		internal static System.Drawing.Rectangle ReadRectangle(DravoTec.WinForms.Adornments.IImageResolver resolver)
		{
			// Four integers in x, y, width, height order, so the last two are sizes, not right and
			// bottom coordinates.
			int x = resolver.ReadInt32();
			int y = resolver.ReadInt32();
			int width = resolver.ReadInt32();
			int height = resolver.ReadInt32();
			return new System.Drawing.Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Accepts "r,g,b" or "a,r,g,b": "10,20,30" gives alpha 255 with red 10, and "128,255,0,0"
		/// gives alpha 128 with red 255. Null or empty text yields Transparent, any other part
		/// count yields Color.Empty, and int.Parse or Color.FromArgb throw on non-numeric parts or
		/// values outside 0 to 255.
		/// </summary>
		internal static System.Drawing.Color ParseColor(System.String text)
		{
			int red;
			int green;
			int blue;
			if (text != null)
			{
				if (text.Length == 0)
				{
					return System.Drawing.Color.Transparent;
				}
				string[] parts = text.Split(new char[] { ',' });
				// With three parts, alpha stays 255 (opaque).
				int alpha = 255;
				int index = 0;
				if (parts.Length == 4)
				{
					// Alpha is the leading part, so the color channels start one slot later.
					index = 1;
					alpha = int.Parse(parts[0]);
				}
				else
				{
					if (parts.Length != 3)
					{
						// Two or five parts, for example, end here with Color.Empty.
						return System.Drawing.Color.Empty;
					}
				}
				red = int.Parse(parts[index++]);
				green = int.Parse(parts[index++]);
				blue = int.Parse(parts[index++]);
				return System.Drawing.Color.FromArgb(alpha, red, green, blue);
			}
			return System.Drawing.Color.Transparent;
		}

		internal static System.Drawing.Color ReadColor(DravoTec.WinForms.Adornments.IImageResolver resolver)
		{
			return (DravoTec.WinForms.Adornments.AdornmentPainter.ParseColor(resolver.GetName()));
		}

		private static System.Enum ReadEnum(DravoTec.WinForms.Adornments.IImageResolver resolver, System.Type enumType)
		{
			// Parsing ignores case; Enum.Parse also accepts comma-separated names for flag enums
			// and throws on an unknown name.
			return ((System.Enum) (System.Enum.Parse(enumType, resolver.GetName(), true)));
		}

		internal static DravoTec.WinForms.Adornments.BoundsInfo[] ReadSegments(DravoTec.WinForms.Adornments.IImageResolver resolver)
		{
			int index = 0;
			int length = resolver.ReadInt32();
			// A zero count gives null rather than an empty array, so readers of Segments and Edges
			// must check for null.
			DravoTec.WinForms.Adornments.BoundsInfo[] segments = (length == 0) ? null : new DravoTec.WinForms.Adornments.BoundsInfo[length];
			while (index < length)
			{
				// Each entry takes five integers, placement flags then left, top, right and
				// bottom, written into the array slot in place.
				segments[index].Placement = ((DravoTec.WinForms.Adornments.ScanFlags) (resolver.ReadInt32()));
				segments[index].Left = resolver.ReadInt32();
				segments[index].Top = resolver.ReadInt32();
				segments[index].Right = resolver.ReadInt32();
				segments[index].Bottom = resolver.ReadInt32();
				index++;
			}
			return segments;
		}

		protected void Deserialize(DravoTec.WinForms.Adornments.IImageResolver resolver, System.String skinName, System.String fileName)
		{
			if (resolver != null)
			{
				if (fileName == null)
				{
					// Without an explicit file name, the resolver builds one from the skin name
					// with a .txt extension.
					fileName = resolver.Format(null, skinName, ".txt", DravoTec.WinForms.Adornments.LookupFlags.Text);
				}
				// A missing file leaves every field untouched, and the resolver is then not
				// closed.
				if (resolver.Exists(fileName))
				{
					// The flags are read first because they decide which optional blocks follow in
					// the stream.
					this.Flags = (DravoTec.WinForms.Adornments.PainterFlags) (DravoTec.WinForms.Adornments.AdornmentPainter.ReadEnum(resolver, typeof(DravoTec.WinForms.Adornments.PainterFlags)));
					if ((this.Flags & DravoTec.WinForms.Adornments.PainterFlags.InternalRectObj) != 0)
					{
						this.BorderType = (DravoTec.WinForms.Adornments.SimpleBorderType) (DravoTec.WinForms.Adornments.AdornmentPainter.ReadEnum(resolver, typeof(DravoTec.WinForms.Adornments.SimpleBorderType)));
					}
					if ((this.Flags & DravoTec.WinForms.Adornments.PainterFlags.BorderColor) != 0)
					{
						string colorText = resolver.GetName();
						// Text without commas is an ElementColor name, parsed ignoring case; with
						// commas it is a numeric color, and ColorElement keeps its default.
						if (colorText.IndexOf(',') == -1)
						{
							this.ColorElement = (DravoTec.WinForms.Internal.ElementColor) (System.Enum.Parse(typeof(DravoTec.WinForms.Internal.ElementColor), colorText, true));
						}
						else
						{
							this.Color = DravoTec.WinForms.Adornments.AdornmentPainter.ParseColor(colorText);
						}
					}
					this.Name = resolver.GetName();
					this.Caption = resolver.GetName();
					this.OuterRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.InnerRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.BoundsRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.ContentRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.ShadowRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.Thickness = resolver.ReadInt32();
					this.TextRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.Spacing = resolver.ReadInt32();
					this.PaddingRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.ClientRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					this.Segments = DravoTec.WinForms.Adornments.AdornmentPainter.ReadSegments(resolver);
					this.MarginRect = DravoTec.WinForms.Adornments.AdornmentPainter.ReadRectangle(resolver);
					// Each element renderer reads its own tokens from the same resolver, so they
					// sit between this count and the gradient block; a zero count leaves Items
					// null.
					int count = resolver.ReadInt32();
					if (count != 0)
					{
						this.Items = new DravoTec.WinForms.Adornments.AdornmentElementRenderer[count];
						for (int index = 0; index < count; index++)
						{
							this.Items[index] = new DravoTec.WinForms.Adornments.AdornmentElementRenderer(resolver);
						}
					}
					if ((this.Flags & DravoTec.WinForms.Adornments.PainterFlags.GradientList) != 0)
					{
						this.GradientMode = (LinearGradientMode) (DravoTec.WinForms.Adornments.AdornmentPainter.ReadEnum(resolver, typeof(LinearGradientMode)));
						this.GradientElement = (DravoTec.WinForms.Internal.ElementColor) (DravoTec.WinForms.Adornments.AdornmentPainter.ReadEnum(resolver, typeof(DravoTec.WinForms.Internal.ElementColor)));
						this.Edges = DravoTec.WinForms.Adornments.AdornmentPainter.ReadSegments(resolver);
					}
					// Subclasses read their additional values here, after all base fields and
					// before Close, so the stream is positioned right after the gradient block.
					this.ReadExtraData(resolver);
					resolver.Close();
				}
			}
		}


		protected virtual void ReadExtraData(DravoTec.WinForms.Adornments.IImageResolver resolver)
		{
		}

		/// <summary>
		/// Reads a skin's flags without loading it: takes the header, skips the border type token
		/// when InternalRectObj is set, and closes the resolver. A missing file returns zero flags.
		/// </summary>
		public static DravoTec.WinForms.Adornments.PainterFlags ReadFlags(DravoTec.WinForms.Adornments.IImageResolver resolver, System.String fileName, out System.String name)
		{
			DravoTec.WinForms.Adornments.PainterFlags flags = 0;
			name = null;
			if (resolver.Exists(fileName))
			{
				flags = (PainterFlags) (DravoTec.WinForms.Adornments.AdornmentPainter.ReadEnum(resolver, typeof(DravoTec.WinForms.Adornments.PainterFlags)));
				if ((flags & DravoTec.WinForms.Adornments.PainterFlags.InternalRectObj) != 0)
				{
					resolver.GetName();
				}
				resolver.Close();
			}
			return flags;
		}

		// Fields
		internal System.Drawing.Rectangle ContentRect;
		internal System.Drawing.Rectangle OuterRect;
		internal System.Drawing.Rectangle InnerRect;
		internal System.Drawing.Rectangle MarginRect;
		internal System.Drawing.Rectangle BoundsRect;
		internal System.Drawing.Rectangle TextRect;
		internal System.Drawing.Rectangle ShadowRect;
		internal int Thickness;
		internal int Spacing;
		internal System.String Caption;
		internal System.String Name;
		internal DravoTec.WinForms.Adornments.PainterFlags Flags;
		internal DravoTec.WinForms.Adornments.AdornmentElementRenderer[] Items;
		internal DravoTec.WinForms.Adornments.BoundsInfo[] Segments;
		internal System.Drawing.Rectangle PaddingRect;
		internal System.Drawing.Rectangle ClientRect;
		internal DravoTec.WinForms.Adornments.SimpleBorderType BorderType;
		internal DravoTec.WinForms.Adornments.BoundsInfo[] Edges;
		internal System.Drawing.Drawing2D.LinearGradientMode GradientMode;
		internal DravoTec.WinForms.Internal.ElementColor GradientElement;
		internal System.Drawing.Color Color;
		internal DravoTec.WinForms.Internal.ElementColor ColorElement;
	}
}
