/*
 * Reaches the services of the gauge that an edited object belongs to. The object (a gauge, one of
 * its parts, or a provider) leads to the gauge's service provider; a requested designer contract
 * is found there by its simple name in the gauge's assembly, and the object served is wrapped in
 * the proxy class whose ServiceName is that name.
 */
using System;
using System.Collections;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;

internal class DesignSite
{
	private static readonly Hashtable proxyTypes = new Hashtable();

	private readonly object contextObject;
	private IGaugeServiceProvider provider;

	public DesignSite(object contextObject)
	{
		this.contextObject = contextObject;
	}

	/// <summary>The object the site was made for (the edited instance).</summary>
	public object ContextObject
	{
		get { return contextObject; }
	}

	/// <summary>
	/// The gauge's service provider: the object itself when it is a provider, else the provider
	/// of the provider container it is. Null when the object leads to no provider.
	/// </summary>
	public IGaugeServiceProvider GetServiceProvider()
	{
		if (provider == null)
			provider = FindProvider(contextObject);
		return provider;
	}

	private static IGaugeServiceProvider FindProvider(object obj)
	{
		if (obj == null)
			return null;
		if (obj is IGaugeServiceProvider)
			return (IGaugeServiceProvider)obj;
		if (obj is IGaugeServiceProviderContainer)
			return FindProvider(((IGaugeServiceProviderContainer)obj).GetProvider());
		Type providerType = FindInterface(obj.GetType(), "IGaugeServiceProvider");
		if (providerType != null)
			return new GaugeServiceProviderProxy(obj, providerType);
		Type containerType = FindInterface(obj.GetType(), "IGaugeServiceProviderContainer");
		if (containerType != null)
		{
			IGaugeServiceProviderContainer container = new GaugeServiceProviderContainerProxy(obj, containerType);
			object inner = container.GetProvider();
			// a container that hands back itself (and is no provider) leads nowhere
			if (inner == null || inner == obj)
				return null;
			return FindProvider(inner);
		}
		return null;
	}

	private static Type FindInterface(Type type, string name)
	{
		Type[] found = DravoTec.Designer.Gauge.GaugeDesignerHelpers.FindInterfacesNamed(type, name);
		return found.Length > 0 ? found[0] : null;
	}

	/// <summary>
	/// The gauge's service for a designer contract, in the proxy that implements the contract;
	/// null when the gauge has no such service or no proxy serves the contract.
	/// </summary>
	public object GetService(Type serviceType)
	{
		IGaugeServiceProvider services = GetServiceProvider();
		if (services == null || serviceType == null)
			return null;
		Type gaugeType = FindGaugeType(services.CoreAssembly, serviceType.Name);
		if (gaugeType == null)
			return null;
		object service = services.GetService(gaugeType);
		if (service == null)
			return null;
		if (serviceType.IsInstanceOfType(service))
			return service;
		Type proxyType = FindProxyType(serviceType.Name);
		if (proxyType == null)
			return null;
		return Activator.CreateInstance(proxyType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { service, gaugeType }, null);
	}

	private static Type FindGaugeType(Assembly assembly, string name)
	{
		if (assembly == null)
			return null;
		foreach (Type type in assembly.GetTypes())
		{
			if (type.Name == name && type.IsInterface)
				return type;
		}
		return null;
	}

	private static Type FindProxyType(string serviceName)
	{
		lock (proxyTypes)
		{
			if (proxyTypes.Count == 0)
			{
				foreach (Type type in typeof(DesignSite).Assembly.GetTypes())
				{
					object[] names = type.GetCustomAttributes(typeof(ServiceNameAttribute), false);
					if (names.Length > 0)
						proxyTypes[((ServiceNameAttribute)names[0]).Name] = type;
				}
			}
			return (Type)proxyTypes[serviceName];
		}
	}
}
