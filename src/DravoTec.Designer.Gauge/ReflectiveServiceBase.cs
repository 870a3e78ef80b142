/*
 * Base of the reflective service proxies and the attributes that describe the service contracts.
 * A proxy holds the gauge's real service object and the gauge-side type it was found as; its
 * members look properties and methods up by name on that type with GetProperty, InnerObject and
 * InnerType.
 */
using System;
using System.Reflection;

internal abstract class ReflectiveServiceBase
{
	private readonly object inner;
	private readonly Type innerType;

	protected ReflectiveServiceBase(object inner, Type type)
	{
		if (inner == null)
			throw new ArgumentNullException("inner");
		this.inner = inner;
		// Without a type the object's own type is used; explicit interface members are then not
		// found by name.
		this.innerType = type ?? inner.GetType();
	}

	/// <summary>
	/// The property of the wrapped type with this name. Null when there is none, so reading it
	/// fails with a NullReferenceException at the call.
	/// </summary>
	protected PropertyInfo GetProperty(string name)
	{
		PropertyInfo property = innerType.GetProperty(name);
		if (property == null && innerType.IsInterface)
		{
			// a property declared on an interface the wrapped interface extends
			foreach (Type baseInterface in innerType.GetInterfaces())
			{
				property = baseInterface.GetProperty(name);
				if (property != null)
					break;
			}
		}
		return property;
	}

	protected object InnerObject
	{
		get { return inner; }
	}

	protected Type InnerType
	{
		get { return innerType; }
	}
}

/// <summary>
/// Names the gauge-side service (by simple interface name) that a proxy class wraps. DesignSite
/// picks the proxy for a requested contract by this name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class ServiceNameAttribute : Attribute
{
	private readonly string name;

	public ServiceNameAttribute(string name)
	{
		this.name = name;
	}

	public string Name
	{
		get { return name; }
	}
}

/// <summary>Which part of the gauge a service contract belongs to.</summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class GaugeServiceCategoryAttribute : Attribute
{
	private readonly ServiceCategory category;

	public GaugeServiceCategoryAttribute(ServiceCategory category)
	{
		this.category = category;
	}

	public ServiceCategory Category
	{
		get { return category; }
	}
}

internal enum ServicePlatform
{
	Shared = 0,
	WebForms = 1,
}

/// <summary>On which platforms a service contract is served.</summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class ServiceAvailabilityAttribute : Attribute
{
	private readonly ServicePlatform platform;

	public ServiceAvailabilityAttribute(ServicePlatform platform)
	{
		this.platform = platform;
	}

	public ServicePlatform Platform
	{
		get { return platform; }
	}
}

/// <summary>
/// Marks a contract that both the designer and the gauge implement themselves (the service
/// providers), so an object of either side is used as it is when it already has the contract.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class SharedServiceAttribute : Attribute
{
	private readonly bool shared;

	public SharedServiceAttribute(bool shared)
	{
		this.shared = shared;
	}

	public bool Shared
	{
		get { return shared; }
	}
}
