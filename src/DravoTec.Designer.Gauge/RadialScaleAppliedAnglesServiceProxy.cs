/*
 * Implements IRadialScaleAppliedAnglesService by forwarding two index-based angle queries and a
 * FixStartAngle action to same-named methods on the wrapped object through reflection.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Drawing2D;
using DravoTec.Designer.Gauge.Services;

[ServiceName("IRadialScaleAppliedAnglesService")]
class RadialScaleAppliedAnglesServiceProxy : ReflectiveServiceBase, IRadialScaleAppliedAnglesService
{
	public RadialScaleAppliedAnglesServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// The index is boxed and passed as the only argument, and no range check happens here. Any
	/// exception the inner method throws arrives wrapped in TargetInvocationException.
	/// </summary>
	float IRadialScaleAppliedAnglesService.AppliedStartAngle(int index)
	{
		var method = InnerType.GetMethod("AppliedStartAngle");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { index });
		return (float)result;
	}

	float IRadialScaleAppliedAnglesService.AppliedSweepAngle(int index)
	{
		var method = InnerType.GetMethod("AppliedSweepAngle");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { index });
		return (float)result;
	}

	/// <summary>
	/// Invoke's return value is not used here, since the interface method is void.
	/// </summary>
	void IRadialScaleAppliedAnglesService.FixStartAngle(int index)
	{
		var method = InnerType.GetMethod("FixStartAngle");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { index });
	}
}
