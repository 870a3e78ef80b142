/*
 * Implements IRadialBorderService by reading four properties of the wrapped object through
 * reflection: two flags and the allowable start and sweep angles.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DravoTec.Designer.Gauge.Services;

[ServiceName("IRadialBorderService")]
class RadialBorderServiceProxy : ReflectiveServiceBase, IRadialBorderService
{
	public RadialBorderServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	bool IRadialBorderService.IgnoreAllowableStartAndSweepAngle
	{
		get { return (bool)GetProperty("IgnoreAllowableStartAndSweepAngle").GetValue(InnerObject, new object[] { }); }
	}

	bool IRadialBorderService.Visible
	{
		get { return (bool)GetProperty("Visible").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// Angles are unboxed as float, so the inner properties must be exactly float; a double-typed
	/// property would throw InvalidCastException here.
	/// </summary>
	float IRadialBorderService.AllowableStartAngle
	{
		get { return (float)GetProperty("AllowableStartAngle").GetValue(InnerObject, new object[] { }); }
	}

	float IRadialBorderService.AllowableSweepAngle
	{
		get { return (float)GetProperty("AllowableSweepAngle").GetValue(InnerObject, new object[] { }); }
	}
}
