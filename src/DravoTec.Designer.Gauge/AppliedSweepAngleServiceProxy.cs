/*
 * Implements IAppliedSweepAngleService by finding AppliedSweepAngle by name on the wrapped object,
 * invoking it through reflection and copying both out results back to the caller.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Drawing2D;
using DravoTec.Designer.Gauge.Services;

[ServiceName("IAppliedSweepAngleService")]
class AppliedSweepAngleServiceProxy : ReflectiveServiceBase, IAppliedSweepAngleService
{
	public AppliedSweepAngleServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	float IAppliedSweepAngleService.AppliedSweepAngle(float startAngle, float sweepAngle, int dir, out string reason, out bool immediate)
	{
		var method = InnerType.GetMethod("AppliedSweepAngle");
		if (method == null) throw new Exception("Binding");
		reason = string.Empty;
		immediate = false;
		// Slots 3 and 4 receive the inner method's out values during Invoke. Reason and immediate
		// are seeded only so they can be read into the array, and the unboxing cast on slot 4
		// needs a bool there.
		object[] ps = new object[] { startAngle, sweepAngle, dir, reason, immediate };
		object result = method.Invoke(InnerObject, ps);
		reason = (string)ps[3];
		immediate = (bool)ps[4];
		return (float)result;
	}
}
