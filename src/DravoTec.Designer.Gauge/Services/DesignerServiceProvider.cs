/*
 * Serves the designer assembly's services to callers that look them up by interface type. A type
 * is matched by its simple Name only. Each supported request returns a new object, and any other
 * request throws NotImplementedException. The URL resolver finds a file starting from the gauge's
 * root component.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace DravoTec.Designer.Gauge.Services
{
	/// <summary>
	/// Provides the services of the designer assembly.
	/// </summary>
	public class DesignerServiceProvider : IGaugeServiceProvider, IGaugeServiceProviderContainer
	{
		/// <summary>
		/// Each call returns a new resolver.
		/// </summary>
		object IGaugeServiceProvider.GetService(Type type)
		{
			if(type.Name == typeof(IDesignTimeUrlResolverService).Name)
				return new DesignTimeUrlResolver();
			throw new NotImplementedException("The service is not supported. Name: " + type.Name);
		}

		object IGaugeServiceProvider.GetParametrizedService(Type type, object parameter)
		{
			if(type.Name == typeof(IWebFormsGaugeControlDesignerService).Name)
			{
				// The parameter must be an object[] whose first element is an IComponent; anything
				// else fails the casts.
				object[] parameters = (object[])parameter;
				return new WebFormsDesignerService((IComponent)parameters[0]);
			}
			throw new NotImplementedException("The service is not supported. Name: " + type.Name);
		}

		Assembly IGaugeServiceProvider.CoreAssembly
		{
			// The assembly of the runtime type, which for a subclass is the subclass's assembly.
			get { return GetType().Assembly; }
		}

		object IGaugeServiceProviderContainer.GetProvider()
		{
			return this;
		}

		public DesignerServiceProvider()
		{
		}

		private class DesignTimeUrlResolver : IDesignTimeUrlResolverService
		{
			FileInfo IDesignTimeUrlResolverService.ResolveUrl(IComponent component, string url)
			{
				// Wraps the component in a DesignSite to reach the core service, then searches for
				// the URL relative to that service's RootComponent.
				DesignSite site = new DesignSite(component);
				IBaseGaugeCoreService gaugeCore = (IBaseGaugeCoreService)site.GetService(typeof(IBaseGaugeCoreService));
				FileLocator locator = new FileLocator(gaugeCore.RootComponent);
				return locator.FindFile(url);
			}

			public DesignTimeUrlResolver()
			{
			}
		}
	}
}
