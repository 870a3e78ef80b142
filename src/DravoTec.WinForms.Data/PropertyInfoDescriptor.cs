/*
 * Reads one non-indexed public property of a list item by reflection, passing the owning
 * ListProvider's Culture, which is fetched on every read so later changes apply.
 */
using System.Reflection;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.DataProviders
{
	internal sealed class PropertyInfoDescriptor : TypedDescriptor
	{
		private PropertyInfo info;

		private ListProvider provider;

		public PropertyInfoDescriptor(ListProvider provider, PropertyInfo info) : base(info.Name, info.PropertyType)
		{
			this.info = info;
			this.provider = provider;
		}

		public override object GetValue(object instance)
		{
			return info.GetValue(instance, BindingFlags.Default, null, null, provider.Culture);
		}
	}
}
