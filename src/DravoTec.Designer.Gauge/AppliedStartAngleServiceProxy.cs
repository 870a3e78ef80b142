/*
 * Implements IAppliedStartAngleService by finding AppliedStartAngle by name on the wrapped object
 * on every call and invoking it through reflection.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Drawing2D;
using DravoTec.Designer.Gauge.Services;

[ServiceName("IAppliedStartAngleService")]
class AppliedStartAngleServiceProxy : ReflectiveServiceBase, IAppliedStartAngleService
{
	public AppliedStartAngleServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	float IAppliedStartAngleService.AppliedStartAngle(float startAngle, int dir, out string reason)
	{
		var method = InnerType.GetMethod("AppliedStartAngle");
		if (method == null) throw new Exception("Binding");
		reason = string.Empty;
		// Invoke writes out values back into this array, so reason is read from slot 2 afterwards.
		// It is seeded first because an out parameter must be assigned before it can be read into
		// the array.
		object[] ps = new object[] { startAngle, dir, reason };
		object result = method.Invoke(InnerObject, ps);
		reason = (string)ps[2];
		return (float)result;
	}
}
