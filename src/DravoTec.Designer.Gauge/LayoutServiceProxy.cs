/*
 * Implements ILayoutService by calling the wrapped object's HasAnchoredPoint through reflection
 * and unboxing its bool result.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;
using System.Drawing.Drawing2D;

[ServiceName("ILayoutService")]
class LayoutServiceProxy : ReflectiveServiceBase, ILayoutService
{
	public LayoutServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	bool ILayoutService.HasAnchoredPoint(object service)
	{
		// The lookup is by name alone, so an overloaded inner HasAnchoredPoint makes GetMethod
		// throw.
		var method = InnerType.GetMethod("HasAnchoredPoint");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}
}
