/*
 * Holds the chart's per-series and per-point display attributes, and adds helpers for line and
 * label styles, registry-based install paths and read-only property descriptors. AttributesBase
 * keeps every attribute in a public field. Callers read and write these fields by AttributeCode
 * through GetAttribute and SetAttribute, which box and unbox the values, and
 * AttributeCodeToMultiFlag maps a code to the flag used for multi-selection. LineInfo and
 * PointLabelAttributesBase are value-type parts of those attributes that persist themselves
 * through IPersistBase. ProductInfo builds a path under the local-machine registry key and
 * resolves file names against the install directory found there, unless InstallDirectory is
 * already set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms
{
	namespace Internal
	{

	/// <summary>
	/// Mutable attribute bag for a series or a single point; because its line, border and
	/// pointLabels fields are structs, a copy of the object carries its own copy of them.
	/// </summary>
	public sealed class AttributesBase
	{
		public AttributesFlags			flags;						// flags to identify the object type
        /// <summary>
        /// These constants repeat the values the constructor assigns to markerShape and
        /// borderEffect, so changing one default means changing both places.
        /// </summary>
        public const MarkerShape        MarkerShapeDefault = MarkerShape.Marble;
        public const BorderEffect       BorderEffectDefault = BorderEffect.Dark;
		public short					volume;						// gallery volume
        public BorderEffect             borderEffect;
        public BarShape					barShape;
		public Image					image;						// image
		public FillMode					fillMode;					// fill mode
		public Color					color;						// color
		public Color					alternateColor;				// alternate color
		public HatchStyle				pattern;					// pattern
		public Link						link;						// hyperlink
		public short					sliceSeparation;			// slice separation
		
		public LineInfo                 border;                     // border info        
        public LineInfo                 line;                       // line info

		public short					markerSize;					// marker size
		public MarkerShape				markerShape;				// marker shape
		public PointLabelAttributesBase	pointLabels;				// pointLabels attributes
		public AxisX					axisX;
		public AxisY					axisY;
		public string					text;						// text of a point
		public Stacked					stacked;					// whether stacked or not
		public Gallery					gallery;					// the curr selected gallery type
		public short					markerStep;					// step to reduce the # of markers
		public Font						markerFont;					// font for the MarkerShape.Text
		public int						seriesIndex;				// series index number
    	public int						pointIndex;					// point index number (-1 = SeriesAttributes)
		public object					source;						// object that we were cloned from (null for main object)
		/// <summary>
		/// Clone resets this to MultiFlag.None, so a new copy never starts with a pending
		/// multi-selection.
		/// </summary>
		public MultiFlag				multiMask;					// used for Chart.Series multi-selection
		public IGalleryType				galleryType;				// current gallery type
		public IGalleryTypeEx			galleryTypeEx;				// extended details on current gallery type (if applicable)
		public int						galleryIndex;				// index of gallery type within Gal_Types (arrays) table
        public GalleryProp              typeProp;

		// constructor
		public AttributesBase()
		{
			// line and border are struct fields, so their members can be set directly without
			// constructing a LineInfo first. pointLabels is also a struct, and it is replaced with
			// a fresh zeroed value before its alignments are set.
			line.width				= 2;
			border.width			= 1;
			flags					= AttributesFlags.None;
			volume					= 75;
			pointLabels				= new PointLabelAttributesBase();
			pointLabels.alignment	= StringAlignment.Center;
			pointLabels.lineAlignment= StringAlignment.Far;
			fillMode				= FillMode.Solid;
			color					= Color.Empty;
			alternateColor			= Color.Empty;
            gallery                 = Gallery.Lines;
			stacked					= Stacked.No;
			markerStep				= 1;
			markerShape				= MarkerShape.Marble;
			markerSize				= 3;
			borderEffect		    = BorderEffect.Dark;
			text					= String.Empty;
			barShape				= BarShape.Rectangle;
			pattern					= (HatchStyle)(-1);
		}
        // provides a duplicate copy of the object.
		public AttributesBase Clone()
		{
			// MemberwiseClone is a shallow copy: reference fields such as image, link, axisX,
			// axisY, markerFont and galleryType stay shared with the original, while the struct
			// fields are copied by value. The Font inside pointLabels is still shared.
			AttributesBase t = (AttributesBase)MemberwiseClone();
			t.source = null; // otherwise this refers back to the wrong thing
			t.multiMask = MultiFlag.None; // ensure this isn't copied over
			return t;
		}
        // check whether a certain flag is set
		public bool IsFlag(AttributesFlags flag)
		{
			// True if any bit of flag is set, so passing a combined mask tests whether at least
			// one of its bits is on, not whether all of them are.
			return (flags & flag) != 0;
		}
        // set (or unset) a flag
		public void SetFlag(AttributesFlags flag, bool set)
		{
			// Only the bits in flag change, and the other bits keep their values. For example,
			// clearing NoBorders leaves HideSeries as it was.
			if (set) flags |= flag; else flags &= ~flag;
		}
        // get the gallery requirement - number of series
		public int GetReqSeries()
		{
			// Depends on galleryType having been assigned first, because the call is made on it
			// with no null check, and galleryIndex selects the entry that galleryType reports on.
			return galleryType.GetNumSeries(galleryIndex);
		}
        // return specified attribute value
		public object GetAttribute(AttributeCode attributeCode)
		{
			// Boxes the field that matches the code. Visibility codes are stored as inverted
			// flags, so Border_Visible returns true when NoBorders is clear, and Visible returns
			// true when HideSeries is clear. Tag always yields null and DelayedMultiMask always
			// yields a boxed int 0. A code with no case raises ArgumentException using the
			// localized "ErrAttrCode" message.
			switch (attributeCode)
			{
				case AttributeCode.Volume :		return volume;
				case AttributeCode.BarShape :	return barShape;
				case AttributeCode.Picture :	return image;
				case AttributeCode.FillMode :	return fillMode;
				case AttributeCode.Color :		return color;
				case AttributeCode.AlternateColor :	return alternateColor;
				case AttributeCode.Pattern :	return pattern;
				case AttributeCode.Link :		return link;
				case AttributeCode.SeparateSlice :	return sliceSeparation;
                        
				case AttributeCode.Line_Width :	return line.width;
				case AttributeCode.Line_Style :	return line.dashStyle;
				case AttributeCode.Line_StartCap :	return line.startCap;
				case AttributeCode.Line_EndCap :	return line.endCap;
                
                case AttributeCode.Border_Width :	    return border.width;
				case AttributeCode.Border_Style :	    return border.dashStyle;
				case AttributeCode.Border_Color :	    return border.color;
				case AttributeCode.Border_Effect :	    return borderEffect;
				case AttributeCode.Border_Visible :	    return ! IsFlag(AttributesFlags.NoBorders);
				case AttributeCode.Border_BetweenSegments : return IsFlag(AttributesFlags.InternalBorder);
				case AttributeCode.Border_UseForLines : return IsFlag(AttributesFlags.UseBorderForLines);
				case AttributeCode.PointLabels_Visible :	return pointLabels.visible;
				case AttributeCode.PointLabels_Alignment :	return pointLabels.alignment;
				case AttributeCode.PointLabels_Angle :	return pointLabels.angle;
				case AttributeCode.PointLabels_TextColor :	return pointLabels.textColor;
				case AttributeCode.PointLabels_BackColor :	return pointLabels.backColor;
				case AttributeCode.PointLabels_BorderColor :	return pointLabels.borderColor;
				case AttributeCode.PointLabels_BorderWidth :	return pointLabels.borderWidth;
				case AttributeCode.PointLabels_Font :	return pointLabels.font;
				case AttributeCode.PointLabels_Format :	return pointLabels.format;
				case AttributeCode.PointLabels_Offset :	return pointLabels.offset;
				case AttributeCode.PointLabels_RichText : return pointLabels.richText;
				case AttributeCode.PointLabels_LineAlignment : return pointLabels.lineAlignment;
				case AttributeCode.AxisX :		return axisX;
				case AttributeCode.AxisY :		return axisY;
				case AttributeCode.Text :		return text;
				case AttributeCode.Stacked :	return stacked;
				case AttributeCode.Gallery :	return gallery;
				case AttributeCode.MarkerShape :	return markerShape;
				case AttributeCode.MarkerSize :		return markerSize;
				case AttributeCode.MarkerStep :		return markerStep;
				case AttributeCode.MarkerFont :		return markerFont;

    			case AttributeCode.Tag :		return null; // no longer supported
                
				case AttributeCode.Visible :	return ! IsFlag(AttributesFlags.HideSeries);

				case AttributeCode.DelayedMultiMask: return 0;
				default :						throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
			}
		}
        // set specified attribute value
		public void SetAttribute(AttributeCode attributeCode, object thisValue)
		{
			// Each case unboxes thisValue straight to the field's type, so the caller must pass
			// the exact boxed type. For example, a short field such as Volume needs a boxed short,
			// and a boxed int makes the cast throw InvalidCastException. Pattern is the only case
			// that goes through Convert and so accepts any integer-convertible value.
			switch (attributeCode)
			{
				case AttributeCode.Volume :		volume = (short)thisValue;
												break;
				case AttributeCode.BarShape :	barShape = (BarShape)thisValue;
												break;
				case AttributeCode.Picture :	image = (Image)thisValue;
												break;
				case AttributeCode.FillMode :	fillMode = (FillMode)thisValue;
												break;
				case AttributeCode.Color :		color = (Color)thisValue;
												break;
				case AttributeCode.AlternateColor :	alternateColor = (Color)thisValue;
												break;
				// The value may be boxed as a short or as the HatchStyle that GetAttribute
				// returns.
				case AttributeCode.Pattern :	pattern = (HatchStyle)Convert.ToInt32(thisValue, System.Globalization.CultureInfo.InvariantCulture);
												break;
				case AttributeCode.Link :		link = (Link)thisValue;
												break;
				case AttributeCode.SeparateSlice :	sliceSeparation = (short)thisValue;
												break;
                        
				case AttributeCode.Line_Width :	line.width = (short)thisValue;
												break;
				case AttributeCode.Line_Style :	line.dashStyle = (DashStyle)thisValue;
												break;
				case AttributeCode.Line_StartCap :	line.startCap = (LineCap)thisValue;
												break;
				case AttributeCode.Line_EndCap :	line.endCap = (LineCap)thisValue;
												break;

                case AttributeCode.Border_Width :	    border.width = (short)thisValue;
			            						break;
				case AttributeCode.Border_Style :	    border.dashStyle = (DashStyle)thisValue;
                                                        break;
				case AttributeCode.Border_Color :	    border.color = (Color)thisValue;
				                                        break;
				case AttributeCode.Border_Effect :		borderEffect = (BorderEffect)thisValue;
						            					break;
                // The flag stores the inverse of the visible value, so passing true clears
                // NoBorders and passing false sets it.
                case AttributeCode.Border_Visible :	    SetFlag(AttributesFlags.NoBorders, ! (bool)thisValue);
				    	                                break;
				case AttributeCode.Border_BetweenSegments : SetFlag(AttributesFlags.InternalBorder, (bool)thisValue);
				                                            break;
				case AttributeCode.Border_UseForLines : SetFlag(AttributesFlags.UseBorderForLines, (bool)thisValue);
				                                        break;
				case AttributeCode.PointLabels_Visible :	pointLabels.visible = (bool)thisValue;
												break;
				case AttributeCode.PointLabels_Alignment :	pointLabels.alignment = (StringAlignment)thisValue;
												break;
				case AttributeCode.PointLabels_Angle :	pointLabels.angle = (short)thisValue;
												break;
				case AttributeCode.PointLabels_TextColor :	pointLabels.textColor = (Color)thisValue;
												break;
				case AttributeCode.PointLabels_BackColor :	pointLabels.backColor = (Color)thisValue;
												break;
				case AttributeCode.PointLabels_BorderColor :	pointLabels.borderColor = (Color)thisValue;
												break;
				case AttributeCode.PointLabels_BorderWidth :	pointLabels.borderWidth = (short)thisValue;
												break;
				case AttributeCode.PointLabels_Font :	pointLabels.font = (Font)thisValue;
												break;
				case AttributeCode.PointLabels_Format :	pointLabels.format = (string)thisValue;
												break;
				case AttributeCode.PointLabels_Offset :	pointLabels.offset = (Point)thisValue;
												break;
				case AttributeCode.PointLabels_RichText : pointLabels.richText = (bool)thisValue;
												break;
				case AttributeCode.PointLabels_LineAlignment : pointLabels.lineAlignment = (StringAlignment)thisValue;
												break;
				case AttributeCode.AxisX :		axisX = (AxisX)thisValue;
												break;
				case AttributeCode.AxisY :		axisY = (AxisY)thisValue;
												break;
				case AttributeCode.Text :		text = (string)thisValue;
												break;
				case AttributeCode.Stacked :	stacked = (Stacked)thisValue;
												break;
				case AttributeCode.Gallery :	gallery = (Gallery)thisValue;
												break;
				case AttributeCode.MarkerShape :	markerShape = (MarkerShape)thisValue;
												break;
				case AttributeCode.MarkerSize :		markerSize = (short)thisValue;
												break;
				case AttributeCode.MarkerStep :		markerStep = (short)thisValue;
												break;
				case AttributeCode.MarkerFont :		markerFont = (Font)thisValue;
                                            	break;
				// Same inversion as Border_Visible: true clears HideSeries, false sets it. The
				// result matches what GetAttribute reports for Visible.
				case AttributeCode.Visible :	if ((bool)thisValue) flags &= ~AttributesFlags.HideSeries;
				                                else flags |= AttributesFlags.HideSeries;
                                               	break;
				// Both codes are accepted but leave every field unchanged, so a caller looping
				// over all codes does not hit the ArgumentException.
				case AttributeCode.Tag :		break; // no longer supported
				case AttributeCode.DelayedMultiMask: break; // cannot assign this!
				default :						throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
			}
		}
		// convert AttributeCode into MultiFlag value
		public static MultiFlag AttributeCodeToMultiFlag(AttributeCode attribute)
		{
			// Looks up the flag by the numeric value of the enum. The table's order must therefore
			// follow AttributeCode's numbering exactly, and a code at or past the table length
			// throws IndexOutOfRangeException.
			return amultiFlag[(int)attribute];
		}

		/// <summary>
		/// Position i holds the flag for the AttributeCode whose value is i. Several positions
		/// share one flag, for example both LineCap entries and the repeated Border and PointLabels
		/// entries, so different codes can mark the same multi-selection group.
		/// </summary>
		static private MultiFlag[] amultiFlag = new MultiFlag[] 
		{
			MultiFlag.CylSides, MultiFlag.MarkerShape, MultiFlag.MarkerSize, MultiFlag.Picture, MultiFlag.Volume,
			MultiFlag.BorderWidth, MultiFlag.BorderStyle,
			MultiFlag.BorderWidth, MultiFlag.BorderStyle, MultiFlag.BorderColor,
			MultiFlag.PointLabelAlignment,
			MultiFlag.PointLabelAngle, MultiFlag.FillMode,
			MultiFlag.BorderEffect,
			MultiFlag.Color, MultiFlag.BkColor,
			MultiFlag.Link, MultiFlag.MarkerStep, MultiFlag.Stacked, MultiFlag.AxisY, MultiFlag.AxisX, MultiFlag.Gallery,
			MultiFlag.Pattern, MultiFlag.Visible, MultiFlag.Border, MultiFlag.PointLabels, MultiFlag.SeparateSlice,
			MultiFlag.PointLabelTextColor, MultiFlag.PointLabelBackColor, MultiFlag.PointLabelBorderColor, MultiFlag.PointLabelBorderWidth,
			MultiFlag.PointLabelFont, MultiFlag.Tag, MultiFlag.Text, MultiFlag.LineCap, MultiFlag.LineCap,
			MultiFlag.InternalBorder, MultiFlag.MarkerFont,
			MultiFlag.PointLabelAlignment, MultiFlag.PointLabelAlignment, MultiFlag.PointLabels, MultiFlag.PointLabels,
			MultiFlag.Border,
			MultiFlag.None };
	}

    /// <summary>
    /// Describes a pen as width, color, dash style and caps. It is embedded by value in
    /// AttributesBase as both line and border.
    /// </summary>
    public struct LineInfo : IPersistable
    {
        public void Serialize(bool saving, IPersistBase pers)
        {
            // Width and color are exchanged by reference. The three enum values go through the
            // object-returning overload and are cast back, with defaults of width 1, Solid and
            // Flat.
            pers.Serialize("Width", ref width, 1);
            pers.Serialize("Color", ref color);
            dashStyle = (DashStyle)pers.Serialize("Style", dashStyle, DashStyle.Solid);
            startCap = (LineCap)pers.Serialize("StartCap", startCap, LineCap.Flat);
            endCap = (LineCap)pers.Serialize("EndCap", endCap, LineCap.Flat);
        }

        public short            width;         // width
        public Color            color;         // color
        public DashStyle        dashStyle;	   // line style
        public LineCap          startCap;	   // start cap
        public LineCap          endCap;	       // end cap

        /// <summary>
        /// Returns a new Pen each time; the caller owns it and must dispose it. When dashStyle is
        /// Custom it is not applied, so the pen keeps whatever dash style it was created with.
        /// </summary>
        public Pen              CreatePen()
        {
            Pen pen;
            pen = new Pen(this.color, this.width);
            if (this.dashStyle != DashStyle.Custom)
                pen.DashStyle = this.dashStyle;
            // the follwoing could have been placed under the branch above (Custom dash style)
            // but we discovered a bug in gdi32.dll that cleares the caps whenever
            // we assign DashStyle via gdi32.dll
            pen.StartCap = this.startCap;
            pen.EndCap = this.endCap;
            return pen;
        }
        /// <summary>
        /// Only another boxed LineInfo can compare equal. Null or any other type returns false
        /// before the unboxing cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            LineInfo l = (LineInfo)obj;
            return Equals(ref l);
        }

        public override int GetHashCode()
        {
            // Uses only width and color. Values that are equal under Equals share both fields, so
            // they also share this hash, even though different caps or dash styles can collide.
            return width + color.GetHashCode();
        }

        /// <summary>
        /// Takes the other value by ref to avoid copying the struct. All five fields must match.
        /// </summary>
        public bool Equals(ref LineInfo line)
        {
            return 
            width == line.width &&
            color == line.color &&
            dashStyle == line.dashStyle && 
            startCap == line.startCap && 
            endCap == line.endCap;
        }

        /// <summary>
        /// The operators take their operands by value and then compare the copies field by field
        /// through Equals(ref).
        /// </summary>
        public static bool operator ==(LineInfo a, LineInfo b)
        {
            return a.Equals(ref b);
        }

        public static bool operator !=(LineInfo a, LineInfo b)
        {
            return !a.Equals(ref b);
        }
    }

    /// <summary>
    /// Point-label settings for a series or point. They are copied along with their owner, except
    /// the Font reference, which stays shared.
    /// </summary>
    public struct PointLabelAttributesBase : IPersistable
    {
        public void Serialize(bool saving, IPersistBase pers)
        {

            // Each block runs only when pers.FileContents includes its group, so a partial load
            // leaves the fields of the other groups as they were. For example, a fonts-only pass
            // reads or writes just Font.
            if (((FileContents)pers.FileContents & FileContents.General) != 0)
            {
                pers.Serialize("Visible", ref visible, false);
                pers.Serialize("Angle", ref angle, 0);
                pers.Serialize("Format", ref format);
                alignment = (StringAlignment)pers.Serialize("Alignment", alignment, StringAlignment.Center);
                lineAlignment = (StringAlignment)pers.Serialize("LineAlignment", lineAlignment, StringAlignment.Far);
                pers.Serialize("Offset", ref offset);
                pers.Serialize("RichText", ref richText, false);
            }

            if (((FileContents)pers.FileContents & FileContents.Fonts) != 0)
            {
                pers.Serialize("Font", ref font);
            }

            if (((FileContents)pers.FileContents & FileContents.ColorsAndStyles) != 0)
            {
                pers.Serialize("TextColor", ref textColor);
                pers.Serialize("BackColor", ref backColor);
                pers.Serialize("BorderColor", ref borderColor);
                pers.Serialize("BorderWidth", ref borderWidth, 1);
            }
        }

        public bool						visible;						// Boolean, true means display point labels
        public short					angle;							// integer in the range 0-359, quantified in "steps" of 30 degrees
        public StringAlignment			alignment;						// how text is aligned at point position
        public StringAlignment			lineAlignment;					// how text is aligned at point position
        public Font						font;							// text font
        public Color					textColor;						// text color
        public Color					backColor;						// text background color
        public Color					borderColor;					// text border color
        public short					borderWidth;					// text border width
        public Point					offset;							// offset from actual position
        public string					format;							// format string
        public bool						richText;						// whether we use rich text display
    }

    // Same as Point but with three members
    //
    public struct Point3D
    {
        /// <summary>
        /// Plain value holder; a default Point3D is (0,0,0).
        /// </summary>
        public Point3D(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public override string ToString()
        {
            // Writes the three coordinates separated by commas, for example "1,2,-3" for (1,2,-3).
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0},{1},{2}", this.x, this.y, this.z);
        }
        public int	x;
        public int	y;
        public int z;
    }

    /// <summary>
    /// Static-only helper; the private constructor below prevents instances from being created.
    /// </summary>
    public sealed class ProductInfo
    {
        private ProductInfo()
        {
        }
        public static string RegistryPath
        {
            get
            {
                // Invariant culture keeps the key identical on every locale, e.g.
                // Software\SysaVo, Inc.\DravoTec for .NET\7.0.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"Software\SysaVo, Inc.\{0}\{1}", Name, Version);
            }
        }
        /// <summary>
        /// Opens a persister on a key under HKEY_LOCAL_MACHINE. A null value opens RegistryPath
        /// itself. Otherwise value is appended, with a backslash added when it lacks a leading one,
        /// so "Data" and "\Data" both give RegistryPath + "\Data".
        /// </summary>
        public static IPersistBase ReadMachineConfiguration(string value)
        {
            string s = RegistryPath;
            if (value != null)
            {
                // Reads the first character with no length check, so an empty string throws
                // IndexOutOfRangeException here.
                if (value[0] != '\\')
                {
                    s += @"\";
                }
                s += value;
            }
            return new RegistryPersister(Microsoft.Win32.Registry.LocalMachine, s);
        }
        /// <summary>
        /// Reads PathName from the root product key, disposing the persister through using.
        /// </summary>
        public static string GetSubdirectory(string folder)
        {
            string s = null;
            using (IPersistBase persistBase = ReadMachineConfiguration(null))
            {
                persistBase.Serialize("PathName", ref s);
            }
            // When PathName is absent, the result is empty even if a folder was requested; the
            // folder is only combined onto a found path.
            if (s == null)
            {
                return string.Empty;
            }
            if (folder != null)
            {
                s = System.IO.Path.Combine(s, folder);
            }
            return s;
        }
        public const string Version = "7.0";
        public const string VirtualFolder = "dravotec70";
        public const string Name = "DravoTec for .NET";
        /// <summary>
        /// When set, it takes priority over the registry in ResolvePath.
        /// </summary>
        internal static string InstallDirectory;
        /// <summary>
        /// If neither InstallDirectory nor the registry gives a directory, directory is empty and
        /// Path.Combine returns fileName unchanged, so "a.js" resolves to the relative path "a.js".
        /// </summary>
        internal static string ResolvePath(string fileName)
        {
            string directory = InstallDirectory;
            if (directory == null)
            {
                directory = GetSubdirectory("bin");
            }
            return System.IO.Path.Combine(directory, fileName);
        }
        internal static string ResolveUrl(string fileName, bool asUrl)
        {
            string path = ResolvePath(fileName);
            if (asUrl)
            {
                return "file:///" + path.Replace("\\", "/");
            }
            return path;
        }
    }

    /// <summary>
    /// A read-only PropertyDescriptor with no attributes. Reset and set do nothing, nothing is
    /// reported for serialization, and ComponentType is null, so subclasses only need to supply
    /// PropertyType and GetValue.
    /// </summary>
    public abstract class BasicDescriptor : System.ComponentModel.PropertyDescriptor
    {

        protected BasicDescriptor(string sName) : base(sName, null)
        {
        }
        public override bool CanResetValue(object component)
        {
            return false;
        }
        public override Type ComponentType
        {
            get
            {
                return null;
            }
        }
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        public override void ResetValue(object component)
        {
        }
        /// <summary>
        /// Writes are silently ignored, which is consistent with IsReadOnly returning true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
    /// <summary>
    /// Reports whatever type it was constructed with as PropertyType.
    /// </summary>
    public class TypedDescriptor : BasicDescriptor
    {
        public TypedDescriptor(string sName, System.Type type) : base(sName)
        {
            ValueType = type;
        }
        public override System.Type PropertyType
        {
            get
            {
                return ValueType;
            }
        }
        /// <summary>
        /// The value of this property is the queried object itself, so a binding to it shows the
        /// component and not one of its members.
        /// </summary>
        public override object GetValue(object component)
        {
            return component;
        }

        protected System.Type ValueType;
    }
	}
}
