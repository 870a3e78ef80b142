using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal partial class ChartToolBoxItem
	{
		/// <summary>
		/// A chart dropped from the toolbox offers the designer's extension manager as a new chart
		/// (it shows only when its "Show this screen when a Chart is dropped from the Toolbox"
		/// choice is set); the extensions chosen there are created with the chart and attached to
		/// it.
		/// </summary>
		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			IComponent[] components = base.CreateComponentsCore(host);
			Type manager = DesignerHelpers.LoadDesignerType("ExtensionManager");
			if (host == null || components == null || manager == null)
				return components;
			ITypeResolutionService typeResolution = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
			IComponent[] extensions = (IComponent[])manager.GetMethod("Launch", BindingFlags.Public | BindingFlags.Static)
				.Invoke(null, new object[] { typeResolution, host.Container, typeof(Chart), true });
			if (extensions == null || extensions.Length == 0)
				return components;
			foreach (IComponent component in components)
			{
				if (component is Chart)
					DesignerHelpers.NotifyComponentsChanged(extensions, component);
			}
			IComponent[] all = new IComponent[components.Length + extensions.Length];
			components.CopyTo(all, 0);
			extensions.CopyTo(all, components.Length);
			return all;
		}
	}
}
