/*
 * Turns an SVG map document into annotation shapes and text labels sized for the screen. Calling
 * FindSvgGroup first matters: it finds the root svg element, stores the viewBox size on the map
 * through ReadViewBox, and returns the first g child, whose style sets the default font in
 * fontFamily_ and fontSize_ used by every later text read. Callers then pass child elements to the
 * Parse methods, which build polygons through the Add methods, or to CreateTextAnnotation, which
 * reads position and tspan text through ReadTextElement. Coordinates are multiplied by screen dpi
 * over 72; font sizes are not.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using DravoTec.WinForms.Annotation;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Converts the elements of an SVG map into annotation objects.
	/// </summary>
	internal class SvgMapLoader
	{
		/// <summary>
		/// SVG units are treated as points, so multiplying by the screen dpi and dividing by this
		/// gives pixels: 72 units at 96 dpi become 96 pixels.
		/// </summary>
		const double PointPerInch = 72;
		MapGallery map_;
		System.Globalization.CultureInfo invCul_;
		/// <summary>
		/// Font defaults for text with no style of its own. They start as the map font and are
		/// replaced when FindSvgGroup reads the group style.
		/// </summary>
		string fontFamily_;
		float fontSize_ = 0;
		/// <summary>
		/// Kept so CreateTextAnnotation can tell whether a label's font is still the map's own
		/// font.
		/// </summary>
		Font defaultFont;

		public SvgMapLoader( MapGallery map )
        {
			this.map_=map;
			defaultFont=map_.Map.Font;

			fontFamily_=defaultFont.FontFamily.Name;
			fontSize_=defaultFont.Size;
			invCul_=System.Globalization.CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Upper-cases only str1, with the invariant culture, and compares it ordinally with str2,
		/// so str2 must already be upper case: "viewBox" becomes "VIEWBOX" and matches, while a
		/// lower-case str2 never matches.
		/// </summary>
		internal static bool EqualsUpperInCulture( string str1, string str2, System.Globalization.CultureInfo culture )
		{
			return ( str1.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == str2 );
		}

		internal bool EqualsUpper( string str1, string str2 )
		{
			return EqualsUpperInCulture( str1, str2, map_.Culture );
		}

		/// <summary>
		/// Scans only the document's top-level nodes. An svg element without a g child is passed
		/// over and the next one is tried; null comes back when none qualifies.
		/// </summary>
		internal XmlNode FindSvgGroup(XmlDocument xmlDoc)
		{
			foreach(XmlNode node in xmlDoc.ChildNodes)
			{
				if(node.NodeType!=XmlNodeType.Element)
					continue;

				if(!EqualsUpper(node.Name, "SVG"))
					continue;

				ReadViewBox(node);

				foreach(XmlNode group in node.ChildNodes)
				{
					if(EqualsUpper(group.Name, "G"))
					{
						XmlAttributeCollection attrs=group.Attributes;
						foreach(XmlAttribute attr in attrs)
						{
							if(EqualsUpper(attr.Name, "STYLE"))
							{
								// Only the first STYLE attribute is read, and its font becomes the
								// default for all text parsed afterwards.
								ParseFontStyle(attr.Value, out fontFamily_, out fontSize_);
								break;
							}
						}
						return group;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null both when the node has no attribute collection, as with text nodes, and
		/// when no attribute is named id in any case.
		/// </summary>
		internal string GetId(XmlNode group)
		{
			string id=null;
			XmlAttributeCollection attrs=group.Attributes;
			if(attrs==null)
				return null;

			foreach(XmlAttribute attr in attrs)
			{
				if(EqualsUpper(attr.Name, "ID"))
				{
					id=attr.Value;
					break;
				}
			}
			return id;
		}

		/// <summary>
		/// viewBox is read as "min-x min-y width height" separated by single spaces, and only width
		/// and height are kept. Example: a width of "595.3" rounds to 595 in Convert.ToInt32, then
		/// 595*96/72 = 793.3 truncates to 793 at 96 dpi.
		/// </summary>
		internal void ReadViewBox(XmlNode svgNode)
		{

			string values=string.Empty;
			// Reset first so that a document without a viewBox leaves the size at zero instead of
			// the previous document's value.
			map_.MapSvgSize=new Size(0,0);
			float dpi=MapGallery.GetScreenDpi();

			foreach(XmlAttribute attr in svgNode.Attributes)
				if(EqualsUpper(attr.Name, "VIEWBOX"))
				{
					values=attr.Value;
					break;
				}

			if(values.Length>0)
			{
				string strH, strV;
				values=SplitFirstToken(values, out strH);
				// The first two tokens are min-x and min-y and are discarded; the third call
				// leaves the width in strH.
				values=SplitFirstToken(values, out strH);
				values=SplitFirstToken(values, out strH);
				int w=(int)(Convert.ToInt32(Convert.ToDouble(strH, invCul_), invCul_)*dpi/PointPerInch);
				values=SplitFirstToken(values, out strV);
				int h=(int)(Convert.ToInt32(Convert.ToDouble(strV, invCul_), invCul_)*dpi/PointPerInch);
				map_.MapSvgSize=new Size(w, h);
			}
		}

		internal AnnotationText CreateTextAnnotation(XmlNode node, out string text, out MapSelectionMode annoType)
		{
			return CreateTextAnnotation(node, out text, out annoType, false);
		}

		/// <summary>
		/// Font and position come from ReadTextElement using the TRANSFORM attribute. A label whose
		/// family and size equal the map font gets a copy of that font, style included, and is
		/// marked Secondary; any other label gets a regular-style font of the family and size read
		/// and is marked Primary.
		/// </summary>
		internal AnnotationText CreateTextAnnotation(XmlNode node, out string text, out MapSelectionMode annoType, bool isXcalTextStyle)
		{
			int posX=0, posY=0;
			string fontFamilyName=fontFamily_;
			float fontSize=fontSize_;
			text=ReadTextElement(node, out posX, out posY, "TRANSFORM", out fontFamilyName, out fontSize);

			AnnotationText ta=new AnnotationText(text);
			ta.Clip=false;
			ta.WordWrap=false;

			if(fontFamilyName==defaultFont.FontFamily.Name && fontSize==defaultFont.Size)
			{
				ta.Font=new Font(defaultFont.FontFamily , defaultFont.Size, defaultFont.Style);
				annoType=MapSelectionMode.Secondary;
			}
			else
			{
				ta.Font=new Font(fontFamilyName, fontSize);
				annoType=MapSelectionMode.Primary;
			}
			ta.Color=Color.Transparent;
			// Shifts the box 5 pixels left and up, and lifts it by the font size as well: posX
			// 133, posY 266 and size 12 give Left 128 and Top 249.
			ta.Left=posX-5;
			ta.Top=(posY-(int)fontSize-5);
			ta.Align=StringAlignment.Center;
			ta.LineAlignment=StringAlignment.Center;
			ta.Border.Color=Color.Transparent;

			return ta;
		}

		/// <summary>
		/// Fill comes from the first STYLE attribute and is applied only when it holds a "fill:#"
		/// colour. AddRectangle adds exactly one polygon, so that lone shape is returned in place
		/// of the group; the same holds for the polyline and line versions.
		/// </summary>
		internal AnnotationObject ParseRectangle(XmlNode group)
		{
			AnnotationGroup ag=new AnnotationGroup();
			AddRectangle(ag, group);

			foreach(XmlAttribute attr in group.Attributes)
			{
				if(EqualsUpper(attr.Name, "STYLE"))
				{
					Color c;
					ParseFillColor(attr.Value, out c);
					if(!c.IsEmpty)
					{
						ag.Color=c;
					}
					break;
				}
			}
			if(ag.List.Count==1)return ag.List[0];

			return ag;
		}

		internal AnnotationObject ParsePolyline(XmlNode group)
		{
			AnnotationGroup ag=new AnnotationGroup();
			AddPolyline(ag, group);

			foreach(XmlAttribute attr in group.Attributes)
			{
				if(EqualsUpper(attr.Name, "STYLE"))
				{
					Color c;
					ParseFillColor(attr.Value, out c);
					if(!c.IsEmpty)
					{
						ag.Color=c;
					}
					break;
				}
			}
			if(ag.List.Count==1)return ag.List[0];

			return ag;
		}

		/// <summary>
		/// A path can yield several polygons, one for each subpath closed with z and followed by M,
		/// and in that case the whole group is returned.
		/// </summary>
		internal AnnotationObject ParsePath(XmlNode group)
		{
			AnnotationGroup ag=new AnnotationGroup();
			AddPath(ag, group);

			foreach(XmlAttribute attr in group.Attributes)
			{
				if(EqualsUpper(attr.Name, "STYLE"))
				{
					Color c;
					ParseFillColor(attr.Value, out c);
					if(!c.IsEmpty)
					{
						ag.Color=c;
					}
					break;
				}
			}
			if(ag.List.Count==1)return ag.List[0];
			
			return ag;
		}

		internal AnnotationObject ParseLine(XmlNode group)
		{
			AnnotationGroup ag=new AnnotationGroup();
			AddLine(ag, group);

			foreach(XmlAttribute attr in group.Attributes)
			{
				if(EqualsUpper(attr.Name, "STYLE"))
				{
					Color c;
					ParseFillColor(attr.Value, out c);
					if(!c.IsEmpty)
					{
						ag.Color=c;
					}
					break;
				}
			}
			if(ag.List.Count==1)
			{
				return ag.List[0];
			}
			return ag;
		}

		/// <summary>
		/// Position comes from a matrix-style transform such as "matrix(1 0 0 1 100 200)". After
		/// the opening parenthesis five tokens are split off, the fifth being 100, and the sixth,
		/// 200, ends at the closing parenthesis; at 96 dpi these become posX 133 and posY 266. The
		/// font out values start from the group defaults and end with the last tspan style seen.
		/// </summary>
		internal string ReadTextElement(XmlNode node, out int posX, out int posY,
			string lookupAttrName, out string fontFamilyName, out float fontSize)
		{
			string values=String.Empty;

			posX=posY=0;
			fontFamilyName=fontFamily_;
			fontSize=fontSize_;
			float dpi=MapGallery.GetScreenDpi();

			foreach(XmlAttribute attr in node.Attributes)
			{
				if(EqualsUpper(attr.Name, lookupAttrName))
				{
					values=attr.Value;
					break;
				}
			}

			if(values.Length>0)
			{
				int pos=values.IndexOf("(");
				if(pos>0)
				{
					string number;
					values=values.Substring(pos+1);
					values=SplitFirstToken(values, out number);
					values=SplitFirstToken(values, out number);
					values=SplitFirstToken(values, out number);
					values=SplitFirstToken(values, out number);
					values=SplitFirstToken(values, out number);
					posX=(int)(Convert.ToInt32(Convert.ToDouble(number, invCul_), invCul_)*dpi/PointPerInch);
					values=SplitFirstToken(values, out number);
					posY=(int)(Convert.ToInt32(Convert.ToDouble(number, invCul_), invCul_)*dpi/PointPerInch);
				}
			}

			string text=null;

			// Exact, case-sensitive match: only a caller passing "TRANSFORM" gets text, and any
			// other name returns null after the position is read.
			if(lookupAttrName!="TRANSFORM")
				return text;

			//TSPAN 값만 Text String으로 인식 한다.
			if(node.ChildNodes.Count>0)
			{
				double y=0;
				foreach(XmlNode snode in node.ChildNodes)
				{
					if(snode.NodeType==XmlNodeType.SignificantWhitespace)
						continue;

					if(!EqualsUpper(snode.Name, "TSPAN"))
						continue;

					bool newLine=false;
					// The attribute loop stops at the first STYLE attribute, so a Y attribute
					// placed after it is not compared.
					foreach(XmlAttribute attr in snode.Attributes)
					{
						if(EqualsUpper(attr.Name, "STYLE"))
						{
							ParseFontStyle(attr.Value, out fontFamilyName, out fontSize);
							break;
						}

						if(newLine || !EqualsUpper(attr.Name, "Y"))
							continue;

						if(attr.Value.EndsWith("px"))
						{
							// Removes a px unit before parsing, and writes the stripped value back
							// into the XML attribute.
							attr.Value=attr.Value.Substring(0, attr.Value.Length-2);
						}

						// A tspan starts a new line only when its y differs from the previous y.
						// Example: tspans y 10 "A", y 10 "B" and y 20 "C" give "AB\r\nC"; pieces
						// with the same y are joined without a space.
						if(Double.Parse(attr.Value, invCul_)!=y)
						{
							newLine=true;
							y=Double.Parse(attr.Value, invCul_);
						}
					}

					if(text==null)
						text=snode.InnerText.Trim();
					else if(newLine)
						text+="\r\n"+snode.InnerText.Trim();
					else
						text+=snode.InnerText.Trim();
				}
			}

			//TSPAN이 없는 경우 text Node가 text를 출력 할 수 있다.
			if(text==null)
				text=node.InnerText.Trim();

			return text;
		}

		/// <summary>
		/// Matches lower-case "fill:#" only and expects six hex digits after it, read as red, green
		/// and blue at full opacity: "fill:#FF8000" gives 255,128,0. Without a match the colour
		/// stays Empty, which the Parse methods take as keeping the group colour.
		/// </summary>
		internal void ParseFillColor(string strStyle, out Color color)
		{
			color=Color.Empty;

			int pos=strStyle.IndexOf("fill:#", 0);

			if(pos>=0)
			{
				//FILL:#ABC432 또는 "FILL:TRANSPARENT-REF(A0,23E,255)"나 "FILL:TRANSPARENT"는 무시
				pos+="fill:#".Length;
				color=Color.FromArgb( 
					Int32.Parse(strStyle.Substring( pos, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier, invCul_),
					Int32.Parse(strStyle.Substring( pos+2, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier, invCul_),
					Int32.Parse(strStyle.Substring( pos+4, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier, invCul_));
			}
		}

		/// <summary>
		/// Splits run-together font names at case changes: "TimesNewRoman" becomes "Times New
		/// Roman" and "MSGothic" becomes "MS Gothic".
		/// </summary>
		private string InsertSpaceChar(string value)
		{
			string result=value;
			int valueLength=value.Length;

			System.Text.StringBuilder buff=new System.Text.StringBuilder();

			// Set after a space is inserted so that the upper-then-lower step right after a
			// lower-then-upper break (the "N" in "sNe") adds no second space.
			bool lastSpace=false;

			for(int pos=0; pos<valueLength; pos++)
			{
				char valueAt=value[pos];

				// The first character and the last two are copied unchanged, which also keeps
				// value[pos+1] inside the string.
				if(pos==0 || pos>=valueLength-2)
				{
					buff.Append( valueAt );
					continue;
				}

				char valueNext=value[pos+1];

				//숫자는 공백 없이 이어 붙여 준다.
				if(valueAt >= '0' && valueAt <= '9')
				{
					buff.Append( valueAt );
					lastSpace=false;
					continue;
				}

				//소문자 뒤에 대문자가 온다면...공백을 넣어 준다.
				if(!lastSpace && valueAt >= 'a' && valueAt <= 'z' && valueNext >= 'A' && valueNext <= 'Z')
				{
					buff.Append( valueAt );
					buff.Append(' ');
					lastSpace=true;
					continue;
				}

				//대문자 뒤에 소문자가 온다면...앞에 공백을 넣어 준다.
				if(!lastSpace && valueAt >= 'A' && valueAt <= 'Z' && valueNext >= 'a' && valueNext <= 'z')
				{
					buff.Append(' ');
					buff.Append( valueAt );
					lastSpace=true;
					continue;
				}

				buff.Append( valueAt );
				lastSpace=false;
			}

			if(buff.Length>0)
				result=buff.ToString();

			return result;
		}

		/// <summary>
		/// Keys are case-sensitive and lower case. A quoted family runs to the closing quote and an
		/// unquoted one to the next semicolon or the end. Anything from the first hyphen on is
		/// dropped, so "Arial-BoldMT" gives "Arial", and the rest is split by InsertSpaceChar. The
		/// size runs to the next semicolon and must be a bare number: "font-size:12.5" gives 12.5.
		/// </summary>
		internal void ParseFontStyle(string strStyle, out string strFontFamily, out float fontSize)
		{
			strFontFamily=fontFamily_;
			fontSize=fontSize_;

			bool textStart;
			int fontStart=strStyle.IndexOf("font-family:", 0);
			int fontEnd=-1;

			textStart=false;
			string strFonSize;
			int fontSizeLen=0;

			if(fontStart>=0)
			{
				fontStart+="font-family:".Length;

				if(strStyle[fontStart]=='\'')
				{
					textStart=true;
					fontStart++;
				}

				int fontFamilyEndIndex=0;

				if(textStart)
				{
					fontFamilyEndIndex=strStyle.IndexOf("\'", fontStart);
				}
				else
				{
					fontFamilyEndIndex=strStyle.IndexOf(";", fontStart);
				}

				if(fontFamilyEndIndex<0)
					fontFamilyEndIndex=strStyle.Length;

				strFontFamily=strStyle.Substring(fontStart, fontFamilyEndIndex-fontStart);

				int position=strFontFamily.IndexOf("-");

				if(position>0) strFontFamily=strFontFamily.Substring(0, position);


				if(strFontFamily!=null)
					strFontFamily=InsertSpaceChar(strFontFamily);
			}


			fontEnd=strStyle.IndexOf("font-size:", 0);

			if(fontEnd>=0)
			{
				fontEnd+="font-size:".Length;
				int fontSizeEnd=strStyle.IndexOf(";", fontEnd);
				fontSizeLen=fontSizeEnd-fontEnd;

				if(fontSizeEnd<0)
					fontSizeLen=strStyle.Length-fontEnd;

				strFonSize=strStyle.Substring(fontEnd, fontSizeLen);

				// The size is parsed with the invariant culture, like the coordinates.
				fontSize=(float)Double.Parse(strFonSize, invCul_);
			}
		}
		
		/// <summary>
		/// Splits at the first space, or at the first ")" when there is no space, and drops the
		/// separator: "1 0" gives "1" and "0", while "200)" gives "200" and "". With neither, the
		/// whole string is the token and the rest is empty.
		/// </summary>
		internal string SplitFirstToken(string str, out string first)
		{
			int spaceCount=str.IndexOf(" ");

			if(spaceCount<0)
				spaceCount=str.IndexOf(")");

			if(spaceCount<0)
			{
				first=str;
				return "";
			}

			first=str.Substring(0, spaceCount);

			return str.Substring(spaceCount+1);
		}

		/// <summary>
		/// Each comma pair is scaled by ParseCoordinatePair and truncated to whole pixels, so
		/// "72,144" becomes (96,192) at 96 dpi. All points form one polygon, which is empty when
		/// the attribute is missing.
		/// </summary>
		internal void AddPolyline(AnnotationGroup graphObj, XmlNode group)
		{
			double pos_x=0;
			double pos_y=0;

			string strPoints=String.Empty;

			XmlAttributeCollection attrs=group.Attributes;

			foreach(XmlAttribute attr in attrs)
			{
				if(EqualsUpper(attr.Name, "POINTS"))
				{
					strPoints=attr.Value;
					break;
				}
			}

			strPoints=strPoints.Trim();

			// Tokens without a comma, including empty ones, are skipped.
			string[] strs=strPoints.Split(' ');

			ArrayList pointList=new ArrayList(strs.Length);

			for(int i=0; i<strs.Length; i++)
			{
				if(strs[i].IndexOf(',')==-1) continue;

				ParseCoordinatePair(strs[i].Trim(), out pos_x, out pos_y);

				pointList.Add(new Point((int)pos_x, (int)pos_y));
			}

			Point[] points=(Point[])pointList.ToArray(typeof(Point));

			graphObj.List.Add(new AnnotationPolygon(points));
		}

		/// <summary>
		/// x and y default to 0 when absent, but width and height must be present. The attribute
		/// indexer matches names exactly, so they must be lower case. Values are scaled before
		/// adding and truncated after, so x 36 and width 72 give edges at 48 and 144 at 96 dpi.
		/// </summary>
		internal void AddRectangle(AnnotationGroup graphObj, XmlNode group)
		{
			double x, y, w, h;

			x=y=w=h=(double)0;

			XmlAttributeCollection attrs=group.Attributes;

			if(attrs["x"]!=null)
				ParseNumber(attrs["x"].Value, out x);
			if(attrs["y"]!=null)
				ParseNumber(attrs["y"].Value, out y);
			ParseNumber(attrs["width"].Value, out w);
			ParseNumber(attrs["height"].Value, out h);

			graphObj.List.Add(
				new AnnotationPolygon(
				new Point[]{
							   new Point( (int)x, (int)y ),
							   new Point( (int)(x+w), (int)y ),
							   new Point( (int)(x+w), (int)(y+h) ),
							   new Point( (int)x, (int)(y+h) ),
						   }));
		}

		/// <summary>
		/// All four attributes are required, and the result is a two-vertex polygon.
		/// </summary>
		internal void AddLine(AnnotationGroup graphObj, XmlNode group)
		{
			double x1, y1, x2, y2;

			x1=y1=x2=y2=(double)0;

			XmlAttributeCollection attrs=group.Attributes;

			ParseNumber(attrs["x1"].Value, out x1);
			ParseNumber(attrs["x2"].Value, out x2);
			ParseNumber(attrs["y1"].Value, out y1);
			ParseNumber(attrs["y2"].Value, out y2);

			graphObj.List.Add(
				new AnnotationPolygon(
				new Point[]{
							   new Point( (int)x1, (int)y1),
							   new Point( (int)x2, (int)y2 )
						   }));
		}

		/// <summary>
		/// Reads the d attribute one command letter at a time, and numbers must follow the letter
		/// directly, as in "M10,20L30,20L30,40z". M, L, H and V set the pen position; l, h and v
		/// add to it. While the subpath is open, every step except z appends the current pen
		/// position, so at 72 dpi the example gives (10,20), (30,20) and (30,40).
		/// </summary>
		internal void AddPath(AnnotationGroup graphObj, XmlNode group)
		{
			string values=string.Empty;

			System.Collections.ArrayList pts=new System.Collections.ArrayList(100);

			XmlAttributeCollection attrs=group.Attributes;

			foreach(XmlAttribute attr in attrs)
			{
				if(EqualsUpper(attr.Name, "D"))
				{
					values=attr.Value;
					break;
				}
			}

			values=values.Trim();

			AnnotationPolygon polygon=new AnnotationPolygon();

			string prefix;

			double x=0, y=0;

			double pos_x=0;
			double pos_y=0;

			// Cleared by z. After that, moves still update the pen but add no vertices until the
			// next M starts a new polygon.
			bool open=true;

			int count=0;

			while(values.Length>0)
			{
				values=SplitFirstChar(values, out prefix);

				if(prefix=="M")
				{
					// Flushes the finished polygon only for an M that comes after z; an M in an
					// open subpath just adds its point to the current polygon.
					if(count>0 && !open)
					{
						if(pts.Count>0)
							polygon.Vertices=(Point[])pts.ToArray(typeof(Point));
						graphObj.List.Add(polygon);
						pts=new System.Collections.ArrayList(100);
						polygon=new AnnotationPolygon();
						open=true;
					}

					values=ParseCoordinatePair(values, out x, out y);
					pos_x=x;
					pos_y=y;
					count++;
				}
				else if(prefix=="L")
				{
					values=ParseCoordinatePair(values, out x, out y);
					pos_x=x;
					pos_y=y;
				}
				else if(prefix=="l")
				{
					values=ParseCoordinatePair(values, out x, out y);
					pos_x+=x;
					pos_y+=y;
				}
				else if(prefix=="h")
				{
					values=ParseNumber(values, out x);
					pos_x+=x;
				}
				else if(prefix=="H")
				{
					values=ParseNumber(values, out x);
					pos_x=x;
				}
				else if(prefix=="v")
				{
					values=ParseNumber(values, out x);
					pos_y+=x;
				}
				else if(prefix=="V")
				{
					values=ParseNumber(values, out x);
					pos_y=x;
				}
				else if(prefix=="z")
				{
					open=false;
				}

				if(open)
					pts.Add(new Point((int)pos_x, (int)pos_y ));
			}

			// With no points, the vertices are left as the parameterless constructor set them. The
			// last polygon is added whether or not it was closed.
			if(pts.Count>0)
				polygon.Vertices=(Point[])pts.ToArray(typeof(Point));

			graphObj.List.Add(polygon);
		}

		internal string SplitFirstChar(string value, out string prefix)
		{
			prefix=value.Substring(0, 1);

			return value.Substring(1);
		}

		/// <summary>
		/// After x, one comma and any whitespace after it are skipped. With no separator y is read
		/// directly, so "10-20" gives x 10 and y -20.
		/// </summary>
		internal string ParseCoordinatePair(string values, out double x, out double y)
		{
			values=ParseNumber(values, out x);

			if(values[0] == ' ' || values[0] == ',' || values[0] == '\t' || values[0] == '\r' || values[0] == '\n')
			{
				if(values[0]==',')
					values=values.Substring(1);

				values=ParseNumber(values.TrimStart(), out y);
			}
			else
				values=ParseNumber(values, out y);

			return values;
		}

		internal string ParseNumber(string values, out double number)
		{
			int end=0;
			int valuesLength=values.Length;
			System.Text.StringBuilder buffer=new System.Text.StringBuilder();

			while(end<valuesLength)
			{
				char valueAt=values[end];

				if((valueAt>='0' && valueAt<='9') || valueAt=='.' || (end==0 && valueAt=='-'))
				{
					buffer.Append( valueAt );
					end++;
				}
				else
				{
					break;
				}
			}

			number=Convert.ToDouble( buffer.ToString(), invCul_ )*MapGallery.GetScreenDpi()/PointPerInch;

			return values.Substring(end);
		}
	}
}
