/*
 * Implements IGaugeFontService over the wrapped object by reflection. Font sizes and fonts travel
 * as object in both directions. A value from DefaultFontSize or GetSize can therefore go straight
 * back into CreateFont, and a font from CreateFont into GetFamily, GetSize or GetStyle, without
 * this class knowing their concrete types. Only family and style are cast, to FontFamily and
 * FontStyle.
 */
#pragma warning disable 1591

using System;
using DravoTec.Designer.Gauge.Services;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms.Design.Behavior;

[ServiceName("IGaugeFontService")]
class GaugeFontServiceProxy : ReflectiveServiceBase, IGaugeFontService
{
	public GaugeFontServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// Left as object, so the size is returned in whatever form the inner property uses.
	/// </summary>
	object IGaugeFontService.DefaultFontSize
	{
		get { return (GetProperty("DefaultFontSize")).GetValue(InnerObject, new object[] { }); }
	}

	FontStyle IGaugeFontService.DefaultFontStyle
	{
		get { return (FontStyle)GetProperty("DefaultFontStyle").GetValue(InnerObject, new object[] { }); }
	}

	FontFamily IGaugeFontService.DefaultFontFamily
	{
		get { return (FontFamily)GetProperty("DefaultFontFamily").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// Arguments are passed in name, size, style order, and the created font comes back uncast.
	/// </summary>
	object IGaugeFontService.CreateFont(string name, object fontSize, FontStyle fontStyle)
	{
		var method = InnerType.GetMethod("CreateFont");
		if (method == null) throw new Exception("Binding");
		return method.Invoke(InnerObject, new object[] { name, fontSize, fontStyle });
	}

	FontFamily IGaugeFontService.GetFamily(object font)
	{
		var method = InnerType.GetMethod("GetFamily");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { font });
		return (FontFamily)result;
	}

	object IGaugeFontService.GetSize(object font)
	{
		var method = InnerType.GetMethod("GetSize");
		if (method == null) throw new Exception("Binding");
		return method.Invoke(InnerObject, new object[] { font });
	}

	FontStyle IGaugeFontService.GetStyle(object font)
	{
		var method = InnerType.GetMethod("GetStyle");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { font });
		return (FontStyle)result;
	}
}
