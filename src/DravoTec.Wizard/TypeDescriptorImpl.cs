/*
 * Supplies a fixed context of target object, site and property name to converters and editors that
 * ask for one. The property descriptor is looked up by name on each access and is null when the
 * target has no such property; change notifications are accepted without action.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using DravoTec.WinForms;

namespace DravoTec.Wizard
{
	public class TypeDescriptorImpl : ITypeDescriptorContext
	{
        private object target;
        private ISite site;
        private string propertyName;

		public TypeDescriptorImpl(object target, ISite site, string propertyName)
		{
			this.target = target;
			this.site = site;
			this.propertyName = propertyName;
		}

		#region ITypeDescriptorContext Members

		public IContainer Container
		{
			get
			{
				return site != null ? site.Container : null;
			}
		}

		public object Instance
		{
			get
			{
				return target;
			}
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return TypeDescriptor.GetProperties(target)[propertyName];
			}
		}

		public void OnComponentChanged()
		{
		}

		public bool OnComponentChanging()
		{
			return true;
		}
		public object GetService(System.Type serviceType)
		{
            // Only IDesignerHost is forwarded to the site; every other request gets null.
            if (serviceType.Equals(typeof(IDesignerHost)) && site != null)
                return site.GetService(serviceType);

            return null;
		}
		#endregion
	}
}
