/*
 * Implements IBaseGaugeCoreService entirely by reflection over the wrapped object held by
 * ReflectiveServiceBase. Each property getter fetches a property through GetProperty, reads it
 * with an empty index array, then unboxes or casts it to the interface type. Each method looks up
 * a public method by name on InnerType, throws an Exception with message Binding when none is
 * found, and passes its arguments in declaration order. Nothing is cached here, so every access
 * repeats the lookup. The inner type must expose members whose names, parameter order and result
 * types match the interface.
 */
#pragma warning disable 1591

using System;
using DravoTec.Designer.Gauge.Services;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms.Design.Behavior;

[ServiceName("IBaseGaugeCoreService")]
class BaseGaugeCoreServiceProxy : ReflectiveServiceBase, IBaseGaugeCoreService
{
	public BaseGaugeCoreServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// Value-type results such as Color, bool, PointF and Size are unboxed. The inner property must
	/// return exactly that type, or the cast throws InvalidCastException.
	/// </summary>
	Color IBaseGaugeCoreService.BackColor
	{
		get { return (Color)GetProperty("BackColor").GetValue(InnerObject, new object[] { }); }
	}

	Color IBaseGaugeCoreService.InsideBorderColor
	{
		get { return (Color)GetProperty("InsideBorderColor").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.IsBorderVisible
	{
		get { return (bool)GetProperty("IsBorderVisible").GetValue(InnerObject, new object[] { }); }
	}

	PointF IBaseGaugeCoreService.DefaultAnnotationLocation
	{
		get { return (PointF)GetProperty("DefaultAnnotationLocation").GetValue(InnerObject, new object[] { }); }
	}

	Size IBaseGaugeCoreService.Size
	{
		get { return (Size)GetProperty("Size").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.AcceptNeedle
	{
		get { return (bool)GetProperty("AcceptNeedle").GetValue(InnerObject, new object[] { }); }
	}

	String IBaseGaugeCoreService.BaseGaugeRootNamespace
	{
		get { return (String)GetProperty("BaseGaugeRootNamespace").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// Component and RootComponent return the inner object's references directly. A null stays null
	/// because these casts are to reference types.
	/// </summary>
	IComponent IBaseGaugeCoreService.Component
	{
		get { return (IComponent)GetProperty("Component").GetValue(InnerObject, new object[] { }); }
	}

	IComponent IBaseGaugeCoreService.RootComponent
	{
		get { return (IComponent)GetProperty("RootComponent").GetValue(InnerObject, new object[] { }); }
	}

	CultureInfo IBaseGaugeCoreService.Culture
	{
		get { return (CultureInfo)GetProperty("Culture").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.IsWinForms
	{
		get { return (bool)GetProperty("IsWinForms").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.IsWebForms
	{
		get { return (bool)GetProperty("IsWebForms").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.IsDesignTime
	{
		get { return (bool)GetProperty("IsDesignTime").GetValue(InnerObject, new object[] { }); }
	}

	bool IBaseGaugeCoreService.IsReportingServices
	{
		get { return (bool)GetProperty("IsReportingServices").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// The stream and size are passed through unchanged, and any result from the inner method is
	/// discarded.
	/// </summary>
	void IBaseGaugeCoreService.ExportToPng(System.IO.Stream stream, Size size)
	{
		// Type.GetMethod(string) searches public methods only. It throws AmbiguousMatchException
		// when the inner type has more than one overload with this name, before the null check is
		// reached.
		var method = InnerType.GetMethod("ExportToPng");
		if (method == null) throw new Exception("Binding");
		// An exception thrown inside the inner method surfaces wrapped in
		// TargetInvocationException, not as its original type.
		method.Invoke(InnerObject, new object[] { stream, size });
	}

	/// <summary>
	/// The predicates from HasPosition through IsBorder share one shape: one argument in and a
	/// boxed bool out. The (bool) unboxing throws if the inner method returns null or another type.
	/// </summary>
	bool IBaseGaugeCoreService.HasPosition(object service)
	{
		var method = InnerType.GetMethod("HasPosition");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IBaseGaugeCoreService.HasCustomPosition(object service)
	{
		var method = InnerType.GetMethod("HasCustomPosition");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IBaseGaugeCoreService.IsChildOfInnerGauge(object service)
	{
		var method = InnerType.GetMethod("IsChildOfInnerGauge");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IBaseGaugeCoreService.IsTypeBaseGauge(Type type)
	{
		var method = InnerType.GetMethod("IsTypeBaseGauge");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { type });
		return (bool)result;
	}

	bool IBaseGaugeCoreService.IsBaseColorable(object service)
	{
		var method = InnerType.GetMethod("IsBaseColorable");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IBaseGaugeCoreService.IsBorder(object service)
	{
		var method = InnerType.GetMethod("IsBorder");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	/// <summary>
	/// ExportTemplate and ImportTemplate take the gauge core as a plain object and hand it and the
	/// stream to the inner method in that order.
	/// </summary>
	void IBaseGaugeCoreService.ExportTemplate(object gaugeCore, Stream stream)
	{
		var method = InnerType.GetMethod("ExportTemplate");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { gaugeCore, stream });
	}

	void IBaseGaugeCoreService.ImportTemplate(object gaugeCore, Stream stream)
	{
		var method = InnerType.GetMethod("ImportTemplate");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { gaugeCore, stream });
	}

	/// <summary>
	/// The string cast yields null when the inner method returns null; it does not throw.
	/// </summary>
	string IBaseGaugeCoreService.EvaluateMacros(string expression, object scaleContainer)
	{
		var method = InnerType.GetMethod("EvaluateMacros");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { expression, scaleContainer });
		return (string)result;
	}

	/// <summary>
	/// Increment and Decrement forward an empty argument array, so the matching inner methods must
	/// take no parameters, or Invoke throws TargetParameterCountException.
	/// </summary>
	void IBaseGaugeCoreService.IncrementCollectionEditorCounter()
	{
		var method = InnerType.GetMethod("IncrementCollectionEditorCounter");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { });
	}

	void IBaseGaugeCoreService.DecrementCollectionEditorCounter()
	{
		var method = InnerType.GetMethod("DecrementCollectionEditorCounter");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { });
	}

	/// <summary>
	/// The created gauge is returned as object without a cast, so callers get whatever the inner
	/// method built for the given type.
	/// </summary>
	object IBaseGaugeCoreService.CreateInnerGauge(Type type)
	{
		var method = InnerType.GetMethod("CreateInnerGauge");
		if (method == null) throw new Exception("Binding");
		return method.Invoke(InnerObject, new object[] { type });
	}

	void IBaseGaugeCoreService.CopySpacer(string stringFormula)
	{
		var method = InnerType.GetMethod("CopySpacer");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { stringFormula });
	}

	void IBaseGaugeCoreService.AddDataBinding(object bindable, string propertyName, object dataSource, string dataMember)
	{
		var method = InnerType.GetMethod("AddDataBinding");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { bindable, propertyName, dataSource, dataMember });
	}

	/// <summary>
	/// Both results come back through out parameters that reflection writes into ps during Invoke.
	/// </summary>
	void IBaseGaugeCoreService.GetDataBinding(object bindable, string propertyName, out object dataSource, out string dataMember)
	{
		var method = InnerType.GetMethod("GetDataBinding");
		if (method == null) throw new Exception("Binding");
		// The -1 and the seeded string are only what goes into the array. The caller sees the
		// values read back from slots 2 and 3 after the call.
		dataSource = -1;
		dataMember = string.Empty;
		object[] ps = new object[] { bindable, propertyName, dataSource, dataMember };
		method.Invoke(InnerObject, ps);
		// dataSource is passed on as object with no cast, while dataMember must be a string or
		// null.
		dataSource = ps[2];
		dataMember = (string)ps[3];
	}

	string IBaseGaugeCoreService.GetDataBindingExpression(object bindable, string propertyName)
	{
		var method = InnerType.GetMethod("GetDataBindingExpression");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { bindable, propertyName });
		return (string)result;
	}

	/// <summary>
	/// Bindable, property name and expression go to the inner method in that order, and nothing is
	/// returned.
	/// </summary>
	void IBaseGaugeCoreService.AddBindingExpression(object bindable, string propertyName, string expression)
	{
		var method = InnerType.GetMethod("AddBindingExpression");
		if (method == null) throw new Exception("Binding");
		method.Invoke(InnerObject, new object[] { bindable, propertyName, expression });
	}
}
