/*
 * Implements IGaugeFillerService by forwarding its two predicates to same-named methods on the
 * wrapped object through reflection and unboxing their bool results.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;
using System.Drawing.Drawing2D;

[ServiceName("IGaugeFillerService")]
class GaugeFillerServiceProxy : ReflectiveServiceBase, IGaugeFillerService
{
	public GaugeFillerServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	bool IGaugeFillerService.IsFiller(object service)
	{
		var method = InnerType.GetMethod("IsFiller");

		// A missing method shows up as a plain Exception with message Binding at call time, not at
		// construction, because the lookup runs on each call.
		if (method == null) throw new Exception("Binding");

		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IGaugeFillerService.IsCustomOriginFiller(object filler)
	{
		var method = InnerType.GetMethod("IsCustomOriginFiller");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { filler });
		return (bool)result;
	}
}
