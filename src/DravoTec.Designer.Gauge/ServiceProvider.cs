/*
 * Implements the gauge service interfaces by forwarding every member to a real runtime object
 * through reflection. Each proxy passes the real object and its type to ReflectiveServiceBase.
 * Properties are then read with the inherited GetProperty and InnerObject. Methods are found by name on
 * InnerType and invoked on InnerObject with the caller's arguments in order. Failures surface as
 * reflection errors: a missing method throws an Exception with the message "Binding", and
 * exceptions raised by the real code arrive wrapped in TargetInvocationException.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

[ServiceName("IPercentageAttribute")]
internal class PercentageAttributeProxy : ReflectiveServiceBase, DravoTec.Designer.Gauge.Services.IPercentageAttribute
{
    public PercentageAttributeProxy(Object realObject, Type realType) : base(realObject, realType) { }

    float DravoTec.Designer.Gauge.Services.IPercentageAttribute.Min
    { 
        // Results are unboxed with direct casts, so the real property must return exactly a float;
        // a double or int value throws InvalidCastException.
        get { return (float)GetProperty("Min").GetValue(InnerObject, new object[0]); }
    }
    float DravoTec.Designer.Gauge.Services.IPercentageAttribute.Max
    { 
        get { return (float)GetProperty("Max").GetValue(InnerObject, new object[0]); }
    }
    int DravoTec.Designer.Gauge.Services.IPercentageAttribute.Precision
    { 
        get { return (int)GetProperty("Precision").GetValue(InnerObject, new object[0]); }
    }
}

[ServiceName("IStyleEditorAttribute")]
internal class StyleEditorAttributeProxy : ReflectiveServiceBase, DravoTec.Designer.Gauge.Services.IStyleEditorAttribute
{
    public StyleEditorAttributeProxy(Object realObject, Type realType) : base(realObject, realType) { }

    string DravoTec.Designer.Gauge.Services.IStyleEditorAttribute.RenderingOptionServiceName
    { 
        get { return (string)GetProperty("RenderingOptionServiceName").GetValue(InnerObject, new object[0]); }
    }
    int DravoTec.Designer.Gauge.Services.IStyleEditorAttribute.Columns
    { 
        get { return (int)GetProperty("Columns").GetValue(InnerObject, new object[0]); }
    }
    int DravoTec.Designer.Gauge.Services.IStyleEditorAttribute.DisplayedRows
    { 
        get { return (int)GetProperty("DisplayedRows").GetValue(InnerObject, new object[0]); }
    }
    float DravoTec.Designer.Gauge.Services.IStyleEditorAttribute.SvgRatioBetweenHeightAndWidth
    { 
        get { return (float)GetProperty("SvgRatioBetweenHeightAndWidth").GetValue(InnerObject, new object[0]); }
    }
    string[] DravoTec.Designer.Gauge.Services.IStyleEditorAttribute.RenderingOptions
    { 
        get { return (string[])GetProperty("RenderingOptions").GetValue(InnerObject, new object[0]); }
    }
}


[ServiceName("IGaugeServiceProviderContainer")]
internal class GaugeServiceProviderContainerProxy : ReflectiveServiceBase, DravoTec.Designer.Gauge.Services.IGaugeServiceProviderContainer
{
    public GaugeServiceProviderContainerProxy(Object realObject, Type realType) : base(realObject, realType) { }

    object DravoTec.Designer.Gauge.Services.IGaugeServiceProviderContainer.GetProvider()
    {
        // Methods are found by name alone, so an overloaded GetProvider on the real type makes
        // GetMethod throw AmbiguousMatchException.
        MethodInfo mi = InnerType.GetMethod("GetProvider");
        if (mi == null)
            throw new System.Exception("Binding");
        object[] ret = new object[0];
        
        // An empty argument array matches the parameterless GetProvider.
        return mi.Invoke(InnerObject, ret);
    }
}


[ServiceName("IGaugeServiceProvider")]
internal class GaugeServiceProviderProxy : ReflectiveServiceBase, DravoTec.Designer.Gauge.Services.IGaugeServiceProvider
{
    public GaugeServiceProviderProxy(Object realObject, Type realType) : base(realObject, realType) { }

    System.Reflection.Assembly DravoTec.Designer.Gauge.Services.IGaugeServiceProvider.CoreAssembly
    {
        get { 
            // The real property must return an Assembly, or the cast fails.
            return (System.Reflection.Assembly)GetProperty("CoreAssembly").GetValue(InnerObject, new object[0]); 
        }
    }

    object DravoTec.Designer.Gauge.Services.IGaugeServiceProvider.GetService(System.Type service)
    {
        MethodInfo mi = InnerType.GetMethod("GetService");
        if (mi == null)
            throw new System.Exception("Binding");
        object[] ret = new object[1];
        // The requested Type is passed through as the single argument.
        ret[0] = service;
        
        return mi.Invoke(InnerObject, ret);
    }

    object DravoTec.Designer.Gauge.Services.IGaugeServiceProvider.GetParametrizedService(System.Type service, object param)
    {
        MethodInfo mi = InnerType.GetMethod("GetParametrizedService");
        if (mi == null)
            throw new System.Exception("Binding");
        object[] ret = new object[2];
        ret[0] = service;
        // The arguments keep the interface's order: service first, then param.
        ret[1] = param;

        return mi.Invoke(InnerObject, ret);
    }
}
