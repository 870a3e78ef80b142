using System;
using System.Collections;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;

/// <summary>
/// Proxy for the custom labels of a scale: the labels travel as a Hashtable of value to text per
/// scale index, in both directions.
/// </summary>
[ServiceName("ICustomLabelsService")]
class CustomLabelsServiceProxy : ReflectiveServiceBase, ICustomLabelsService
{
	public CustomLabelsServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	Hashtable ICustomLabelsService.GetCustomLabels(int scaleIndex)
	{
		MethodInfo method = InnerType.GetMethod("GetCustomLabels");
		if (method == null) throw new Exception("Binding");
		return (Hashtable)method.Invoke(InnerObject, new object[] { scaleIndex });
	}

	void ICustomLabelsService.SetCustomLabels(Hashtable customLabels, int scaleIndex)
	{
		MethodInfo method = InnerType.GetMethod("SetCustomLabels");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { customLabels, scaleIndex });
	}
}
