/*
 * Implements IRenderingSystemService over the wrapped object by reflection. The properties expose
 * the context size, user centre and bounding box, the vertical and radial flags, and the allowable
 * angle limits. The methods forward CreateInitialTransform, ToSystemPoint, ToUserPoint,
 * ToUserSize, ToSystemWidth and ToSystemHeight to same-named inner methods. Each member repeats
 * its property or method lookup on every call, so calls made inside loops pay the reflection cost
 * each time.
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

[ServiceName("IRenderingSystemService")]
class RenderingSystemServiceProxy : ReflectiveServiceBase, IRenderingSystemService
{
	public RenderingSystemServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	Size IRenderingSystemService.ContextSize
	{
		get { return (Size)GetProperty("ContextSize").GetValue(InnerObject, new object[] { }); }
	}

	PointF IRenderingSystemService.UserCenter
	{
		get { return (PointF)GetProperty("UserCenter").GetValue(InnerObject, new object[] { }); }
	}

	RectangleF IRenderingSystemService.UserBoundingBox
	{
		get { return (RectangleF)GetProperty("UserBoundingBox").GetValue(InnerObject, new object[] { }); }
	}

	bool IRenderingSystemService.IsVerticalRenderingSystem
	{
		get { return (bool)GetProperty("IsVerticalRenderingSystem").GetValue(InnerObject, new object[] { }); }
	}

	bool IRenderingSystemService.IsRadialRenderingSystem
	{
		get { return (bool)GetProperty("IsRadialRenderingSystem").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// These allowable-angle members mirror those on RadialBorderServiceProxy and likewise need
	/// bool and float results from the inner object.
	/// </summary>
	bool IRenderingSystemService.IgnoreAllowableStartAndSweepAngle
	{
		get { return (bool)GetProperty("IgnoreAllowableStartAndSweepAngle").GetValue(InnerObject, new object[] { }); }
	}

	float IRenderingSystemService.AllowableStartAngle
	{
		get { return (float)GetProperty("AllowableStartAngle").GetValue(InnerObject, new object[] { }); ; }
	}

	float IRenderingSystemService.AllowableSweepAngle
	{
		get { return (float)GetProperty("AllowableSweepAngle").GetValue(InnerObject, new object[] { }); ; }
	}

	/// <summary>
	/// The cast hands back the same Matrix instance the inner method returned. Matrix is
	/// disposable, and no disposal happens here.
	/// </summary>
	Matrix IRenderingSystemService.CreateInitialTransform()
	{
		var method = InnerType.GetMethod("CreateInitialTransform");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { });
		return (Matrix)result;
	}

	/// <summary>
	/// The PointF is boxed into the argument array and the returned box is unboxed, so the struct
	/// is copied in and out and the caller's point is never modified.
	/// </summary>
	PointF IRenderingSystemService.ToSystemPoint(PointF point)
	{
		var method = InnerType.GetMethod("ToSystemPoint");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { point });
		return (PointF)result;
	}

	PointF IRenderingSystemService.ToUserPoint(PointF point)
	{
		var method = InnerType.GetMethod("ToUserPoint");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { point });
		return (PointF)result;
	}

	SizeF IRenderingSystemService.ToUserSize(SizeF size)
	{
		var method = InnerType.GetMethod("ToUserSize");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { size });
		return (SizeF)result;
	}

	/// <summary>
	/// Results are unboxed as float, so the inner method must return float, not double.
	/// </summary>
	float IRenderingSystemService.ToSystemWidth(float value)
	{
		var method = InnerType.GetMethod("ToSystemWidth");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { value });
		return (float)result;
	}

	float IRenderingSystemService.ToSystemHeight(float value)
	{
		var method = InnerType.GetMethod("ToSystemHeight");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { value });
		return (float)result;
	}
}
